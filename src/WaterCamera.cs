/*
 * Drives a secondary camera that follows its parent camera as a mirrored view. It renders at a
 * third of screen resolution into a texture assigned to the water material.
 */
using UnityEngine;

public class WaterCamera : MonoBehaviour {
    public Material WaterMaterial;
    public GameObject WaterQuad;

    public Camera ParentCamera;

    private Camera myCamera;

    private void UpdateCamera()
    {
        // The old texture is freed before a new one takes its place.
        if (myCamera.targetTexture != null) Destroy(myCamera.targetTexture);
        // Integer division: a 1920 by 1080 screen gives a 640 by 360 texture with a 24-bit depth
        // buffer.
        myCamera.targetTexture = new RenderTexture(Screen.width / 3, Screen.height / 3, 24);
        WaterMaterial.SetTexture("_MainTex", myCamera.targetTexture);
    }

    // Use this for initialization
    void Start()
    {
        myCamera = gameObject.GetComponent<Camera>();        
        UpdateCamera();
    }

    // Update is called once per frame
    void Update ()
    {
        transform.localPosition = ParentCamera.transform.localPosition;
        // Negating the x rotation and then rolling 180 degrees about z gives the mirrored
        // viewpoint.
        transform.localEulerAngles = Vector3.Scale(ParentCamera.transform.localEulerAngles, new Vector3(-1, 1, 1));
        transform.Rotate(new Vector3(0.0f, 0.0f, 180.0f));


        myCamera.fieldOfView = ParentCamera.fieldOfView;
        // When a resize changes both dimensions, the width check already recreates the texture, so
        // the height check then matches and does not recreate it again.
        if (myCamera.targetTexture.width != Screen.width / 3) UpdateCamera();
        if (myCamera.targetTexture.height != Screen.height / 3) UpdateCamera();
	}

    private void OnGUI()
    {

    }
}

/*
 * Sets this object's rotation each frame by blending, using the event camera's zoomInterpolator,
 * between the sun dummy's rotation and a fixed rotation. The fixed rotation looks from the sun
 * quad's starting position toward the origin. Both the static and the current sun direction are
 * published as global shader vectors.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using UnityStandardAssets.CinematicEffects;
using UnityStandardAssets.Utility;
using UnityEngine.Events;

public class Sun : MonoBehaviour {
    public Transform sunDummy;
    public Transform sunQuad;
    public EventCamera eventCamera;
    Quaternion sunRotation;
    // Use this for initialization
    void Start () {
        eventCamera = FindObjectOfType<EventCamera>();
        sunRotation = Quaternion.LookRotation(-sunQuad.position);
        Shader.SetGlobalVector("_SunDirStatic", sunQuad.position.normalized);
    }
	
	// Update is called once per frame
	void Update () {
        // A weight of 0 gives the dummy's rotation and 1 gives the fixed one.
        transform.rotation = Quaternion.Lerp(sunDummy.rotation, sunRotation, eventCamera.zoomInterpolator);
        Shader.SetGlobalVector("_SunDir", transform.forward);
    }
}

using UnityEngine;

public class SunBillboard : MonoBehaviour {
    public Transform follow;
	// Use this for initialization
	void Start () {
        // Overwrites any value set in the inspector with the main camera.
        follow = Camera.main.transform;
    }
	
	// Update is called once per frame
	void LateUpdate () {
		// Runs in LateUpdate so it copies the camera rotation after the camera has moved this
		// frame.
		transform.rotation = follow.rotation;
	}
}

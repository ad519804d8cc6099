using UnityEngine;
using UnityEngine.UI;
public class Moon : MonoBehaviour {

	public float rotationSpeed;
	public float orbitSpeed;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate (Vector3.up * Time.deltaTime * rotationSpeed);
		// Spinning the parent carries this object around in an orbit; it assumes a parent exists.
		transform.parent.Rotate (Vector3.up * Time.deltaTime * orbitSpeed);
	}
}

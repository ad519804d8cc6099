using UnityEngine;

/// <summary>
/// Marks a cloud of the planet; it holds no behaviour of its own.
/// </summary>
public class Cloud : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

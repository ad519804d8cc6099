using UnityEngine;

/// <summary>
/// Marks the atmosphere shell of the planet; it holds no behaviour of its own.
/// </summary>
public class Atmosphere : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

using UnityEngine;

public class SkyBox : MonoBehaviour {

    // Use this for initialization
    void Start () {
        // Centres the sky on the first Planet found when the scene starts.
        transform.position = FindObjectOfType<Planet>().transform.position;
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}

using UnityEngine;
using UnityEngine.UI;
public class TileMaterial : MonoBehaviour {

	public ModuleDealer moduleDealer;
	public int myType;
	public bool hasHeight;
	public float centerHeight;
	public bool isTriangle = true;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

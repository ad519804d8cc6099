/*
 * Tints its Image each frame. Selecting drops green to 0, which eases back with a 0.1 s half-life,
 * while red eases to 1 when on and to 0 when off.
 */
using UnityEngine;
using UnityEngine.UI;
public class UiButton : MonoBehaviour {

	public bool on;


	Color color = Color.white;
	public void Select (bool state) {
		on = state;
		if (state) {
			color.g = 0;
		}
	}
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		color.g = Mathf.Lerp(1, color.g, Mathf.Pow(0.5f, Time.deltaTime/0.1f));
		color.r = Mathf.Lerp(on ? 1 : 0, color.r, Mathf.Pow(0.5f, Time.deltaTime/0.02f));
		GetComponent<Image>().color = color;
	}
}

/*
 * Stacks child UiButtons vertically, centred on this object, and sizes itself to fit them. Click
 * selects one button, optionally plays a clip pitched by that button's place in the list, and
 * reparents the marker to it. Update then eases the marker's anchored position to zero.
 */
using UnityEngine;
using UnityEngine.UI;
public class UiButtonSet : MonoBehaviour {

	public GameObject marker;
	
	[HideInInspector]
	public UiButton[] uiButtons;

	public AudioClip clip;
	public float spacing;

    /// <summary>
    /// With heights 40 and 60 and spacing 10, centres land at 20 and 80 and the total is 110.
    /// Shifting by 55 gives -35 and 25.
    /// </summary>
    void ArrangeBrushes () {
        var listPos = Vector3.zero;
        foreach (var b in uiButtons) {

            var height = b.GetComponent<RectTransform>().rect.height;
            listPos += height * 0.5f * Vector3.up;
            b.GetComponent<RectTransform>().anchoredPosition3D = listPos;
            listPos += height * 0.5f * Vector3.up;
            listPos += spacing * Vector3.up;
        }
        listPos -= spacing * Vector3.up;
        foreach (var b in uiButtons) {
            b.GetComponent<RectTransform>().anchoredPosition3D -= listPos * 0.5f;
        }

        GetComponent<RectTransform>().sizeDelta = new Vector2(0, listPos.y);
    }

	public void Click (UiButton inUiButton, bool audio = true) {
		var audioSource = gameObject.GetComponent<AudioSource>();
		// With four buttons, the counter runs from -2 to 1, so the chosen button's pitch is 1.5,
		// 1.25, 1 or 0.75.
		int counter = -uiButtons.Length / 2;
		foreach (var b in uiButtons) {
            b.Select(b == inUiButton);
			if (b.on && audio) {
				audioSource.pitch = 1f - (float)counter/uiButtons.Length;
			}
			counter++;
		}
		if (audio) {
			audioSource.PlayOneShot(clip);
		}
		marker.transform.SetParent(inUiButton.transform);
	}

	/// <summary>
	/// Click depends on this having run: it adds the AudioSource and collects the buttons.
	/// </summary>
	void Start () {
		var audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.playOnAwake = false;
		uiButtons = GetComponentsInChildren<UiButton>();
		print(uiButtons.Length);
		ArrangeBrushes();
	}
	
	// Update is called once per frame
	void Update () {
		// Frames longer than half a second skip the easing.
		if (Time.deltaTime < 0.5f) {
			var markerRect = marker.GetComponent<RectTransform>();
			markerRect.anchoredPosition3D = Vector3.Lerp(Vector3.zero, markerRect.anchoredPosition3D, Mathf.Pow(0.5f, Time.deltaTime/0.02f));
		}
	}
}

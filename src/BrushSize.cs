/*
 * On click, sets the shared brush size to this button's size and marks this button as chosen in
 * its set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BrushSize : MonoBehaviour, IPointerClickHandler
{
    public int size;

    public void OnPointerClick(PointerEventData data)
    {
        FindObjectOfType<BrushSet>().size = size;
        GetComponentInParent<UiButtonSet>().Click(GetComponent<UiButton>());
    }
}

/*
 * Opens a web page in a new browser window through page script whenever this UI element is
 * clicked.
 */
using UnityEngine;
 using UnityEngine.EventSystems;
using UnityEngine.UI;
public class UiBlog : MonoBehaviour, IPointerClickHandler {
    
    public void Link () {
        Application.ExternalEval("window.open('http://www.author-blog.example','_blank')");
    }
    public void OnPointerClick(PointerEventData eventData) {
        Link();
    }
}

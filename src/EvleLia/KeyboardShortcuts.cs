/*
 * Maps keyboard keys to brush and brush-size choices by simulating the clicks those objects
 * already handle. Awake resolves four brushes by name from EvleLia's cache. Update then polls key
 * releases each frame, clicking a brush on F, G, H or J and selecting brush size 1, 2 or 3 on T, Y
 * or U.
 */
using UnityEngine;

namespace EvleLia
{
    public class KeyboardShortcuts : MonoBehaviour
    {
        // for brushes:
        private Brush jungleBrush;
        private Brush iceBrush;
        private Brush wallsBrush;
        private Brush landBrush;
        private BrushSet brushSet;

        // Use this for initialization
        public void Awake()
        {
            // Names not listed are ignored; a listed name with no matching brush in the scene
            // leaves its field null.
            foreach (Brush b in EvleLia.Brushes)
            {
                switch (b.name)
                {
                    case "Djungle": jungleBrush = b; break;
                    case "Ice": iceBrush = b; break;
                    case "Walls": wallsBrush = b; break;
                    case "Land": landBrush = b; break;
                    default: break;
                }
            }
        }

        // Update is called once per frame
        public void Update()
        {
            if (brushSet == null)
            {
                brushSet = GameObject.FindObjectOfType<BrushSet>();
            }
            if (Input.GetKeyUp(KeyCode.F))
            {
                jungleBrush.Clicked();
            }
            if (Input.GetKeyUp(KeyCode.G))
            {
                iceBrush.Clicked();
            }
            if (Input.GetKeyUp(KeyCode.H))
            {
                wallsBrush.Clicked();
            }
            if (Input.GetKeyUp(KeyCode.J))
            {
                landBrush.Clicked();
            }

            // Looked up every frame, because EvleLia.Planet searches the scene each time.
            GameVert hovering = EvleLia.Planet.hoverVert;


            // set brush size according to keyboard button now
            if (Input.GetKeyUp(KeyCode.T)) // small brush
            {
                // The hovered vert gets a pointer exit before the size changes and a pointer enter
                // after it, so its hover handling is undone under the old size and redone under
                // the new one.
                if (hovering != null) hovering.OnPointerExit(null);
                // A BrushSize with size 1 must exist among the active scene objects, since the
                // lookup returns null otherwise.
                EvleLia.GetBrushSizeBySize(1).OnPointerClick(null);
                if (hovering != null) hovering.OnPointerEnter(null);
            }
            if (Input.GetKeyUp(KeyCode.Y)) // medium brush
            {
                if (hovering != null) hovering.OnPointerExit(null);
                EvleLia.GetBrushSizeBySize(2).OnPointerClick(null);
                if (hovering != null) hovering.OnPointerEnter(null);
            }
            if (Input.GetKeyUp(KeyCode.U)) // large brush
            {
                if (hovering != null) hovering.OnPointerExit(null);
                EvleLia.GetBrushSizeBySize(3).OnPointerClick(null);
                if (hovering != null) hovering.OnPointerEnter(null);
            }
        }
    }
}

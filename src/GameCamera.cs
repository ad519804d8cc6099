/*
 * Moves the camera from mouse input in a fixed order each frame. Scroll zoom runs first, then Alt
 * plus a right drag zooms and a left drag rotates or pans. A middle drag also pans. Pan, AltZoom
 * and Rotate move the camera directly and set camPosTarget to match. The closing lerp therefore
 * only smooths scroll zoom, which changes camPosTarget alone.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    private Vector3 mousePosOld;
    private Vector3 camPosOld;
    private Vector3 camPosTarget;
    public InputHandler myInput;
    private bool rotateMode;
    /// <summary>
    /// A horizontal plane; Pan moves it to the height where the drag started.
    /// </summary>
    private Plane groundPlane = new Plane
    {
        normal = Vector3.up,
        distance = 0
    };

    void Pan(InputHandler.mouseClick aMouseClick)
    {
        // On the first drag frame the camera position and cursor start are stored, and later
        // frames offset from these rather than from the previous frame.
        if (aMouseClick.drag.start)
        {
            camPosOld = transform.position;
            mousePosOld = aMouseClick.startPos;
        }

        Ray mouseOld = Camera.main.ScreenPointToRay(mousePosOld);
        Ray mouse = Camera.main.ScreenPointToRay(Input.mousePosition);

        Vector3 mouseWorldOld = Vector3.zero;
        Vector3 mouseWorld = Vector3.zero;

        // A plane with an up normal and distance -y passes through height y.
        groundPlane.distance = -aMouseClick.start3dPos.y;
        float distOld;
        if (groundPlane.Raycast(mouseOld, out distOld))
        {
            mouseWorldOld = mouseOld.GetPoint(distOld);
        }
        float dist;
        if (groundPlane.Raycast(mouse, out dist))
        {
            mouseWorld = mouse.GetPoint(dist);
        }

        // Moving by the gap between the old and current ground hits keeps the grabbed ground point
        // under the cursor; a ray that misses the plane leaves its point at zero.
        transform.position = camPosOld + mouseWorldOld - mouseWorld;
        camPosTarget = transform.position;
    }

    void Zoom()
    {
        if (Input.mouseScrollDelta.y != 0 && myInput.mouseOnScreen)
        {
            Ray mouse = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            Physics.Raycast(mouse, out hit, 100);
            // With f = 5/(5+scroll), a scroll of +1 gives f≈0.833 and moves a sixth of the way
            // toward the hit point. A scroll of -1 gives f = 1.25, which moves a quarter of the
            // offset away.
            float f = 5.0f/(5.0f + Input.mouseScrollDelta.y);
            camPosTarget = hit.point * (1 - f) + transform.position * f;
        }
    }

    void AltZoom()
    {
        if (myInput.LMB.drag.start)
        {
            camPosOld = transform.position;
        }
        // With 1.01^dy, upward motion scales the offset from the right-button start point above 1
        // and pulls the camera away; downward motion brings it closer.
        float zoomAmount = Mathf.Pow(1.01f, myInput.mouseDelta.y);
        transform.position = myInput.RMB.start3dPos * (1 - zoomAmount) + transform.position * zoomAmount;
        camPosTarget = transform.position;
    }

    void Rotate()
    {
        // Yaws about world up, then pitches about the camera's right axis, both pivoting on the
        // left-drag start point at 0.2 degrees per mouse unit.
        transform.RotateAround(myInput.LMB.start3dPos, Vector3.up, myInput.mouseDelta.x * 0.2f);
        transform.RotateAround(myInput.LMB.start3dPos, transform.right, myInput.mouseDelta.y * -0.2f);
        camPosTarget = transform.position;
    }

	void Start () 
    {
        camPosTarget = transform.position;
	}
	
	void Update () 
    {
        Zoom();
        if (myInput.RMB.drag.on)
        {
            if ((Input.GetKey("left alt") || Input.GetKey("right alt")))
            { AltZoom(); }
        }
        if (myInput.LMB.limbo.start)
        {
            // Alt is sampled only when the press begins, so a drag stays in rotate or pan mode
            // even if Alt changes mid-drag.
            rotateMode = (Input.GetKey("left alt") || Input.GetKey("right alt"));
        }
        if (myInput.LMB.drag.on)
        {
            if (rotateMode)
            {
                Rotate();
            }
            else
            {
                Pan(myInput.LMB);
            }
        }
        if (myInput.MMB.drag.on)
        {
            Pan(myInput.MMB);
        }
        // Covers 40% of the remaining gap each frame, so the speed of smoothing depends on frame
        // rate.
        transform.position = Vector3.Lerp(transform.position, camPosTarget, .4f);
	}


}

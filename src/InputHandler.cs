/*
 * Tracks mouse movement each frame and runs a state machine for each of the left, right and middle
 * buttons. Update measures the screen-space delta since the last frame, flags whether the cursor
 * is inside the screen, then advances each button. A press moves a button from idle to limbo, from
 * which movement, a half-second wait or release leads to drag, hold or click. Start must run first
 * to build each button's state list.
 */
using UnityEngine;

public class InputHandler : MonoBehaviour {

	public Vector3 mouseDelta;

	public Vector3 lastMousePos;

	public bool mouseOnScreen;

	public mouseClick LMB = new mouseClick(){name="LMB",button=0};
	public mouseClick RMB = new mouseClick(){name="RMB",button=1};
	public mouseClick MMB = new mouseClick(){name="MMB",button=2};


	bool isPosOnScreen(Vector3 p){

		// Strict comparisons, so a position exactly on an edge, such as x = 0, counts as off
		// screen.
		return (p.x > 0 && p.x < Screen.width && p.y > 0 && p.y < Screen.height);

	}

	// Use this for initialization
	void Start () {
		LMB.Start ();
		RMB.Start ();
		MMB.Start ();
	}
	
	// Update is called once per frame
	void Update () {
		// The delta is taken before lastMousePos is overwritten; lastMousePos starts at zero, so
		// the first frame's delta is the whole mouse position.
		mouseDelta = Input.mousePosition - lastMousePos;
		lastMousePos = Input.mousePosition;
		mouseOnScreen = isPosOnScreen (Input.mousePosition);
		LMB.Update ();
		RMB.Update ();
		MMB.Update ();

	}

	public class mouseClick{
		public int button;
		public string name;
		public state[] states;
		public state myState;
		public float startTime;
		public Vector3 startPos;
		public Vector3 start3dPos;

		public state idle = new state(){name="idle",on=true};
		public state limbo = new state(){name="limbo"};
		public state  hold = new state(){name="hold"};
		public state drag = new state(){name="drag"};
		public state click = new state(){name="click"};

		public mouseClick(){}

		public void Start(){
			myState = idle;
			states = new state[]{idle,limbo,hold,drag,click};
			foreach (state s in states) {
				s.parentName = name;
			}
		}

		bool isDragged(){
			// The distance is in screen pixels from the press position.
			return Vector3.Magnitude (startPos-Input.mousePosition) > 10;
		}

		public void Update(){
		
			if (myState == idle) {
				if (Input.GetMouseButtonDown (button)) {
					myState = limbo;
				}
				// These are refreshed on every idle frame, so they hold the press frame's values
				// once limbo begins.
				startTime = Time.time;
				startPos = Input.mousePosition;
			}
			// There is no else here, so limbo is processed in the same frame as the press, and
			// later checks override earlier ones: a release beats both hold and drag.
			if (myState == limbo) {
				if (isDragged ()) {
					myState = drag;
				}
				if (Time.time - startTime > 0.5f) {
					myState = hold;
				}
				if (Input.GetMouseButtonUp (button)) {
					myState = click;
				}
				// limbo.start is set by the previous frame's state update, so the ray is cast on
				// the frame after the press.
				if(limbo.start){//send out a ray
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit;
					if (Physics.Raycast(ray,out hit,100f)){
						start3dPos = hit.point;
					}
				}
			}
			if (myState == hold) {
				if (isDragged ()) {
					myState = drag;
				}
				if (Input.GetMouseButtonUp (button)) {
					myState = idle;
				}
			}
			if (myState == drag) {
				if (Input.GetMouseButtonUp (button)) {
					myState = idle;
				}
			}

			// Exactly one state ends up on.
			foreach (state x in states) {
				x.on = (x==myState);
			}

			foreach (state x in states) {
				x.Update();
			}	

			// Click lasts a single frame: the state updates above have already seen it on.
			if (myState == click) {

				print(name + " CLICK");

				myState=idle;
			}
		}

		public class state{//do this for idle, limbo, hold, drag, and click
			public string name;
			public string parentName;		
			public bool start;
			public bool end;
			public bool on;

			bool debugPrint = false;

			bool oldOn;

			public state(){		
			}


			public void Update(){
				start = false;
				end = false;

				// oldOn starts false, so idle raises start on its first update.
				if (oldOn != on) {//if on has changed since last frame
					if (on) {
						start = true;
						if (debugPrint){
							print(parentName + " " + name + " start");
						}
					} else {
						end = true;
						if (debugPrint){
							print(parentName + " " + name + " end");
						}
					}
				}

				oldOn = on;
			}

		}


	}




}

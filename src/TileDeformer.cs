/*
 * Fits a three-level transform rig to a triangle given by three world points. The grandparent is
 * placed on the first point, aimed at the third and stretched to match the triangle. The parent
 * and child then get angles and non-uniform scales computed from where the middle point lands in
 * that frame. drawLines traces debug lines between midpoints of the tile centre and each corner.
 */
using UnityEngine;

public class TileDeformer : MonoBehaviour {


	public Transform grandParent;
	public Transform parent;
	public Transform child;
	public Transform offset;

	public Vector3[] cVec = new Vector3[3];

	Color[] debugColors = new Color[]{Color.red, Color.green, Color.blue};
	public void updateDeform (Vector3[] aVec)
	{
		cVec = aVec;
		var rot = Vector3.zero;
		var pos = Vector3.zero;

		rot.y = 90;
		pos.z = 0.5f;
		pos.x = Mathf.Tan(Mathf.PI/6f)/2f;

		offset.localEulerAngles = rot;
		offset.localPosition = pos;



		var newOffset = Vector3.one;
		grandParent.position = cVec[0];
		grandParent.LookAt(cVec[2]);

		// Scale is reset to one first so the middle point's local x is measured unscaled. Scale z
		// then spans first-to-third point, and x is that offset.
		grandParent.localScale = Vector3.one;
		newOffset.z = Vector3.Distance(cVec[0], cVec[2]);
		newOffset.x = grandParent.worldToLocalMatrix.MultiplyPoint3x4(cVec[1]).x;

		grandParent.localScale = newOffset;


		var circle = (grandParent.worldToLocalMatrix.MultiplyPoint3x4(cVec[1]).z-0.5f);





		var parentRot = Vector3.zero;
		var parentPos = Vector3.one;
		var childRot = Vector3.zero;
		var childPos = Vector3.one;

		// If circle is 0, angle is π/4, so the parent turns 45° with scale x = tan(π/4) = 1 and z
		// = 1, and the child turns -45°.
		float angle = Mathf.PI/4 - Mathf.Atan(circle/2)/2;

		parentRot.y = 180/Mathf.PI * angle;
		childRot.y = 180/Mathf.PI * (angle-Mathf.PI/2f);

		parentPos.x = Mathf.Sin(angle)/Mathf.Cos(angle);
		parentPos.z = 1/parentPos.x;

		childPos.x = 1/Mathf.Sin(Mathf.PI/3);

		parent.localEulerAngles = parentRot;
		parent.localScale = parentPos;

		child.localEulerAngles = childRot;
		child.localScale = childPos;

	}
	void drawLines () {

		var tileCenter = offset.localToWorldMatrix.MultiplyPoint3x4(Vector3.zero) + Vector3.up * 0.4f;

		for (int i = 0; i < cVec.Length; i++) {
			Debug.DrawLine(Vector3.Lerp(tileCenter, cVec[i], 0.5f), Vector3.Lerp(tileCenter, cVec[(i+1)%cVec.Length], 0.5f), debugColors[i]);
		}
	}
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

/*
 * Gives foliage a springy sway. Each physics step clamps the local tilt to maxAngle degrees, then
 * pulls a rotational velocity toward undoing the tilt, applies it and damps it. ApplyAngle lets
 * other code push a rotation of at most maxAngle degrees per call.
 */
using UnityEngine;

public class FoliageBouncer : MonoBehaviour
{
    public float maxAngle;
    public Quaternion velocity = Quaternion.identity;
    public float spring = 0.4f;
    public float dampening = 2.0f;

    void Start()
    {
        // A larger planet gives a smaller limit: a radius of 100 gives 0.1 degrees.
        maxAngle = 10/GetComponentInParent<Planet>().radius;
        print("Max bounce angle = " + maxAngle);
    }

    void DebugDraw()
    {
        Debug.DrawLine(transform.position - transform.right * 10, transform.position + transform.right * 10, Color.red);
        Debug.DrawLine(transform.position - transform.up * 10, transform.position + transform.up * 10, Color.green);
        Debug.DrawLine(transform.position - transform.forward * 10, transform.position + transform.forward * 10, Color.blue);
    }

    public void ApplyAngle(Quaternion inQuat)
    {
        transform.rotation = Quaternion.RotateTowards(transform.rotation, transform.rotation * inQuat, maxAngle);
    }

    void FixedUpdate()
    {
        transform.localRotation = Quaternion.RotateTowards(Quaternion.identity, transform.localRotation, maxAngle);
        Quaternion targetRot = Quaternion.Inverse(transform.localRotation);
        // Slerping 10% toward the inverse tilt works as the spring, and the 1% slerp toward
        // identity after the rotation is applied bleeds the velocity off.
        velocity = Quaternion.Slerp(velocity, targetRot, 0.1f);
        transform.localRotation *= velocity;
        velocity = Quaternion.Slerp(velocity, Quaternion.identity, 0.01f);

        // Turns a world point into the parent's local space, then treats it as local to this
        // object and sends it back to world. Every instance writes the same global name, so the
        // last one to run sets it.
        Shader.SetGlobalMatrix("_FoliageL2W", transform.localToWorldMatrix * transform.parent.worldToLocalMatrix);
    }
}

/*
 * Models fluid exchange along an edge between two GameVerts, with one FluidEdge for each
 * FluidSystem. UpdateFlow eases each edge's flow toward a target. The target is built from the
 * amount difference, the density-weighted height difference and a rest flow. ExecuteFlow then
 * clamps that flow and moves fluid between the two FluidVerts. It also adds the flow to both
 * vertices' flow vectors. CalculateRestFlow must run before UpdateFlow for restFlow to count.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameEdge 
{
    public TileManager tileManager;
    public Dictionary<FluidSystem, FluidEdge> fluidEdges = new Dictionary<FluidSystem, FluidEdge>();
    public float restFlow;
    public Vector3 direction;
    public GameVert[] gameVerts;
    private float diff;
    
    public struct Relation
    {
        public GameEdge edge;
        public bool forward;
    }

    public class FluidEdge
    {
        /// <summary>
        /// Two entries aligned with gameVerts; positive flow moves fluid from entry 0 to entry 1.
        /// </summary>
        public GameVert.FluidVert[] fluidVerts;
        public FluidSystem fSystem;
    
        public float flow;
    }

    void Start()
    {
    }

    void DebugDrawEdge()
    {
        Vector3 v0 = gameVerts[0].transform.localToWorldMatrix.MultiplyPoint3x4(Vector3.up * 0.1f);
        Vector3 v1 = gameVerts[1].transform.localToWorldMatrix.MultiplyPoint3x4(Vector3.up * 0.1f);
        Debug.DrawLine(v0, v1, new Color(1,1,1,0.2f));
    }

    void DebugDrawFlow()
    {
        foreach (FluidEdge fluidEdge in fluidEdges.Values)
        {
            Vector3 v0 = gameVerts[0].transform.localToWorldMatrix.MultiplyPoint3x4(Vector3.up * 0.2f);
            Vector3 v1 = gameVerts[1].transform.localToWorldMatrix.MultiplyPoint3x4(Vector3.up * 0.2f);
            Vector3 flowDir = v1 - v0;
            Vector3 startPos = (v0 + v1)* 0.5f;
            Vector3 endPos = startPos + flowDir * fluidEdge.flow;
            Debug.DrawLine(startPos, endPos, Color.red);
        }
    }

    public void UpdateFlow()
    {
        foreach (FluidEdge fluidEdge in fluidEdges.Values)
        {
            diff = fluidEdge.fluidVerts[0].amount - fluidEdge.fluidVerts[1].amount;
            // Example: amounts 2 and 1 with heights 3 and 1 and density 1 give diff = 1 + 2 = 3.
            diff += (gameVerts[0].height - gameVerts[1].height) * fluidEdge.fSystem.density;
            // Moves 10% of the way toward the target per call, so flow builds up over several
            // updates.
            fluidEdge.flow = Mathf.Lerp(fluidEdge.flow, diff + restFlow*fluidEdge.fSystem.restSpeed, 0.1f);
        }
    }

    public void ExecuteFlow()
    {
        foreach(FluidEdge fluidEdge in fluidEdges.Values)
        {
            // Forward flow is capped by the amount at vertex 0 and backward flow by the amount at
            // vertex 1.
            fluidEdge.flow = Mathf.Clamp(fluidEdge.flow, -fluidEdge.fluidVerts[1].amount, fluidEdge.fluidVerts[0].amount);
            foreach (GameVert.FluidVert fluidVert in fluidEdge.fluidVerts)
            {
                // Both endpoints add the same vector along the edge direction, which FluidSystem
                // reads for rendering.
                fluidVert.flow += fluidEdge.flow * direction;
            }
            fluidEdge.fluidVerts[0].amount -= fluidEdge.flow *Time.deltaTime;
            fluidEdge.fluidVerts[1].amount += fluidEdge.flow *Time.deltaTime;
        }
    }

    public void CalculateRestFlow()
    {
        // The normal points from the parent origin to vertex 0. Crossing it with up gives a
        // horizontal tangent, and restFlow measures how far the edge direction lies along it.
        Vector3 normal = Vector3.Normalize(gameVerts[0].transform.localPosition);
        Vector3 localX = Vector3.Cross(normal, Vector3.up);
        restFlow = Vector3.Dot(localX, direction);

    }

    public void Update()
    {
        
    }
}

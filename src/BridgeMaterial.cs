using UnityEngine;

/// <summary>
/// Corner types between which two neighbouring triangles form a bridge, and the bridge's types.
/// </summary>
public class BridgeMaterial : MonoBehaviour
{
    public int[] perp;
    public int[] opp;
    /// <summary>
    /// One digit per corner for each bridge variant.
    /// </summary>
    public string[] bridges;
    public int bridgeMiddle;
    public ModuleDealer bridgeDealer;
}

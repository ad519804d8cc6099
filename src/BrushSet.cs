using UnityEngine;

/// <summary>
/// Holds the brush and the brush size chosen.
/// </summary>
public class BrushSet : MonoBehaviour
{
    public Brush brush;
    public int size = 1;
}

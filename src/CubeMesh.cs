using UnityEngine;

/// <summary>
/// A copy of the planet's mesh as TileManager.Setup sees it, inverted to face the centre.
/// </summary>
public class CubeMesh : MonoBehaviour
{
    public void Setup()
    {
        GetComponent<MeshFilter>().mesh = Instantiate(GetComponentInParent<TileManager>().mesh);
    }
}

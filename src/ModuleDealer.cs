using UnityEngine;

/// <summary>
/// Hands out instances of its modules for a triangle's corner types, turned to fit its corners and
/// coloured by their weights.
/// </summary>
public class ModuleDealer : MonoBehaviour
{
    /// <summary>
    /// The height material for corners whose brush has none for this dealer.
    /// </summary>
    public HeightMaterial heightMaterial;
    public GameObject[] modules;

    /// <summary>
    /// Directions from the triangle center toward its corners, as in GameTriangle.
    /// </summary>
    private static Vector3[] triangleCornerDirections =
    {
        new Vector3(-0.8660254f, 0, 0.5f),
        new Vector3(0, 0, -1),
        new Vector3(+0.8660254f, 0, 0.5f),
    };

    /// <summary>
    /// Returns a new instance of the first module whose corner types match types read from one of
    /// the three corners, or null where none matches.
    /// </summary>
    public GameObject GetColoredModule(int[] types, Transform parent, Vector3 offset, Brush[] brushes, int[] heights, bool debug)
    {
        foreach (GameObject module in modules)
        {
            int[] moduleTypes = module.GetComponent<Module>().moduleInfo.types;
            for (int r = 0; r < 3; r++)
            {
                if (moduleTypes[0] == types[r] && moduleTypes[1] == types[(r + 1) % 3] && moduleTypes[2] == types[(r + 2) % 3])
                {
                    GameObject go = Instantiate(module);
                    go.transform.SetParent(parent);
                    go.transform.localPosition = offset;
                    // A third of a turn back takes module corner k onto triangle corner k + 1.
                    go.transform.localRotation = Quaternion.Euler(0, -120 * r, 0);
                    Color(go, parent, offset);
                    return go;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Gives the instance's own meshes red, green and blue by their weights for corners 0, 1 and 2.
    /// </summary>
    private static void Color(GameObject go, Transform parent, Vector3 offset)
    {
        Color[] cornerColors = { UnityEngine.Color.red, UnityEngine.Color.green, UnityEngine.Color.blue };
        float middleHeight = Mathf.Sqrt(3) / 2;
        foreach (MeshFilter mf in go.GetComponentsInChildren<MeshFilter>())
        {
            Mesh mesh = mf.mesh;
            Matrix4x4 toTriangle = parent.worldToLocalMatrix * mf.transform.localToWorldMatrix;
            Vector3[] vertices = mesh.vertices;
            Color[] colors = new Color[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 pos = toTriangle.MultiplyPoint3x4(vertices[i]) - offset;
                colors[i] = new Color(0, 0, 0, 1);
                for (int k = 0; k < 3; k++)
                {
                    float weight = (middleHeight / 3 + Vector3.Dot(pos, triangleCornerDirections[k])) / middleHeight;
                    colors[i] += cornerColors[k] * weight;
                }
            }
            mesh.colors = colors;
        }
    }
}

using System.Linq;
using UnityEngine;

/// <summary>
/// The planet shown: its hovered vert, its radius, its quality and its clouds.
/// </summary>
public class Planet : MonoBehaviour
{
    public GameVert hoverVert;
    public float radius;
    public bool hq = true;
    public FluidSystem cloudFlow;
    public FluidSystem waterFlow;
    public GameObject cloud;
    public int cloudCount;

    void Awake()
    {
        radius = GetComponent<MeshFilter>().mesh.vertices.Average(v => v.magnitude);
    }

    void Start()
    {
        if (hq)
        {
            CreateClouds();
        }
    }

    /// <summary>
    /// Places the clouds evenly round the planet, above its surface.
    /// </summary>
    public void CreateClouds()
    {
        for (int i = 0; i < cloudCount; i++)
        {
            float y = 1 - 2 * (i + 0.5f) / cloudCount;
            float angle = i * 2.4f;
            Vector3 direction = new Vector3(Mathf.Cos(angle) * Mathf.Sqrt(1 - y * y), y, Mathf.Sin(angle) * Mathf.Sqrt(1 - y * y));
            GameObject go = Instantiate(cloud);
            go.transform.SetParent(transform);
            go.transform.localPosition = direction * radius * 1.2f;
            go.transform.localRotation = Quaternion.FromToRotation(Vector3.up, direction);
        }
    }
}

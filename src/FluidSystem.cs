/*
 * Mirrors per-vertex fluid state into a mesh's vertex colors and extra UV channels, so a shader
 * can draw it. Start takes this object's mesh, and InitializeMesh links each mesh vertex to its
 * GameVert and to that vertex's FluidVert for this system. It also caches an inverse tangent basis
 * for each vertex and allocates the arrays that UpdateFlow and LowQualityMesh later refill. Those
 * two methods therefore depend on Start having found a MeshFilter. Flow goes into RGB in tangent
 * space, remapped into the 0..1 range, and the fluid amount goes into alpha.
 */
using UnityEngine;

public class FluidSystem : MonoBehaviour
{
    public int minHeight;
    /// <summary>
    /// DebugDraw skips every GameVert whose height is above this value.
    /// </summary>
    public int maxHeight;
    public bool debugDraw;
    public bool updateMesh;

    private Mesh mesh;
    /// <summary>
    /// Per-vertex inverse of the tangent/normal/binormal basis, built once and reused on every
    /// UpdateFlow to express flow along the vertex's own axes.
    /// </summary>
    private Matrix4x4[] tangentSpace;
    private Vector2[] uv2;
    private Vector2[] uv3;
    private Color[] colors;
    /// <summary>
    /// Index-aligned with the mesh vertices: entry i is the GameVert found by the position of
    /// vertex i, and fluidVerts[i] is that GameVert's FluidVert for this system.
    /// </summary>
    private GameVert[] gameVerts;
    private GameVert.FluidVert[] fluidVerts;
    private Vector3[] flows;
    public float density = 1.0f;
    public float restSpeed = 0.1f;
    

    void DebugDraw()
    {
        TileManager tileManager = GetComponentInParent<TileManager>();
        foreach (GameVert gameVert in tileManager.gameVerts)
        {
            if(gameVert.height>maxHeight)continue;
            // Each GameVert keeps one FluidVert per FluidSystem, and this dictionary lookup throws
            // if there is no entry for this system.
            GameVert.FluidVert fluidVert = gameVert.fluidVerts[this];
            // The ray starts just above the terrain, at 0.25 local units per height step.
            Vector3 pos = gameVert.transform.localToWorldMatrix.MultiplyPoint(Vector3.up * (gameVert.height * 0.25f + 0.1f));
            Vector3 flow = transform.parent.localToWorldMatrix.MultiplyVector(fluidVert.flow);
            Vector3 amount = gameVert.transform.up * fluidVert.amount * 0.2f;
            Debug.DrawRay(pos, flow,Color.white);
            Debug.DrawRay(pos, amount, Color.green);
        }
    }

    void InitializeMesh()
    {
        TileManager tileManager = GetComponentInParent<TileManager>();
        uv2 = new Vector2[mesh.vertexCount];
        uv3 = new Vector2[mesh.vertexCount];
        flows = new Vector3[mesh.vertexCount];
        colors = new Color[mesh.vertexCount];
        tangentSpace = new Matrix4x4[mesh.vertexCount];
        gameVerts = new GameVert[mesh.vertexCount];
        fluidVerts = new GameVert.FluidVert[mesh.vertexCount];
        for (int i = 0; i < mesh.vertexCount; i++)
        {
            Vector3 tangent = mesh.tangents[i];
            Vector3 normal = mesh.normals[i];
            Vector3 binormal = Vector3.Cross(tangent, normal);
            // Vertices are matched to GameVerts by exact position, so a vertex with no matching
            // key throws here.
            gameVerts[i] = tileManager.gameVertsDict[mesh.vertices[i]];
            fluidVerts[i] = gameVerts[i].fluidVerts[this];
            tangentSpace[i] = Matrix4x4.identity;
            tangentSpace[i].SetColumn(0, new Vector4(tangent.x, tangent.y, tangent.z, 0f));
            tangentSpace[i].SetColumn(1, new Vector4(normal.x, normal.y, normal.z, 0f));
            tangentSpace[i].SetColumn(2, new Vector4(binormal.x, binormal.y, binormal.z, 0f));
            // The basis columns map tangent space to object space, so the inverse turns an
            // object-space vector into its tangent, normal and binormal components.
            tangentSpace[i] = tangentSpace[i].inverse;
            Vector3 flow = fluidVerts[i].flow;
            flow = tangentSpace[i].MultiplyVector(-flow);
            // uv2.y carries the height divided by 3, so height 3 gives 1.
            uv2[i] = new Vector2(0f, gameVerts[i].height/3.0f);
            uv3[i] = new Vector2(gameVerts[i].ao, gameVerts[i].seed);
            // A lerp halfway to one maps each component c to (c+1)/2: -1 becomes 0, 0 becomes 0.5
            // and 1 stays 1, which fits a color channel.
            flow = Vector3.Lerp(flow, Vector3.one,.5f); 
            colors[i] = new Color(flow.x, flow.y, flow.z, fluidVerts[i].amount);
        }
        mesh.uv2 = uv2;
        mesh.uv3 = uv3;
        mesh.colors = colors;
    }

    public void UpdateFlow()
    {
        for (int i = 0; i < mesh.vertexCount; i++)
        {
            flows[i] = fluidVerts[i].flow;
            flows[i] = tangentSpace[i].MultiplyVector(-flows[i]);
            flows[i] = Vector3.Lerp(flows[i], Vector3.one, 0.5f);
            colors[i].r = flows[i].x;
            colors[i].g = flows[i].y;
            colors[i].b = flows[i].z;
            colors[i].a = fluidVerts[i].amount;
            // uv2.x is 1 for the vertex under the mouse and 0 otherwise.
            uv2[i].x = gameVerts[i].mouseOver?1:0;
            uv2[i].y = gameVerts[i].height/3.0f;
            // Only uv3.x is refreshed here; uv3.y keeps the seed written by InitializeMesh.
            uv3[i].x = gameVerts[i].ao;
        }
        // Changes to the cached arrays reach the mesh only when the arrays are assigned back.
        mesh.uv2 = uv2;
        mesh.uv3 = uv3;
        mesh.colors = colors;
    }

    public void LowQualityMesh()
    {
        for (int i = 0; i < mesh.vertexCount; i++)
        {
            // A fixed flow of 0.2 on each axis, not negated, with full alpha and the mouse, height
            // and ao channels cleared.
            Vector3 flow = Vector3.one * 0.2f;
            flow = tangentSpace[i].MultiplyVector(flow);
            flow = Vector3.Lerp(flow, Vector3.one, 0.5f);
            colors[i] = new Color(flow.x, flow.y, flow.z, 1);
            uv2[i].x = 0;
            uv2[i].y = 0;
            uv3[i].x = 0;
        }
        mesh.uv2 = uv2;
        mesh.uv3 = uv3;
        mesh.colors = colors;
    }

	// Use this for initialization
	void Start () 
    {
        if (null != GetComponent<MeshFilter>())
        {
            // MeshFilter.mesh hands back this object's own mesh instance, so these writes do not
            // alter the shared asset.
            mesh = GetComponent<MeshFilter>().mesh;
            InitializeMesh();
            print("mesh");
        }
        else
        {
            // mesh stays null here, so UpdateFlow and LowQualityMesh must not be called on such an
            // object.
            mesh = null;
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}

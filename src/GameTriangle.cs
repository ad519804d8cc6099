/*
 * Rebuilds the geometry of one terrain triangle, whose three corners index tileManager.gameVerts.
 * UpdateTriangle clears the old meshes and collects the enabled module dealers from the corner
 * brushes. For each dealer, ComposeHeightMaterial stacks modules level by level, and
 * CheckBridgeTrigger may swap in a bridge. The modules are merged per material, and DeformMeshes
 * bends the result onto the real corner positions. Bridge state is shared between neighbouring
 * triangles, so old and new bridge partners are queued on TerrainGenerator to update later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = System.Random;

public class GameTriangle
{
    private static float triangleMiddleHeight = Mathf.Sqrt(3) / 2;
    /// <summary>
    /// Three unit directions 120 degrees apart in the XZ plane, pointing at the corners of the
    /// module-space triangle; TriangleInfluences weights positions with them.
    /// </summary>
    private static Vector3[] triangleCornerDirections = 
{
    new Vector3(-0.8660254f, 0, 0.5f),
    new Vector3(0, 0, -1),
    new Vector3(+0.8660254f, 0, 0.5f),
};
    public TileManager tileManager;
    public int index;
    [HideInInspector]
    public int[] verts = new int[3];
    private List<GameObject> mergedMeshes = new List<GameObject>();
    public Dictionary<ModuleDealer, BridgeTrigger> bridgeTriggers = new Dictionary<ModuleDealer, BridgeTrigger>();
    /// <summary>
    /// Records, for each ModuleDealer, the rotation and height level at which this triangle matched
    /// a bridge pattern, so that neighbours can look for a matching partner.
    /// </summary>
    public class BridgeTrigger
    {
        public int rotation;
        public int height;
    }
    public List<GameTriangle> bridgeTriangles = new List<GameTriangle>();

    private ModuleDealer CheckBridgeTrigger(ref int[] types, int height, ModuleDealer moduleDealer, BridgeMaterial bm)
    {
        for (int i = 0; i < 3; i++)
        {
            // Corners i and i+2 must be perp types and corner i+1 an opp type; the break at the
            // end of this block means only the first matching rotation is tried.
            if(bm.perp.Contains(types[i]) && bm.opp.Contains(types[(i + 1) % 3]) && bm.perp.Contains(types[(i + 2) % 3]))
            {
                //Make bridge trigger

                BridgeTrigger bridgeTrigger = new BridgeTrigger() { rotation = i, height = height};
                // A later height level overwrites the trigger for this dealer, so only the last
                // match is kept.
                if (!bridgeTriggers.ContainsKey(moduleDealer))
                {
                    bridgeTriggers.Add(moduleDealer, bridgeTrigger);
                }
                else
                {
                    bridgeTriggers[moduleDealer] = bridgeTrigger;
                }


                //Check for rotation consistence
                GameVert gameVert = tileManager.gameVerts[verts[i]];
                GameTriangle other = null;
                for (int j = 0; j < gameVert.gameTriangles.Count; j++)
                {
                    if (gameVert.gameTriangles[j] == this)
                    {
                        // The neighbour checked is the triangle just before this one in corner i's
                        // list, wrapping round. This triangle must be in that list, because other
                        // is dereferenced below.
                        other = gameVert.gameTriangles[(j - 1 + gameVert.gameTriangles.Count) % gameVert.gameTriangles.Count];
                        break;
                    }
                }

                if (other.bridgeTriggers.ContainsKey(moduleDealer))
                {
                    // Defaults to corner 2 when the shared vertex is not found at corner 0 or 1.
                    int gameVertIndex = 2;
                    GameVert[] otherGameVerts = other.GetGameVerts();
                    for (int j = 0; j < 2; j++)
                    {
                        if (otherGameVerts[j] == gameVert)
                        {
                            gameVertIndex = j;
                        }
                    }

                    // The partner qualifies only if the shared vertex sits at its recorded
                    // rotation plus 2, modulo 3.
                    if (gameVertIndex == (other.bridgeTriggers[moduleDealer].rotation + 2) % 3)
                    {
                        //Check for height consistence
                        for (int j = 0; j < bm.bridges.Length; j++)
                        {
                            // Tests neighbour heights centred on this one by bridgeMiddle: height
                            // 4, bridgeMiddle 1 and three bridges test 3, 4 and 5.
                            int hOff = height - bm.bridgeMiddle + j;
                            if (other.bridgeTriggers[moduleDealer].height == hOff)
                            {
                                //Make bridge
                                bridgeTriangles.Add(other);
                                other.bridgeTriangles.Add(this);
                                for (int k = 0; k < 3; k++)
                                {
                                    // dir re-bases corner k on rotation i, and character dir of
                                    // the bridge string, which must be a digit, becomes its new
                                    // type. With i = 1, corner 1 reads character 0, corner 2
                                    // character 1 and corner 0 character 2.
                                    int dir = ((k - i + 3) % 3);
                                    types[k] = int.Parse(bm.bridges[j].Substring(dir, 1));
                                }
                                // The caller then builds the module from the bridge dealer using
                                // the rewritten types, and both triangles now list each other as
                                // partners.
                                return bm.bridgeDealer;
                            }
                        }


                    }
                }
                break;
            }
        }
        // Without a consistent partner the types stay unchanged and the original dealer is used,
        // although a trigger may still have been recorded.
        return moduleDealer;
    }

    public GameVert[] GetGameVerts()
    {
        GameVert[] gameVerts = new GameVert[3];
        for (int i = 0; i < 3; i++)
        {
            gameVerts[i] = tileManager.gameVerts[verts[i]];
        }
        return gameVerts;
    }

    private static float TriangleMiddleHeight()
    {
        return Mathf.Sqrt(3)/2;
    }

    public void DrawTriangle()
    {
        GameVert[] gameVerts = GetGameVerts();
        for (int i = 0; i < 3; i++)
        {
            Debug.DrawLine(gameVerts[i].transform.position, gameVerts[(i+1)%3].transform.position);
        }
    }

    public void DrawOpposites()
    {
        foreach (GameVert gameVert in GetGameVerts())
        {
            for (int i =0;i<gameVert.gameTriangles.Count; i++)
            {
                if (gameVert.gameTriangles[i] == this)
                {
                    // Draws the next triangle in each corner's list; CheckBridgeTrigger looks at
                    // the previous one instead.
                    gameVert.gameTriangles[(i+1)%gameVert.gameTriangles.Count].DrawTriangle();
                    break;
                }
            }
        }
    }

    private static float[] TriangleInfluences(Vector3 pos)
    {
        float[] influences = new float[3];
        for (int i = 0; i < 3; i++)
        {
            // The weights sum to 1 because the directions sum to zero. For a triangle of side 1
            // centred on the origin, each corner (1/√3 along its direction) gets weight 1 for
            // itself and 0 for the others. The centre gets 1/3 each, and y is ignored.
            influences[i] = (triangleMiddleHeight/3 + Vector3.Dot(pos, triangleCornerDirections[i]))/triangleMiddleHeight;
        }
        return influences;
    }

    private List<GameObject> ComposeHeightMaterial(ModuleDealer moduleDealer, Brush[] brushes, GameVert[] gameVerts)
    {
        List<GameObject> modules = new List<GameObject>();

        BridgeMaterial bm = moduleDealer.GetComponent<BridgeMaterial>();
        //Compile HeightMaterials
        HeightMaterial[] hmats = new HeightMaterial[3];
        for (int i = 0; i < 3; i++)
        {
            // A corner's brush may override the dealer's HeightMaterial; null falls back to the
            // dealer's default.
            hmats[i] = gameVerts[i].brush.HeightMaterialFromModuleDealer(moduleDealer);
            if (hmats[i] == null)
            {
                hmats[i] = moduleDealer.heightMaterial;
            }
        }
        //Combinatorics!
        int combinationAmount = hmats[0].types.Length*hmats[1].types.Length * hmats[2].types.Length;
        int[,] combinations = new int[combinationAmount, 3];

        for (int i = 0; i < combinations.GetLength(0); i++)
        {
            // i is read as mixed-radix digits: with lengths 2 and 3, i = 5 gives corner indices 1,
            // 2 and 0.
            combinations[i, 0] = i%hmats[0].types.Length;
            combinations[i, 1] = (i/hmats[0].types.Length)%hmats[1].types.Length;
            combinations[i, 2] = (i/(hmats[0].types.Length * hmats[1].types.Length));
        }
        int[] gameVertHeights = new int[3];

        for (int i = 0; i < 3; i++)
        {
            // Brushes that nullify this dealer put their corner at height 0, for this dealer only.
            if (brushes[i].nullifyModuleDealers.Contains(moduleDealer))
            {
                gameVertHeights[i] = 0;
            }
            else
            {
                gameVertHeights[i] = gameVerts[i].height;
            }
        }
        int minHeight = Mathf.Min(gameVertHeights[0], Mathf.Min(gameVertHeights[1], gameVertHeights[2]));
        int maxHeight = Mathf.Max(gameVertHeights[0], Mathf.Max(gameVertHeights[1], gameVertHeights[2]));
        // Each level from the lowest corner to the highest gets at most one module.
        for (int h = minHeight; h <= maxHeight; h++)
        {
            int[] types = new int[3];
            GameObject go = null;
            int[] typeID = new int[3];
            for (int j = 0; j < combinationAmount; j++)
            {
                for (int i = 0; i < 3; i++)
                {
                    //Get best fitting height of natural variation
                    int hOff = (gameVertHeights[i] - h + hmats[i].types[combinations[j, i]].middle);
                    hOff = Mathf.Clamp(hOff, 0, hmats[i].types[combinations[j, i]].ints.Length - 1);
                    typeID[i] = hOff + gameVertHeights[i];
                    types[i] = hmats[i].types[combinations[j, i]].ints[hOff];
                }
                ModuleDealer mbd = moduleDealer;
                if (bm != null)
                {
                    mbd = CheckBridgeTrigger(ref types, h, mbd, bm);
                }
                // Placed 0.25 units up per level, the same step used for vertex heights elsewhere.
                go = mbd.GetColoredModule(types, tileManager.transform, Vector3.up * h * 0.25f, brushes, gameVertHeights, false);
                if (go != null)
                {
                    //Skip all other variations
                    j = combinationAmount;
                }
            }
            if (go != null)
            {
                go.GetComponent<Module>().gameTriangle = this;
                // Skips the levels a tall module covers: a module of height 3 at level 2 sets h to
                // 4, and the loop resumes at 5.
                h += go.GetComponent<Module>().moduleInfo.height - 1;
                modules.Add(go);
            }
        }

        return modules;
    }

    private List<GameObject> MergeModules(List<GameObject> gameObjects)
    {
        List<GameObject> returnGameObjects = new List<GameObject>();

        // One CombineInstance list for each distinct non-null material found on the modules'
        // renderers.
        Dictionary<Material, List<CombineInstance>> combInstDict = new Dictionary<Material, List<CombineInstance>>();
        List<MeshRenderer> meshRenderers = new List<MeshRenderer>();
        foreach (GameObject go in gameObjects)
        {
            meshRenderers.AddRange(go.transform.GetComponentsInChildren<MeshRenderer>());
        }
        foreach (MeshRenderer mr in meshRenderers)
        {
            foreach (Material mat in mr.sharedMaterials)
            {
                if (mat != null && !combInstDict.ContainsKey(mat))
                {
                    combInstDict.Add(mat, new List<CombineInstance>());
                }
            }
        }

        //Get meshFilters
        List<MeshFilter> meshFilters = new List<MeshFilter>();
        foreach (GameObject go in gameObjects)
        {
            meshFilters.AddRange(go.transform.GetComponentsInChildren<MeshFilter>());
        }
        //Combine
        foreach (MeshFilter mf in meshFilters)
        {
            if (mf.sharedMesh == null) continue;
            //Combine them
            CombineInstance instance = new CombineInstance();
            instance.mesh = mf.sharedMesh;
            // Each piece is baked with its filter's world matrix.
            instance.transform = mf.transform.localToWorldMatrix;
            //Add them to right material list
            combInstDict[mf.GetComponent<Renderer>().sharedMaterial].Add(instance);
            // The source renderers are hidden, and UpdateTriangle destroys the source objects
            // after merging.
            mf.GetComponent<Renderer>().enabled = false;
        }



        //Instantiate all meshes with materials
        foreach (Material material in combInstDict.Keys)
        {
            GameObject mgo = new GameObject("Combined mesh");
            mgo.transform.parent = tileManager.transform;
            mgo.transform.localPosition = Vector3.zero;
            mgo.transform.localRotation = Quaternion.identity;
            mgo.transform.localScale = Vector3.one;
            MeshFilter newmf = mgo.AddComponent<MeshFilter>();
            // mergeSubMeshes true yields a single submesh drawn with the one material set below,
            // and useMatrices true applies each instance's matrix.
            newmf.mesh.CombineMeshes(combInstDict[material].ToArray(), true, true);
            MeshRenderer newmr = mgo.AddComponent<MeshRenderer>();
            newmr.material = material;

            returnGameObjects.Add(mgo);
        }
        return returnGameObjects;
    }

    private void DeformMeshes(GameVert[] gameVerts)
    {
        //Get Gamevert Heights.
        Mesh mesh = tileManager.mesh;
        float[] heights = new float[3];
        for (int i = 0; i < 3; i++)
        {
            heights[i] = gameVerts[i].height * .25f;
        }
        Vector2[] uvs = new Vector2[3];
        Vector3[] normals = new Vector3[3];
        Matrix4x4[] tangentSpace = new Matrix4x4[3];
        for (int i = 0; i < 3; i++)
        {
            uvs[i] = mesh.uv[verts[i]];
            normals[i] = mesh.normals[verts[i]];
            // T is the same for all three corners, pointing from corner 2 toward corner 0; only N
            // differs per corner.
            Vector3 T = Vector3.Normalize(mesh.vertices[verts[0]] - mesh.vertices[verts[2]]);
            Vector3 N = normals[i];
            Vector3 B = Vector3.Cross(T, N);

            tangentSpace[i] = Matrix4x4.identity;
            tangentSpace[i].SetColumn(0, new Vector4(T.x, T.y, T.z, 0f));
            tangentSpace[i].SetColumn(1, new Vector4(N.x, N.y, N.z, 0f));
            tangentSpace[i].SetColumn(2, new Vector4(B.x, B.y, B.z, 0f));
        }


        foreach (GameObject mgo in mergedMeshes)
        {
            Mesh mergedMesh = mgo.GetComponent<MeshFilter>().mesh;
            Material material = mgo.GetComponent<MeshRenderer>().sharedMaterial;
            // Only meshes using the Custom/Land shader get uv2 blended from the tile mesh UVs of
            // the three corners.
            bool deformUV = (material.shader.name == "Custom/Land");
            Vector3[] originalVerts = mergedMesh.vertices;
            Vector3[] originalNormals = mergedMesh.normals;
            Vector3[] newVerts = new Vector3[mergedMesh.vertexCount];
            Vector3[] newNormals = new Vector3[mergedMesh.vertexCount];
            Vector2[] newUVs2 = new Vector2[mergedMesh.vertexCount];
            Vector2[] newUVs3 = new Vector2[mergedMesh.vertexCount];
            for (int i = 0; i < mergedMesh.vertexCount; i++)
            {
                Vector3 originalVert = originalVerts[i];
                Vector3 originalNormal = originalNormals[i];
                newVerts[i] = Vector3.zero;
                newNormals[i] = Vector3.zero;
                if (deformUV)
                {
                    newUVs2[i] = Vector2.zero;
                }
                float[] influences = TriangleInfluences(originalVert);
                // uv3 keeps the module's undeformed normal y and its height above its base.
                newUVs3[i] = new Vector2(originalNormal.y, originalVert.y);
                for (int j = 0; j < 3; j++)
                {
                    // Each vertex becomes the weighted sum of the corner positions, each lifted
                    // along its corner normal by the vertex's original y.
                    newVerts[i] += influences[j] * (gameVerts[j].transform.localPosition + normals[j] * originalVert.y);
                    // Each normal is mapped through the corner basis with columns T, N and B, so
                    // module up follows that corner's normal.
                    newNormals[i] += influences[j] * (tangentSpace[j].MultiplyVector(originalNormal));
                    if (deformUV)
                    {
                        newUVs2[i] += influences[j] * uvs[j];
                    }
                }
            }
            mergedMesh.vertices = newVerts;
            mergedMesh.normals = newNormals;
            if (deformUV)
            {
                mergedMesh.uv2 = newUVs2;
            }
            mergedMesh.uv3 = newUVs3;
            mergedMesh.RecalculateBounds();
        }
    }

    /// <summary>
    /// Overlay blend: a = 0.25, b = 0.5 gives 0.25, and a = 0.75, b = 0.5 gives 0.75.
    /// </summary>
    static float Overlay(float a, float b)
    {
        if (a < 0.5f) return 2 * a * b;
        return 1 - 2 * (1 - a) * (1 - b);
    }

    /// <summary>
    /// CalculateAO with opacity
    /// </summary>
    /// <param name="vHeight">Height of shadow casted on</param>
    /// <param name="yNorm">Normal value of object</param>
    /// <param name="vert">Gamevert</param>
    /// <returns>Ambient Occlusion</returns>
    public static float CalculateAo(float vHeight, float yNorm, GameVert vert)
    {
        // Height above the vertex surface, at 0.25 per height step plus the brush offset.
        float height = vHeight - (vert.height * .25f + vert.brush.heightOffset);
        // Maps height into (0, 1), with 0.5 at the surface; a height of 0.125 gives atan(1)/π +
        // 0.5 = 0.75.
        float heightFactor = Mathf.Atan(height * 8f) / Mathf.PI + .5f;
        float opacityFactor = vert.ao;
        // Averages overlay and multiply, then takes the square root: heightFactor 0.75 with ao 1
        // gives 0.5 + 0.375 = 0.875 and a result of about 0.935.
        float combinedFactor = (Overlay(heightFactor, opacityFactor) * .5f + (heightFactor * opacityFactor * .5f));
        return Mathf.Sqrt(combinedFactor);
    }

    /// <summary>
    /// Clears all merged modules
    /// </summary>
    public void ClearTriangle()
    {
        foreach (GameObject go in mergedMeshes)
        {
            // The combined mesh is destroyed separately, because a mesh survives the destruction
            // of the GameObject that uses it.
            GameObject.Destroy(go.GetComponent<MeshFilter>().mesh);
            GameObject.Destroy(go);
        }
        mergedMeshes.Clear();
    }

    public void UpdateTriangle()
    {
        ClearTriangle();

        //Compile moduleDealers
        bridgeTriggers.Clear();
        // The old partners are kept before clearing, so they are also queued for rebuild below.
        List<GameTriangle> previousBridgeTriangles = bridgeTriangles.ToList();
        bridgeTriangles.Clear();
        List<ModuleDealer> moduleDealers = new List<ModuleDealer>();
        GameVert[] gameVerts = GetGameVerts();
        Brush[] brushes = new Brush[3];
        for (int i = 0; i < 3; i++)
        {
            brushes[i] = gameVerts[i].brush;
            //Add unique
            foreach (HeightMaterial hmat in gameVerts[i].brush.heightMaterials)
            {
                // Each enabled dealer is listed once, even when several corners' brushes use it.
                if (!moduleDealers.Contains(hmat.moduleDealer) && hmat.enabled)
                {
                    moduleDealers.Add(hmat.moduleDealer);
                }
            }
        }

        //Generate modules
        List<GameObject> modules = new List<GameObject>();
        foreach (ModuleDealer moduleDealer in moduleDealers)
        {
            modules.AddRange(ComposeHeightMaterial(moduleDealer, brushes, gameVerts));
        }

        //Merge modules!
        mergedMeshes = MergeModules(modules);
        // The source modules are destroyed once merged, since their geometry now lives in
        // mergedMeshes.
        foreach (GameObject go in modules)
        {
            GameObject.Destroy(go);
        }

        //Deform them!
        DeformMeshes(gameVerts);

        //Add extra bridge triangles to tileManager, update them after completion
        TerrainGenerator terrainGenerator = tileManager.GetComponent<TerrainGenerator>();
        // In the late pass nothing is queued; otherwise both new and previous partners are added
        // for rebuild after this pass.
        if (!terrainGenerator.late)
        {
            terrainGenerator.trianglesToLateUpdate.AddRange(bridgeTriangles);
            terrainGenerator.trianglesToLateUpdate.AddRange(previousBridgeTriangles);
        }
    }

    /// <summary>
    /// GameTriangle is not a MonoBehaviour, so this runs only when called, and it needs
    /// tileManager, verts and index set first. Each corner records this triangle's index and its
    /// own corner slot.
    /// </summary>
    public void Awake()
    {
        GameVert[] gameVerts = GetGameVerts();
        for (int i = 0; i < 3; i++)
        {
            gameVerts[i].pixels.Add(new[] {index, i});
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}

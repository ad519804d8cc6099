/*
 * Builds a graph from this object's mesh and steps a fluid simulation over it. Awake copies the
 * mesh to the listed objects, then reverses the triangle winding while Setup builds the graph, and
 * restores it afterwards. Setup merges vertices that share a position into one GameVert, makes one
 * GameTriangle per face, and makes one GameEdge per unique vertex pair, with a FluidEdge for each
 * child FluidSystem. Update alternates frames: on even frames it updates edge flows and fluid
 * meshes, and on odd frames it updates vertices and then executes edge flows.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileManager : MonoBehaviour {
	
	public GameObject sourceVert;
	public GameObject water;
	public GameObject[] meshesToCopy;
	[HideInInspector]
	public Mesh mesh;

	public GameTriangle[] gameTriangles;
	public GameVert[] gameVerts;
	public GameEdge[] gameEdges;

	FluidSystem[] fluidSystems;

	public CubeMesh cubeAo;
	public CubeMesh cubeLand;
	public CubeMesh cubeClick;

	public GameVert[] poles = new GameVert[2];

	public Dictionary<Vector3, GameVert> gameVertsDict = new Dictionary<Vector3, GameVert>();
	[HideInInspector]
	bool updateToggle = true;

	public bool hq = true;

	/// <summary>
	/// Width is the smallest power of two, at least 2, not below the triangle count; for example,
	/// 1280 triangles give 2048 columns. The texture is four rows high, black, point-filtered, and
	/// published as a global.
	/// </summary>
	void SetupTexture (ref Texture2D texture, string shaderName) {

		int columns = 2;
		while (columns < mesh.triangles.Length/3) {
			columns *= 2;
		}
		texture = new Texture2D(columns, 4);
		texture.filterMode = FilterMode.Point;

		Shader.SetGlobalInt("_TexWidth", columns);
		
		Color[] colours = new Color[columns*4];

		for (int i = 0; i < colours.Length; i++) {
			colours[i] = Color.black;
		}

		texture.SetPixels(colours);
		texture.Apply();
		Shader.SetGlobalTexture(shaderName, texture);
	}
	public void ClearTexture (Texture2D texture, Color color) {
		Color[] colours = new Color[texture.width * texture.height];
		for (int i = 0; i < colours.Length; i++) {
			colours[i] = color;
		}
		texture.SetPixels(colours);
		texture.Apply();
	}
	void Setup () {

		cubeAo.Setup();
		cubeLand.Setup();
		cubeClick.Setup();

		gameVerts = new GameVert[mesh.vertexCount];

		// A starting distance of 4 exceeds any |normal.y ∓ 2| for a unit normal, so the first
		// vertex always sets both poles. poles[0] ends as the vertex with the highest normal y,
		// and poles[1] as the one with the lowest.
		float[] closest = new float[] {4, 4};
		float[] find = new float[] {1*2, -1*2};
		fluidSystems = GetComponentsInChildren<FluidSystem>();

		for (int i = 0; i < mesh.vertexCount; i++) {
			// Mesh vertices at exactly the same position share one GameVert. Its vert is the first
			// such index, and every such index is added to verts.
			if (!gameVertsDict.ContainsKey(mesh.vertices[i])) {
				GameObject go = GameObject.Instantiate(sourceVert);
				go.transform.parent = transform;
				var gv = go.GetComponent<GameVert>();
				gv.enabled = true;
				gameVertsDict.Add(mesh.vertices[i], gv);
				gameVerts[i] = gv;
				gv.vert = i;
				gv.verts.Add(i);

				// 0 for a horizontal normal, 1 for a vertical one.
				gv.polarity = Mathf.Abs(mesh.normals[i].y);


				foreach (var fSystem in fluidSystems) {
					gv.fluidVerts.Add(fSystem, new GameVert.FluidVert(){flow = Vector3.zero, amount = 1});
				}

				for (int j = 0; j < 2; j++) {
					float dist = Mathf.Abs(mesh.normals[i].y - find[j]);
					if (dist < closest[j]) {
						closest[j] = dist;
						poles[j] = gv;
					}
				}

			}else {
				gameVerts[i] = gameVertsDict[mesh.vertices[i]];
				gameVerts[i].verts.Add(i);
			}
		}



		
		System.GC.Collect();

		
		gameTriangles = new GameTriangle[mesh.triangles.Length/3];
		
		for (int i = 0; i < mesh.triangles.Length; i+=3) {
			var gt = new GameTriangle();
			for (int j = 0; j < 3; j++) {
				gt.verts[j] = mesh.triangles[i + j];
				// Each triangle registers with the GameVert of every one of its corners, so a
				// merged GameVert gathers triangles from all of its indices.
				gameVerts[mesh.triangles[i + j]].gameTriangles.Add(gt);
				gt.tileManager = this;
				gt.index = i/3;
				gameTriangles[i/3] = gt;
			}
			gt.Awake();
		}

		
		System.GC.Collect();



		
		// These passes run only after every triangle is registered. A merged GameVert appears in
		// gameVerts once per index, so it is processed that many times.
		foreach (var gv in gameVerts) {
			gv.Setup();
		}

		
		foreach (var gv in gameVerts) {
			gv.SortTriangles();
		}

		
		foreach (var gv in gameVerts) {
			gv.gameTriangles.TrimExcess();
		}


		Dictionary<long, GameEdge> gameEdges = new Dictionary<long, GameEdge>();
		
		foreach (var gt in gameTriangles) {
			var gtVerts = gt.GetGameVerts();
			for (int i = 0; i < 3; i++) {
				var vert1 = gtVerts[i];
				var vert2 = gtVerts[(i+1)%3];
				
				// The key is the same for either vertex order, so a shared edge is built only once.
				long key = (long)Mathf.Min(vert1.vert, vert2.vert) * mesh.vertexCount + Mathf.Max(vert1.vert, vert2.vert);
				// For example, with 100 vertices, edge 7–3 and edge 3–7 both give key 307. The
				// long cast keeps the product from overflowing int.
				if (!gameEdges.ContainsKey(key)) {
					var gameEdge = new GameEdge();
					gameEdge.tileManager = this;
					gameEdge.gameVerts = new GameVert[]{vert1, vert2};
					// Direction points from the first vertex to the second in local space.
					gameEdge.direction = vert2.transform.localPosition - vert1.transform.localPosition;
					gameEdge.CalculateRestFlow();
					foreach (var fSystem in fluidSystems) {
						var fVerts = new GameVert.FluidVert[2]{
							gameEdge.gameVerts[0].fluidVerts[fSystem],
							gameEdge.gameVerts[1].fluidVerts[fSystem]
						};
						var fEdge = new GameEdge.FluidEdge(){
							fluidVerts = fVerts,
							flow = 0,
							fSystem = fSystem
						};
						gameEdge.fluidEdges.Add(fSystem, fEdge);
					}
					gameEdges.Add(key, gameEdge);
				}
			}
		}
		// Until here, the local dictionary shadows the gameEdges field.
		this.gameEdges = System.Linq.Enumerable.ToArray(gameEdges.Values);
	}



	
	/// <summary>
	/// Swaps the first two indices of every triangle, reversing its winding. Applying it twice
	/// restores the original order.
	/// </summary>
	public void InvertMesh (Mesh mesh) {
		var faces = mesh.triangles;
		for (int i = 0, l = faces.Length/3; i < l; i++) {
			int swap = faces[i*3];
			faces[i*3] = faces[i*3+1];
			faces[i*3+1] = swap;
		}
		mesh.triangles = faces;
	}
	void Awake () {
		
		
		mesh = gameObject.GetComponent<MeshFilter>().mesh;
		foreach (var go in meshesToCopy) {
			foreach (var mf in go.GetComponents<MeshFilter>()) {
				// Copies are made before the winding is reversed, so they keep the original faces.
				mf.mesh = Instantiate(mesh);
			}
		}

	
		InvertMesh(mesh);
		// Setup reads the reversed winding, and the second call restores the rendered mesh.
		Setup();
		
		InvertMesh(mesh);
		

	}

	/// <summary>
	/// Destroys the mesh of every MeshFilter under this object. PlanetSize calls this before
	/// destroying the planet.
	/// </summary>
	public void Clear () {
		foreach (var mf in GetComponentsInChildren<MeshFilter>()) {
			Destroy(mf.mesh);
		}
		print("clear planet");
		System.GC.Collect();
	}
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (hq) {

			// Edge flows are computed on one frame and applied on the next after vertices update,
			// so one full step takes two frames.
			if (Time.frameCount%2 == 0) {

				foreach (var edge in gameEdges) {
					
					edge.UpdateFlow();
				}
				foreach (var fSystem in fluidSystems) {
					if (fSystem.updateMesh) {
						fSystem.UpdateFlow();
					}
				}
			}
			else {
				

				foreach (var vert in gameVerts) {
					
					vert.UpdateFlow();


				}
				
				foreach (var edge in gameEdges) {
					edge.ExecuteFlow();
				}

			}

				
			updateToggle = !updateToggle;
			
		}
	}
}

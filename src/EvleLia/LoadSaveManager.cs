using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace EvleLia
{
    public static class LoadSaveTools
    {
        /// <summary>
        /// Writes one GAMEVERT node with the vert's index, integer height and brush name.
        /// </summary>
        public static ConfigParser.NodeDefinition Save (this GameVert vert, int idx)
        {
            var node = new ConfigParser.NodeDefinition(GameVertKey);
            // The index is stored so loading places each vert by idx, not by node order.
            node.AddValue(IdxKey, idx.ToString());
            node.AddValue(HeightKey, vert.height.ToString());
            node.AddValue(BrushKey, vert.brush.name);
            return node;
        }

        public static void Load (this GameVert vert, ConfigParser.NodeDefinition node)
        {
            vert.ClearVert();
            // Throws if the height text is not an integer.
            vert.height = int.Parse(node.GetValue(HeightKey));
            // A brush name no longer present in the scene keeps the vert's current brush.
            vert.brush = EvleLia.GetBrushByName(node.GetValue(BrushKey)) ?? vert.brush;
        }

        public const string GameVertKey = "GAMEVERT";
        public const string PlanetKey = "PLANET";
        public const string IdxKey = "idx";
        public const string HeightKey = "height";
        public const string BrushKey = "brush";
        public const string PlanetSizeKey = "size";
    }

    public class LoadSaveManager : MonoBehaviour
    {
        /// <summary>
        /// Queue of `vert` indices to update
        /// </summary>
        List<int> repeatUpdateQueue;

        ConfigParser.NodeDefinition nodeToLoad;

        /// <summary>
        /// Points one folder above Application.dataPath.
        /// </summary>
        public static string SaveFilePath = Application.dataPath + "/../planetsave.cfg";
        public const string SaveFileName = "planetsave.cfg";

        public void Awake()
        {
            repeatUpdateQueue = new List<int>();
            nodeToLoad = null;
        }

        public void Update()
        {
            // any vertices that we tried to update that were null when they were
            // loaded must be updated after the next frame that we check for saves.
            for (int i = 0; i < repeatUpdateQueue.Count; ++i)
            {
                // Each queued index gets one more UpdateVert call. A second failure is logged and
                // dropped, and the queue empties every frame.
                int idx = repeatUpdateQueue[i];
                try
                {
                    EvleLia.TileManager.gameVerts[idx].UpdateVert();
                }
                catch (System.Exception e)
                {
                    Debug.LogFormat("Exception caught again when updating vertex #{0}: giving up.", idx);
                    Debug.LogException(e);
                }
            }
            repeatUpdateQueue.Clear();

            // any nodes that we wanted to load but the planet needed to change
            // size need to be loaded after the next frame, when the
            // bigger planet is already constructed.
            if (nodeToLoad != null)
            {
                loadFromNode(nodeToLoad);
                nodeToLoad = null;
            }

            // keyboard shortcuts:
            if (Input.GetKeyUp(KeyCode.F5))
            {
                Save();
            }
            if (Input.GetKeyUp(KeyCode.F9))
            {
                Load();
            }
        }

        /// <summary>
        /// Save the current planet to file at SaveFilePath.
        /// </summary>
        public void Save()
        {
            // nodes to dump as text:
            ConfigParser.NodeDefinition planetNode;
            ConfigParser.NodeDefinition vertNode;

            // vertex info objects:
            GameVert vert;
            GameVert[] gVerts = EvleLia.TileManager.gameVerts;

            planetNode = new ConfigParser.NodeDefinition(LoadSaveTools.PlanetKey);
            // The size is the tile mesh's vertex count, which Load matches against the PlanetSize
            // meshes.
            planetNode.AddValue(LoadSaveTools.PlanetSizeKey, EvleLia.TileManager.mesh.vertexCount.ToString());

            for (int i = 0; i < gVerts.Length; ++i)
            {
                vert = gVerts[i];
                vertNode = vert.Save(i);
                planetNode.AddNode(vertNode);
            }

            string saveData = planetNode.ToString();

            // write to file:
            StreamWriter sw;
            // CreateText overwrites any existing file.
            sw = File.CreateText(SaveFilePath);
            // The finally block closes the writer even when writing fails; the catch only logs.
            try
            {
                sw.Write(saveData);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                return;
            }
            finally
            {
                sw.Close();
                Debug.LogFormat("LoadSaveManager: Saved planet to file at {0}", SaveFilePath);
            }
        }

        /// <summary>
        /// Load the current save from file at SaveFilePath.
        /// </summary>
        public void Load()
        {
            // bail if file doesn't exist:
            if (!File.Exists(SaveFilePath))
            {
                Debug.LogErrorFormat("LoadSaveManager: Could not load; no file exists at {0}!", SaveFilePath);
                return;
            }

            // load file name:
            string fileText;
            StreamReader sr = null;
            try
            {
                // Opening can still fail after the exists check, for example if the file is
                // locked. That failure is logged and the load stops.
                sr = File.OpenText(SaveFilePath);
            }
            catch (System.Exception e)
            {
                Debug.LogErrorFormat("LoadSaveManager: Could not open file '{0}'.", SaveFilePath);
                Debug.LogException(e);
                return;
            }
            try
            {
                // Read errors are not caught here; the finally block only closes the reader.
                fileText = sr.ReadToEnd();
            }
            finally
            {
                sr.Close();
            }

            // parse file:
            ConfigParser.Scanner scanner = new ConfigParser.Scanner(fileText);
            ConfigParser.Parser parser = new ConfigParser.Parser(scanner);
            ConfigParser.NodeDefinition treeRoot = parser.Parse();

            // extract info from file:
            List<ConfigParser.NodeDefinition> planetNodes = treeRoot.GetNodesByNodeName(LoadSaveTools.PlanetKey);


            if (planetNodes.Count < 1)
            {
                Debug.LogError("Could not load planet: save file did not contain a PLANET node!");
                return;
            }

            Debug.LogFormat("LoadSaveManager: Loading planet from file at {0}", SaveFilePath);
            // Only the first PLANET node is used.
            ConfigParser.NodeDefinition planetNode = planetNodes[0];
            // A missing size becomes -1. That matches no mesh, so it ends in the invalid size
            // error.
            int size = planetNode.HasValue(LoadSaveTools.PlanetSizeKey)
                ? int.Parse(planetNode.GetValue(LoadSaveTools.PlanetSizeKey))
                : -1;
            if (size != EvleLia.TileManager.mesh.vertexCount)
            {
                PlanetSize newSize = EvleLia.GetPlanetSizeByVertCount(size);
                if (newSize == null)
                {
                    Debug.LogError("Could not load planet: PLANET node did not contain valid size!");
                    return;
                }
                // Clicked(true) switches the planet to the saved size. The vertices are then
                // loaded from nodeToLoad on a later Update.
                newSize.Clicked(true);
                nodeToLoad = planetNode;
            }
            else
            {
                loadFromNode(planetNode);
            }
        }

        /// <summary>
        /// Takes a PLANET node and loads everything about the planet from it,
        /// assuming that the size is the right size for the planet (otherwise things will
        /// just break)
        /// </summary>
        /// <param name="planetNode">A config node for a PLANET entry in a save file</param>
        private void loadFromNode(ConfigParser.NodeDefinition planetNode)
        {
            ConfigParser.NodeDefinition vertNode;
            GameVert vert;

            List<ConfigParser.NodeDefinition> vertNodes = planetNode.GetNodesByNodeName(LoadSaveTools.GameVertKey);
            for (int i = 0; i < vertNodes.Count; ++i)
            {
                vertNode = vertNodes[i];
                int idx = vertNode.HasValue(LoadSaveTools.IdxKey)
                    ? int.Parse(vertNode.GetValue(LoadSaveTools.IdxKey))
                    : -1;
                // Nodes with a missing or out-of-range idx are skipped, and verts without a node
                // keep their current state.
                if (idx < 0 || idx >= EvleLia.TileManager.gameVerts.Length) continue;

                vert = EvleLia.TileManager.gameVerts[idx];
                vert.Load(vertNode);

                // Each loaded vert is queued on TerrainGenerator, and its triangles go on both the
                // normal and late update lists.
                EvleLia.TerrainGenerator.vertsToUpdate.Add(vert);
                EvleLia.TerrainGenerator.trianglesToUpdate.AddRange(vert.gameTriangles);
                EvleLia.TerrainGenerator.trianglesToLateUpdate.AddRange(vert.gameTriangles);
            }
        }
    }
}

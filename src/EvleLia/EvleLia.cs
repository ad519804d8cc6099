/*
 * Gives the rest of the code static, lazily filled access to scene objects: brushes, brush sizes,
 * planet sizes, the tile manager, the terrain generator and the planet. Brushes, brush sizes and
 * planet sizes are each searched once with FindObjectsOfType. After that they are served from a
 * static array plus a dictionary keyed by name, size or mesh vertex count. The tile manager and
 * terrain generator are cached single references, while the planet is searched on every access.
 * Awake runs once per process: it adds the keyboard-shortcut and load/save components to its own
 * object and sets the static flag that makes any later instance destroy itself.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EvleLia
{
    public class EvleLia: MonoBehaviour
    {
        // bare minimum signalling to ensure this only runs once
        private static bool awakened = false;
        public static bool Awakened { get { return awakened; } }

        /// <summary>
        /// Cache of all Brushes associated with the planet.
        /// </summary>
        private static Brush[] brushes;
        /// <summary>
        /// Filled only by the Brushes getter, so that getter must have been read before
        /// GetBrushByName is called; when two brushes share a name, the one found last keeps the
        /// entry.
        /// </summary>
        private static Dictionary<string, Brush> brushesByName;
        public static Brush[] Brushes
        {
            get
            {
                if (brushes == null)
                {
                    // only finds active things; since they're all attached to
                    // the Planet object as subobjects, only thing we need to
                    // make sure of is that the Planet is active.
                    brushes = GameObject.FindObjectsOfType<Brush>();
                    brushesByName = new Dictionary<string, Brush>();
                    foreach (var b in brushes)
                    {
                        brushesByName[b.name] = b;
                    }
                }
                return brushes;
            }
        }
        /// <summary>
        /// A name not in the cache gives null rather than an exception.
        /// </summary>
        public static Brush GetBrushByName(string brushName)
        {
            Brush result;
            if (brushesByName.TryGetValue(brushName, out result))
                return result;
            return null;
        }

        private static BrushSize[] brushSizes;
        private static Dictionary<int, BrushSize> brushSizesBySize;
        /// <summary>
        /// Rebuilds both the array and the size-keyed map; if two BrushSize objects report the same
        /// size, the later one found wins the map entry.
        /// </summary>
        private static void fetchBrushSizes()
        {
            brushSizes = GameObject.FindObjectsOfType<BrushSize>();
            brushSizesBySize = new Dictionary<int, BrushSize>();
            foreach (var size in brushSizes)
            {
                brushSizesBySize[size.size] = size;
            }
        }
        public static BrushSize[] BrushSizes
        {
            get
            {
                if (brushSizes == null) fetchBrushSizes();
                return brushSizes;
            }
        }
        public static BrushSize GetBrushSizeBySize(int size)
        {
            if (brushSizesBySize == null) fetchBrushSizes();

            BrushSize result;
            if (brushSizesBySize.TryGetValue(size, out result))
                return result;
            return null;
        }

        public static Planet Planet { get { return GameObject.FindObjectOfType<Planet>(); } }
        private static PlanetSize[] planetSizes;
        private static Dictionary<int, PlanetSize> planetSizesByVertCount;
        /// <summary>
        /// Each PlanetSize is keyed by its mesh's vertex count, the same number a save stores as
        /// the planet size, so a saved count maps back to the planet size to switch to.
        /// </summary>
        private static void fetchPlanetSizes()
        {
            planetSizes = GameObject.FindObjectsOfType<PlanetSize>();
            planetSizesByVertCount = new Dictionary<int, PlanetSize>();
            for (int i = 0; i < planetSizes.Length; ++i)
            {
                var size = planetSizes[i];
                planetSizesByVertCount[size.mesh.vertexCount] = size;
            }
        }
        public static PlanetSize[] PlanetSizes { get { if (planetSizes == null) fetchPlanetSizes(); return planetSizes; } }
        public static PlanetSize GetPlanetSizeByVertCount(int numVerts)
        {
            if (planetSizesByVertCount == null) fetchPlanetSizes();

            PlanetSize result;
            if (planetSizesByVertCount.TryGetValue(numVerts, out result))
                return result;
            return null;
        }

        private static TileManager tileManager;
        public static TileManager TileManager
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed component as null, so the
                // search runs again once the cached one is destroyed.
                if (tileManager == null)
                    tileManager = GameObject.FindObjectOfType<TileManager>();
                return tileManager;
            }
        }

        private static TerrainGenerator terrainGenerator;
        public static TerrainGenerator TerrainGenerator
        {
            get
            {
                if (terrainGenerator == null)
                    terrainGenerator = GameObject.FindObjectOfType<TerrainGenerator>();
                return terrainGenerator;
            }
        }

        // Use this for initialization
        public void Awake()
        {
            // The flag is static, so a second EvleLia in the same run finds it already set and
            // removes its own game object instead of adding duplicate helper components.
            if (awakened)
            {
                Debug.LogError("Somehow we ran Awake for EvleLia more than once.  This is bad.");
                Destroy(gameObject);
                return;
            }
            Debug.Log("Loaded EvleLia");

            // Both helpers are added to this object, so they live and die with it.
            gameObject.AddComponent<KeyboardShortcuts>();
            Debug.Log("EvleLia: Registered KeyboardShortcuts");

            gameObject.AddComponent<LoadSaveManager>();
            Debug.Log("EvleLia: Registered LoadSaveManager");

            awakened = true;
            Debug.Log("EvleLia Awakened.");
        }
    }
}

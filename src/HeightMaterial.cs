using UnityEngine;

/// <summary>
/// The corner types a brush gives its ModuleDealer at each level round a corner's height; each
/// Ints is one natural variation.
/// </summary>
public class HeightMaterial : MonoBehaviour
{
    public ModuleDealer moduleDealer;
    public Ints[] types;

    [System.Serializable]
    public class Ints
    {
        public int[] ints;
        /// <summary>
        /// The index of the type for a level at the corner's own height.
        /// </summary>
        public int middle;
    }
}

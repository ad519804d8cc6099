using UnityEngine;

/// <summary>
/// A piece of terrain that a ModuleDealer hands out for one pattern of corner types.
/// </summary>
public class Module : MonoBehaviour
{
    public GameTriangle gameTriangle;
    public ModuleInfo moduleInfo;

    [System.Serializable]
    public class ModuleInfo
    {
        /// <summary>
        /// The corner types, in corner order.
        /// </summary>
        public int[] types = new int[3];
        /// <summary>
        /// The height levels the module fills.
        /// </summary>
        public int height = 1;
    }
}

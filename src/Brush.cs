using UnityEngine;

/// <summary>
/// A button of the brush set: the height materials it paints and how its ground sits.
/// </summary>
public class Brush : MonoBehaviour
{
    public HeightMaterial[] heightMaterials;
    /// <summary>
    /// The dealers for which a corner of this brush counts as height 0.
    /// </summary>
    public ModuleDealer[] nullifyModuleDealers;
    public float heightOffset;

    public HeightMaterial HeightMaterialFromModuleDealer(ModuleDealer moduleDealer)
    {
        foreach (HeightMaterial heightMaterial in heightMaterials)
        {
            if (heightMaterial.moduleDealer == moduleDealer)
            {
                return heightMaterial;
            }
        }
        return null;
    }

    public void Clicked()
    {
        GetComponentInParent<BrushSet>().brush = this;
        GetComponentInParent<UiButtonSet>().Click(GetComponent<UiButton>());
    }
}

using UnityEngine;

/// <summary>
/// Carries a ModuleDealer reference and an integer type, which DumpVertMaterial prints with the
/// name.
/// </summary>
public class VertMaterial : MonoBehaviour
{
    public ModuleDealer moduleDealer;
    public int type;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}

using UnityEngine;

/// <summary>
/// Parent of the planet-size buttons; it holds the planet shown.
/// </summary>
public class PlanetMaster : MonoBehaviour
{
    public GameObject currentPlanet;
}

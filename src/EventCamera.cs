using UnityEngine;

/// <summary>
/// The main camera's link to the planet: it carries the camera rig with the planet and tells how
/// far the camera has zoomed in.
/// </summary>
public class EventCamera : MonoBehaviour
{
    /// <summary>
    /// 0 at three planet radii or more from the planet's centre, 1 at its surface.
    /// </summary>
    public float zoomInterpolator;
    private GameObject planet;

    public void SetPlanet(GameObject planet)
    {
        this.planet = planet;
        transform.parent.parent.SetParent(planet.transform);
    }

    void Update()
    {
        float radius = planet.GetComponent<Planet>().radius;
        float distance = Vector3.Distance(transform.position, planet.transform.position);
        zoomInterpolator = Mathf.Clamp01((3 * radius - distance) / (2 * radius));
    }
}

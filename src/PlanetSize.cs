/*
 * When clicked, this replaces the parent PlanetMaster's current planet with a new instance of the
 * planet prefab. The new planet gets its own copy of the assigned mesh and is handed to the
 * UiQuality object and the event camera. It then dims every sibling PlanetSize label, fully lights
 * its own, and reports the click to the parent UiButtonSet, with or without sound.
 */
using UnityEngine;
using UnityEngine.UI;
public class PlanetSize : MonoBehaviour {

    public GameObject planet;
    public GameObject toEnable;
    public Mesh mesh;
    public void Clicked (bool audio = true) {
        var planetmaster = GetComponentInParent<PlanetMaster>();
        if (planetmaster.currentPlanet != null) {
            planetmaster.currentPlanet.GetComponent<TileManager>().Clear();
            Destroy(planetmaster.currentPlanet);
        }
        var eventcamera = FindObjectOfType<EventCamera>();
        // Moves the camera's grandparent transform to the scene root before the new planet is set
        // on the camera.
        eventcamera.transform.parent.parent.SetParent(null);
        var supergo = Instantiate(planet);
        planetmaster.currentPlanet = supergo;
        FindObjectOfType<UiQuality>().planet = supergo;
        // The planet is given a copy of the mesh, so the assigned mesh asset itself is never
        // modified.
        supergo.GetComponent<MeshFilter>().mesh = Instantiate(mesh);
        supergo.SetActive(true);
        eventcamera.SetPlanet(supergo);

        foreach (var c in transform.parent.GetComponentsInChildren<PlanetSize>()) {
            c.transform.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 0.2f);
        }
        transform.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 1);

        GetComponentInParent<UiButtonSet>().Click(GetComponent<UiButton>(), audio);
    }
    public void ClickedThough () {
        Clicked(true);
    }
    /// <summary>
    /// Every label starts dimmed, so no size looks selected until one is clicked.
    /// </summary>
    void Awake () {
        transform.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 0.2f);
    }
    // Use this for initialization
    void Start () {
		// The label is the mesh name without its first seven characters. A name shorter than seven
		// characters throws.
		GetComponentInChildren<Text>().text = mesh.name.Substring(7);;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

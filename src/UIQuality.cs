/*
 * Toggles between high and low rendering quality when its UI element is clicked. SetQuality
 * switches camera effects, light shadows, the listed renderers, the icon and a click sound. It
 * then calls SetPlanetQuality, which passes the flag to the planet's atmosphere, tile manager,
 * planet and clouds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using UnityStandardAssets.ImageEffects;

public class UiQuality : MonoBehaviour, IPointerClickHandler
{

    public GameObject planet;

    public Renderer[] renderers;

    public Light[] lights;

    public Sprite on;
    public Sprite off;

    public bool hq = true;

    public void SetPlanetQuality()
    {
        planet.GetComponentInChildren<Atmosphere>().GetComponent<MeshRenderer>().enabled = hq;

        planet.GetComponent<TileManager>().hq = hq;
        planet.GetComponent<Planet>().hq = hq;

        // High quality recreates the clouds; low quality destroys every cloud object under the
        // planet and switches the cloud and water flows to their low-quality meshes.
        if (hq) planet.GetComponent<Planet>().CreateClouds();
        else
        {
            Cloud[] clouds = planet.GetComponentsInChildren<Cloud>();
            foreach (Cloud cloud in clouds)
            {
                 Destroy(cloud.gameObject);
            }

            planet.GetComponent<Planet>().cloudFlow.LowQualityMesh();
            planet.GetComponent<Planet>().waterFlow.LowQualityMesh();
        }
    }

    public void SetQuality()
    {


        // Pitch is 1.2 when switching to high quality and 0.8 when switching to low.
        GetComponent<AudioSource>().pitch = 1f + (!hq ? -.2f : .2f);
        GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);

        // switch icon
        GetComponent<Image>().sprite = !hq ? off : on;

        // render UI Screen on/off
        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = hq;
        }

        // cast shadows or not
        foreach (Light light in lights)
        {
            light.shadows = !hq ? LightShadows.None : LightShadows.Soft;
        }

        // enable vignette & antialias
        Camera.main.GetComponent<Antialiasing>().enabled = hq;
        Camera.main.GetComponent<VignetteAndChromaticAberration>().enabled = hq;

        SetPlanetQuality();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The flag flips before SetQuality runs, so every setting applies the new state.
        hq = !hq;
        SetQuality();
    }


}

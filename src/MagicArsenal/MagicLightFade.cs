/*
 * Fades the Light on this object to zero over about life seconds, then destroys the object if
 * killAfterLife is set.
 */
using UnityEngine;

namespace MagicArsenal
{
  public class MagicLightFade : MonoBehaviour
  {
    [Header("Seconds to dim the light")] 
    public float life = 0.2f;

    public bool killAfterLife = true;
    private float initIntensity;
    private Light li;

    private void Start()
    {
      if (gameObject.GetComponent<Light>())
      {
        li = gameObject.GetComponent<Light>();
        initIntensity = li.intensity;
      }
      else
      {
        print("No light object found on " + gameObject.name);
      }
    }

    private void Update()
    {
      if (li != null)
      {
        // The light loses a fixed share each second: with intensity 2 and life 0.2 it drops 10 per
        // second.
        li.intensity -= initIntensity * (Time.deltaTime / life);
        if (killAfterLife && li.intensity <= 0f)
          Destroy(gameObject);
      }
    }
  }
}

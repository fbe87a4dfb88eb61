/*
 * Shows a minimap pin while a creature is tamed and keeps the pin following it. Start finds the
 * Tameable, then uses reflection to get its private m_character field and that object's public
 * IsTamed method, which IsCreatureTamed calls to poll the tamed state. Update compares that state
 * with wasTamed to add or remove the pin when it changes. While tamed, it refreshes the pin's
 * position, visibility and scale at the Config interval. Turning Config.Pins off removes the pin
 * until the option is turned on again.
 */
using System.Linq;
using System.Reflection;
using MagicalMounts.Registration;
using UnityEngine;



namespace CreatureIcon
{
  public class CreatureIcon : MonoBehaviour
  {
    [SerializeField] private string iconName = "creature_icon";

    [SerializeField] private Sprite customIcon;
    private MethodInfo isTamedMethod;
    private FieldInfo m_characterField;
    private Minimap.PinData mapPin;
    private Tameable tameable;
    private float updateTimer;
    /// <summary>
    /// Holds the tamed state from the previous Update, and a change from false to true is what adds
    /// the pin.
    /// </summary>
    private bool wasTamed;

    private void Start()
    {
      tameable = GetComponent<Tameable>() ?? GetComponentInChildren<Tameable>();
      if (tameable == null)
      {
        return;
      }

      m_characterField =
        tameable.GetType().GetField("m_character", BindingFlags.NonPublic | BindingFlags.Instance);
      if (m_characterField == null)
      {
        return;
      }

      var character = m_characterField.GetValue(tameable);
      if (character != null)
        isTamedMethod = character.GetType().GetMethod("IsTamed", BindingFlags.Public | BindingFlags.Instance);

      if (!Config.Pins.Value)
      {
        return;
      }

      if (IsCreatureTamed()) RegisterMapIcon();
    }

    private void Update()
    {
      if (!Config.Pins.Value)
      {
        if (mapPin is not null)
        {
          RemoveMapIcon();
        }

        // Pins come back for a tamed creature once they are turned on again.
        wasTamed = false;
        return;
      }

      var isTamed = IsCreatureTamed();

      if (isTamed != wasTamed)
      {
        if (isTamed)
          RegisterMapIcon();
        else
          RemoveMapIcon();
      }

      if (isTamed)
      {
        // updateTimer starts at 0, so the first tamed frame refreshes at once. After that, with
        // UpdateFrequency 0.5, it refreshes about every half second, and a negative setting is
        // clamped to 0, which means every frame.
        updateTimer -= Time.deltaTime;
        if (updateTimer <= 0f)
        {
          UpdateIcon();
          updateTimer = Mathf.Max(0f, Config.UpdateFrequency.Value);
        }
      }

      wasTamed = isTamed;
    }

    private void OnDisable()
    {
      RemoveMapIcon();
      // Enabled again, a tamed creature gets its pin back.
      wasTamed = false;
    }

    private void OnDestroy()
    {
      RemoveMapIcon();
    }

    private void RegisterMapIcon()
    {
      // This keeps a second pin from being added while one is already held.
      if (mapPin is not null)
      {
        return;
      }

      var minimap = Minimap.instance;
      if (minimap == null)
      {
        return;
      }

      mapPin = minimap.AddPin(
        transform.position,
        Minimap.PinType.Icon3,
        iconName,
        true,
        false
      );

      if (mapPin == null)
      {
        return;
      }

      if (customIcon != null)
      {
        mapPin.m_icon = customIcon;
      }
    }

    private void UpdateIcon()
    {
      if (mapPin == null)
      {
        return;
      }

      var player = Player.m_localPlayer;
      if (player != null)
      {
        var distance = Vector3.Distance(transform.position, player.transform.position);
        // A pin farther than VisibilityRange from the local player is hidden by deactivating its
        // UI element, not removed, so it shows again when the player comes back in range.
        var shouldShow = distance <= Config.VisibilityRange.Value;

        mapPin.m_pos = transform.position;
        mapPin.m_save = false;

        if (mapPin.m_uiElement != null)
        {
          mapPin.m_uiElement.gameObject.SetActive(shouldShow);
        }

        ApplyIconScaling(mapPin);
      }
    }

    private void RemoveMapIcon()
    {
      if (mapPin is not null)
      {
        if (Minimap.instance != null)
        {
          Minimap.instance.RemovePin(mapPin);
        }

        // mapPin is cleared even when no minimap exists, so a later RegisterMapIcon can add a new
        // pin.
        mapPin = null;
      }
    }

    private void ApplyIconScaling(Minimap.PinData pin)
    {
      if (pin == null || pin.m_uiElement == null) return;

      var scale = Config.IconScale.Value;
      var rectTransform = pin.m_uiElement.GetComponent<RectTransform>();

      if (rectTransform != null)
      {
        var newScale = new Vector3(scale, scale, 1f);
        rectTransform.localScale = newScale;
      }
    }

    private bool IsCreatureTamed()
    {
      if (tameable == null || m_characterField == null) return false;

      var character = m_characterField.GetValue(tameable);
      if (character == null || isTamedMethod == null) return false;

      return (bool)isTamedMethod.Invoke(character, null);
    }
  }
}

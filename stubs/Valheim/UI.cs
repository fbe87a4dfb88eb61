// Stand-in for the game's screens. Each keeps the objects the plug-in shows or hides; a screen is
// open while its root object is active. The console (Terminal) runs the commands typed into it.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Hud : MonoBehaviour
{
    public static Hud instance;
    public TMP_Text m_hoverName;
    public Image m_crosshair;
    public RectTransform m_foodBarRoot;
    public RectTransform m_healthPanel;
    public RectTransform m_staminaBar2Root;
    public GameObject m_pieceCategoryRoot;
    public GameObject[] m_pieceCategoryTabs = System.Array.Empty<GameObject>();
    public GameObject m_mountPanel;
    public TMP_Text m_mountNameText;
    private GuiBar m_mountHealthBarFast;
    private GuiBar m_mountHealthBarSlow;

    public void Awake()
    {
        instance = this;
        m_hoverName = UIObjects.Child<TextMeshProUGUI>(this, "HoverName");
        m_crosshair = UIObjects.Child<Image>(this, "Crosshair");
        m_foodBarRoot = UIObjects.Child<RectTransform>(this, "FoodBar");
        m_healthPanel = UIObjects.Child<RectTransform>(this, "HealthPanel");
        m_staminaBar2Root = UIObjects.Child<RectTransform>(this, "StaminaBar2");
        m_pieceCategoryRoot = UIObjects.Child<RectTransform>(this, "PieceCategories").gameObject;
        m_mountPanel = UIObjects.Child<RectTransform>(this, "MountPanel").gameObject;
        m_mountNameText = UIObjects.Child<TextMeshProUGUI>(m_mountPanel.transform, "MountName");
        m_mountHealthBarFast = UIObjects.Child<GuiBar>(m_mountPanel.transform, "HealthFast");
        m_mountHealthBarSlow = UIObjects.Child<GuiBar>(m_mountPanel.transform, "HealthSlow");
        m_mountPanel.SetActive(false);
    }

    public void Update()
    {
        var player = Player.m_localPlayer;
        if (!player) return;
        var hover = player.m_hovering ? player.m_hovering.GetComponentInParent<Hoverable>() : null;
        m_hoverName.text = hover != null ? hover.GetHoverText() : "";
        UpdateMount(player, Time.deltaTime);
    }

    /// <summary>The mount panel shows the ridden creature's name and health.</summary>
    public void UpdateMount(Player player, float dt)
    {
        var saddle = player.IsRiding() ? player.GetDoodadController() as Sadle : null;
        m_mountPanel.SetActive(saddle);
        if (!saddle) return;
        var character = saddle.m_character;
        m_mountNameText.text = character.GetHoverName();
        m_mountHealthBarFast.SetValue(character.GetHealthPercentage());
        m_mountHealthBarSlow.SetValue(character.GetHealthPercentage());
    }
}

public class GuiBar : MonoBehaviour
{
    public float m_value = 1f;
    public float m_maxValue = 1f;
    public Color m_color = Color.white;

    public void SetValue(float value) => m_value = Mathf.Clamp(value, 0f, m_maxValue);
    public void SetColor(Color color) => m_color = color;
    public float GetValue() => m_value;
}

/// <summary>Shows the game's on-screen messages; the stand-in keeps the last ones.</summary>
public class MessageHud : MonoBehaviour
{
    public static MessageHud instance;
    public enum MessageType { TopLeft = 1, Center }
    public readonly List<string> m_messages = new();

    private void Awake() => instance = this;

    /// <summary>
    /// In this stub the type, amount and icon change nothing: the text is localized, added to
    /// m_messages and printed to the console. The game instead draws it on screen, in the place the
    /// type names.
    /// </summary>
    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null)
    {
        text = Localization.instance.Localize(text);
        m_messages.Add(text);
        System.Console.WriteLine("[message] " + text);
    }
}

public class EnemyHud : MonoBehaviour
{
    public static EnemyHud instance;
    private readonly Dictionary<Character, HudData> m_huds = new();

    public class HudData
    {
        public Character m_character;
        public GameObject m_gui;
        public TMP_Text m_name;
        public GuiBar m_healthFast;
        public GuiBar m_healthSlow;
        public GuiBar m_healthFastFriendly;
    }

    private void Awake() => instance = this;

    private void LateUpdate()
    {
        if (Player.m_localPlayer) UpdateHuds(Player.m_localPlayer, Player.m_localPlayer.GetDoodadController() as Sadle, Time.deltaTime);
    }

    /// <summary>Keeps a nameplate for every character near the player that passes TestShow.</summary>
    public void UpdateHuds(Player player, Sadle mount, float dt)
    {
        foreach (var c in Character.GetAllCharacters())
        {
            if (c == player || !TestShow(c, true) || m_huds.ContainsKey(c)) continue;
            var gui = new GameObject("hud_" + c.name, typeof(RectTransform));
            gui.transform.SetParent(transform, false);
            m_huds[c] = new HudData
            {
                m_character = c, m_gui = gui, m_name = UIObjects.Child<TextMeshProUGUI>(gui.transform, "Name"),
                m_healthFast = UIObjects.Child<GuiBar>(gui.transform, "Health/health_fast"),
                m_healthSlow = UIObjects.Child<GuiBar>(gui.transform, "Health/health_slow"),
                m_healthFastFriendly = UIObjects.Child<GuiBar>(gui.transform, "Health/health_fast_friendly")
            };
        }
        foreach (var (c, hud) in m_huds.ToList())
        {
            if (!c || !TestShow(c, true))
            {
                Destroy(hud.m_gui);
                m_huds.Remove(c);
                continue;
            }
            hud.m_name.text = c.GetHoverName();
            hud.m_healthFast.SetValue(c.GetHealthPercentage());
            hud.m_healthFastFriendly.SetValue(c.GetHealthPercentage());
        }
    }

    public bool TestShow(Character c, bool isVisible) =>
        c && !c.IsDead() && Player.m_localPlayer && Vector3.Distance(c.transform.position, Player.m_localPlayer.transform.position) < 30f;
}

public class GameCamera : MonoBehaviour
{
    public static GameCamera instance;
    public float m_distance = 4f;
    public float m_minDistance = 1f;
    public float m_maxDistance = 6f;
    public float m_zoomSens = 10f;
    public Camera m_camera;

    public void Awake()
    {
        instance = this;
        m_camera = GetComponent<Camera>() ?? gameObject.AddComponent<Camera>();
    }

    private void LateUpdate() => UpdateCamera(Time.deltaTime);

    /// <summary>Zooms with the scroll wheel and places the camera behind the local player.</summary>
    public void UpdateCamera(float dt)
    {
        var player = Player.m_localPlayer;
        if (!player) return;
        m_distance = Mathf.Clamp(m_distance - Input.mouseScrollDelta.y * m_zoomSens * dt * 10f, m_minDistance, m_maxDistance);
        transform.position = player.transform.position + Vector3.up * 2f - player.transform.forward * m_distance;
        transform.rotation = player.transform.rotation;
    }
}
public class Minimap : MonoBehaviour
{
    public static Minimap instance;
    public GameObject m_smallRoot;
    public GameObject m_largeRoot;
    public readonly List<PinData> m_pins = new();

    public enum PinType { Icon0, Icon1, Icon2, Icon3, Icon4 }

    public class PinData
    {
        public Sprite m_icon;
        public Vector3 m_pos;
        public bool m_save;
        public RectTransform m_uiElement;
    }

    private void Awake()
    {
        instance = this;
        m_smallRoot = UIObjects.Child<RectTransform>(this, "small").gameObject;
        m_largeRoot = UIObjects.Child<RectTransform>(this, "large").gameObject;
        m_largeRoot.SetActive(false);
    }

    public static bool IsOpen() => instance && instance.m_largeRoot.activeSelf;

    /// <summary>
    /// In this stub only the position and save flag are kept, and no icon is set. The pin type,
    /// name, checked state, owner and author are dropped, unlike the game, whose pins keep them.
    /// </summary>
    public PinData AddPin(Vector3 pos, PinType type, string name, bool save, bool isChecked, long ownerID = 0L, string author = "")
    {
        var pin = new PinData { m_pos = pos, m_save = save };
        pin.m_uiElement = UIObjects.Child<RectTransform>(this, "pin_" + name);
        m_pins.Add(pin);
        return pin;
    }

    public void RemovePin(PinData pin)
    {
        if (!m_pins.Remove(pin)) return;
        if (pin.m_uiElement) Destroy(pin.m_uiElement.gameObject);
    }
}

public class Terminal : MonoBehaviour
{
    public static readonly Dictionary<string, ConsoleCommand> commands = new();
    public RectTransform m_chatWindow;
    public readonly List<string> m_chatBuffer = new();

    public delegate void ConsoleEvent(ConsoleEventArgs args);

    public class ConsoleEventArgs
    {
        public ConsoleEventArgs(string line, Terminal context)
        {
            Args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Context = context;
        }

        public string[] Args { get; }
        public Terminal Context { get; }
        public int Length => Args.Length;
        public string this[int i] => Args[i];
    }

    public class ConsoleCommand
    {
        /// <summary>
        /// Only the lower-cased name and the action are kept. The cheat, network, server-only and
        /// secret flags and the options fetcher are dropped, so every command registered here runs
        /// as if it were allowed.
        /// </summary>
        public ConsoleCommand(string command, string description, ConsoleEvent action, bool isCheat = false, bool isNetwork = false,
            bool onlyServer = false, bool isSecret = false, bool allowInDevBuild = false, Func<List<string>> optionsFetcher = null)
        {
            Command = command.ToLower();
            Action = action;
            commands[Command] = this;
        }

        public string Command { get; }
        public ConsoleEvent Action { get; }
    }

    protected virtual void Awake()
    {
        InitTerminal();
        m_chatWindow = UIObjects.Child<RectTransform>(this, "ChatWindow");
        m_chatWindow.gameObject.SetActive(false);
    }

    public void AddString(string text)
    {
        m_chatBuffer.Add(text);
        System.Console.WriteLine(text);
    }

    /// <summary>Registers the game's console commands; other code adds theirs after it.</summary>
    public static void InitTerminal() { }

    /// <summary>
    /// Of the two flags, only silentFail is used; skipAllowedCheck is ignored and no cheat check
    /// runs, whereas the game refuses cheat commands while cheats are off. The first word is
    /// lower-cased before lookup, so it matches the lower-cased names that ConsoleCommand stores.
    /// </summary>
    public void TryRunCommand(string text, bool silentFail = false, bool skipAllowedCheck = false)
    {
        var args = new ConsoleEventArgs(text, this);
        if (args.Length == 0) return;
        if (commands.TryGetValue(args[0].ToLower(), out var command)) command.Action(args);
        else if (!silentFail) AddString("Unknown command: " + args[0]);
    }
}

public class Console : Terminal
{
    public static Console instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public static bool IsVisible() => instance && instance.m_chatWindow.gameObject.activeSelf;
}

public class Chat : Terminal
{
    public static Chat instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public bool HasFocus() => m_chatWindow.gameObject.activeSelf;
}

/// <summary>A screen that is open while its root object is active.</summary>
public abstract class Window : MonoBehaviour
{
    public GameObject m_root;

    protected virtual void Awake()
    {
        m_root = UIObjects.Child<RectTransform>(this, GetType().Name).gameObject;
        m_root.SetActive(false);
    }

    protected static bool Shown(Window window) => window && window.m_root.activeSelf;
}

public class InventoryGui : Window
{
    public static InventoryGui instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public static bool IsVisible() => Shown(instance);

    public Container m_currentContainer;

    public void Show(Container container)
    {
        m_currentContainer = container;
        m_root.SetActive(true);
    }

    public void Hide()
    {
        m_currentContainer = null;
        m_root.SetActive(false);
    }

    /// <summary>Right-clicking an item in the player's grid uses it.</summary>
    public void OnRightClickItem(InventoryGrid grid, ItemDrop.ItemData item, Vector2i pos)
    {
        if (item != null && Player.m_localPlayer) Player.m_localPlayer.UseItem(grid.GetInventory(), item, true);
    }
}

public class InventoryGrid : MonoBehaviour
{
    public Inventory m_inventory;

    public Inventory GetInventory() => m_inventory;

    public void CreateItemTooltip(ItemDrop.ItemData item, UITooltip tooltip) => tooltip.Set(item.m_shared.m_name, item.GetTooltip());
}

/// <summary>Pointer events on a UI element; a test or the host raises them.</summary>
public class UIInputHandler : MonoBehaviour
{
    public System.Action<UIInputHandler> m_onLeftClick, m_onPointerEnter, m_onPointerExit;
}

/// <summary>Shows nothing: the stand-in keeps no tooltip text.</summary>
public class UITooltip : MonoBehaviour
{
    public void Set(string topic, string text) { }
}

public class Menu : Window
{
    public static Menu instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public static bool IsVisible() => Shown(instance);
}

public class TextInput : Window
{
    public static TextInput instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public static bool IsVisible() => Shown(instance);
}

public class StoreGui : Window
{
    public static StoreGui instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public static bool IsVisible() => Shown(instance);
}

/// <summary>Builds the child objects a screen would have in the game's scene.</summary>
internal static class UIObjects
{
    public static T Child<T>(Component owner, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(owner is Transform t ? t : owner.transform, false);
        return typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }
}

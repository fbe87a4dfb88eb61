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

    private void Awake()
    {
        instance = this;
        m_hoverName = UIObjects.Child<TextMeshProUGUI>(this, "HoverName");
        m_crosshair = UIObjects.Child<Image>(this, "Crosshair");
        m_foodBarRoot = UIObjects.Child<RectTransform>(this, "FoodBar");
        m_healthPanel = UIObjects.Child<RectTransform>(this, "HealthPanel");
        m_staminaBar2Root = UIObjects.Child<RectTransform>(this, "StaminaBar2");
    }

    private void Update() { }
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
        public string m_name;
        public PinType m_type;
        public Sprite m_icon;
        public Vector3 m_pos;
        public bool m_save;
        public bool m_checked;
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

    public PinData AddPin(Vector3 pos, PinType type, string name, bool save, bool isChecked, long ownerID = 0L, string author = "")
    {
        var pin = new PinData { m_pos = pos, m_type = type, m_name = name, m_save = save, m_checked = isChecked };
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
            FullLine = line;
            Args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Context = context;
        }

        public string[] Args { get; }
        public string FullLine { get; }
        public Terminal Context { get; }
        public int Length => Args.Length;
        public string this[int i] => Args[i];
    }

    public class ConsoleCommand
    {
        public ConsoleCommand(string command, string description, ConsoleEvent action, bool isCheat = false, bool isNetwork = false,
            bool onlyServer = false, bool isSecret = false, bool allowInDevBuild = false, Func<List<string>> optionsFetcher = null)
        {
            Command = command.ToLower();
            Description = description;
            Action = action;
            commands[Command] = this;
        }

        public string Command { get; }
        public string Description { get; }
        public ConsoleEvent Action { get; }
    }

    protected virtual void Awake()
    {
        m_chatWindow = UIObjects.Child<RectTransform>(this, "ChatWindow");
        m_chatWindow.gameObject.SetActive(false);
    }

    public void AddString(string text)
    {
        m_chatBuffer.Add(text);
        System.Console.WriteLine(text);
    }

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
        go.transform.SetParent(owner.transform, false);
        return typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }
}

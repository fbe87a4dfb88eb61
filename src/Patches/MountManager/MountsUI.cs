/*
 * Builds a mount-selection menu from an asset bundle and keeps the local player's owned mounts and
 * current pick in the player's custom data. The static constructor creates the menu once and wires
 * category buttons to fold their sub-lists and sub buttons to LoadMounts, which fills the grid
 * with one slot per owned, registered mount of that category. AddMount supplies display data keyed
 * by prefab, and Player_AddCollection extends the comma-separated owned list. Clicking a slot
 * stores it as the current mount and hides the menu, and the StoreGui patch reports the open menu
 * as a visible store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Bootstrap;
using HarmonyLib;
using MagicalMounts.Core.MountManager;
using MagicalMounts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace MagicalMounts.Patches.MountManager;

public static class MountsUI
{
    /// <summary>
    /// The menu root, kept across scene loads; it stays null when the bundle fails to load, and
    /// every public entry point checks for that.
    /// </summary>
    private static readonly GameObject UI;
    private static readonly GameObject MountSlot;
    /// <summary>
    /// Lives on the BepInEx manager object and plays on category toggles and mount choices.
    /// </summary>
    public static AudioSource ClickSource;

    private static readonly AssetBundle bundle;
    private static readonly Transform Content;
    private static List<Button> TypeButtons = new(4);
    private static readonly Transform InfoPanel;
    /// <summary>
    /// Prefab name picked by a slot click; null means no pick, and Default clears it on every Show
    /// and Hide.
    /// </summary>
    private static string CurrentChoice;
    /// <summary>
    /// Every fitter in the menu, gathered once so UpdateCanvases can toggle them after the layout
    /// changes.
    /// </summary>
    private static readonly List<ContentSizeFitter> _contentSizeFitters = new();
    /// <summary>
    /// Display data per prefab, filled by AddMount. A prefab without an entry is never shown in the
    /// grid and is refused by Player_AddCollection.
    /// </summary>
    private static readonly Dictionary<string, MountData> Mounts = new();

    static MountsUI()
    {
        // Returning early leaves UI, Content, InfoPanel, MountSlot and ClickSource null, so IsVisible
        // stays false and Show/Hide only reset state.
        bundle = MagicalMountsPlugin.GetAssetBundle("mm_bundle");
        if (bundle == null)
            return;

        UI = UnityEngine.Object.Instantiate(bundle.LoadAsset<GameObject>("CookieMountsUI"));
        UnityEngine.Object.DontDestroyOnLoad(UI);
        UI.SetActive(false);
        // Kept as an uninstantiated template; LoadMounts clones it once per slot.
        MountSlot = bundle.LoadAsset<GameObject>("CookieMountElement");
        Content = UI.transform.Find("Canvas/MainTab/ItemList/ListPanel/Scroll View/Viewport/Content");
        InfoPanel = UI.transform.Find("Canvas/MainTab/PieceInfo/InfoPanel");

        // The source is added to a persistent manager object rather than the menu, so it is not
        // tied to the menu's active state.
        ClickSource = Chainloader.ManagerObject.AddComponent<AudioSource>();
        AudioClip clickClip = bundle.LoadAsset<AudioClip>("CookieMountsClick");

        if (clickClip != null)
            ClickSource.clip = clickClip;
        // These settings make the click a flat 2D sound that ignores position, reverb and listener
        // effects.
        if (ClickSource != null)
        {
            ClickSource.reverbZoneMix = 0;
            ClickSource.spatialBlend = 0;
            ClickSource.bypassListenerEffects = true;
            ClickSource.bypassEffects = true;
            ClickSource.volume = 0.8f;
        }

        // Each child here is a category row holding a CookieButton and a Subs container; each sub
        // button's name is the category string LoadMounts compares against.
        Transform categories = UI.transform.Find("Canvas/SelectItemTab/Background/ListPanel/Scroll View/Viewport/Content");
        // Each foreach iteration captures its own category and sub, so every button's lambda acts
        // on its own row.
        foreach (Transform category in categories)
        {
            category.Find("CookieButton").GetComponent<Button>().onClick
                .AddListener(() => HideShowCategory(category.gameObject));

            foreach (Transform sub in category.Find("Subs"))
                sub.GetComponent<Button>().onClick
                    .AddListener(() => LoadMounts(sub.name));
        }

        // The true argument includes inactive objects, so fitters inside collapsed sub-lists are
        // toggled too.
        _contentSizeFitters = UI.GetComponentsInChildren<ContentSizeFitter>(true).ToList();
    }

    public static bool IsVisible => UI != null && UI.activeSelf;

    private static void HideShowCategory(GameObject cat)
    {
        ClickSource?.Play();
        Transform sub = cat.transform.Find("Subs");
        // Flips the visibility of the row's sub-list, then reflows the layout so the rows below
        // move.
        sub.gameObject.SetActive(!sub.gameObject.activeSelf);
        UpdateCanvases();
    }

    private static void ChooseMount()
    {
        ClickSource?.Play();
        if (CurrentChoice is null)
        {
            Hide();
            return;
        }

        // The choice must be stored before Hide, because Hide calls Default, which clears
        // CurrentChoice.
        SetCurrentMount(CurrentChoice);
        Hide();
    }

    /// <summary>
    /// Resets the menu to an empty grid with the info panel hidden; Destroy is deferred by Unity,
    /// so the old slots remain until the end of the frame.
    /// </summary>
    private static void Default()
    {
        CurrentChoice = null;
        if (Content != null)
        {
            foreach (Transform child in Content)
                UnityEngine.Object.Destroy(child.gameObject);
        }

        if (InfoPanel != null)
        {
            InfoPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns false and leaves category null for any prefab missing from Mount.MountCategories.
    /// </summary>
    private static bool GetMountType(string prefab, out string category)
    {
        category = null;
        if (Mount.MountCategories.ContainsKey(prefab))
        {
            // The category as Mounts.yml holds it, which is how the tabs are named.
            category = MagicalMounts.YAML.Mount.GetMountCategory(prefab);
            return true;
        }

        return false;
    }

    private static void UpdateCanvases()
    {
        Canvas.ForceUpdateCanvases();
        if (_contentSizeFitters != null)
        {
            // Disabling and re-enabling each fitter makes Unity recompute its size after the
            // forced canvas update.
            _contentSizeFitters.ForEach(filter => filter.enabled = false);
            _contentSizeFitters.ForEach(filter => filter.enabled = true);
        }
    }

    /// <summary>
    /// Rebuilds the grid for category cat. Example: an owned list "A,B" where only A is registered
    /// with category cat gives one slot for A. A slot whose icon cannot be resolved is still added
    /// but gets no pointer handlers.
    /// </summary>
    private static void LoadMounts(string cat)
    {
        if (Content == null || MountSlot == null)
            return;

        foreach (Transform child in Content)
            UnityEngine.Object.Destroy(child.gameObject);

        List<string> mounts = GetMounts();
        foreach (string mount in mounts)
        {
            if (!Mounts.TryGetValue(mount, out MountData data))
                continue;

            if (!GetMountType(mount, out string category) || category != cat)
                continue;

            GameObject slot = UnityEngine.Object.Instantiate(MountSlot, Content);
            Transform iconTransform = slot.transform.Find("icon");
            if (iconTransform == null || ZNetScene.instance == null)
                continue;
            // data.icon names an item prefab in ZNetScene, and that item's first icon sprite
            // becomes the slot image.
            GameObject iconObj = ZNetScene.instance.GetPrefab(data.icon);
            if (iconObj == null)
                continue;
            ItemDrop itemDrop = iconObj.GetComponent<ItemDrop>();
            if (itemDrop == null || itemDrop.m_itemData.m_shared.m_icons == null ||
                itemDrop.m_itemData.m_shared.m_icons.Length == 0)
                continue;
            iconTransform.GetComponent<Image>().sprite = itemDrop.m_itemData.m_shared.m_icons[0];

            UIInputHandler inputHandler = slot.GetComponent<UIInputHandler>();
            // Each lambda captures this iteration's slot, data and mount. Hovering highlights the
            // slot green, copies its icon into the info panel, shows the name in yellow above the
            // description and hides every child under Type.
            inputHandler.m_onPointerEnter = _ =>
            {
                slot.transform.Find("selection").gameObject.SetActive(true);
                slot.transform.Find("selection").GetComponent<Image>().color = Color.green;

                if (InfoPanel != null)
                {
                    Transform imgTransform = InfoPanel.transform.Find("Image");
                    if (imgTransform != null)
                    {
                        Image panelImage = imgTransform.GetComponent<Image>();
                        if (panelImage != null)
                        {
                            Transform slotIconTransform = slot.transform.Find("icon");
                            if (slotIconTransform != null)
                            {
                                Image iconImage = slotIconTransform.GetComponent<Image>();
                                if (iconImage != null && iconImage.sprite != null)
                                    panelImage.sprite = iconImage.sprite;
                            }
                        }
                    }

                    InfoPanel.gameObject.SetActive(true);
                    Transform descTransform = InfoPanel.transform.Find("Description");
                    if (descTransform != null)
                    {
                        Text descText = descTransform.GetComponent<Text>();
                        if (descText != null)
                        {
                            descText.text = "<color=yellow>" + data.name + "</color>";
                            descText.text += "\n" + data.description;
                        }
                    }

                    Transform typeTransform = InfoPanel.transform.Find("Type");
                    if (typeTransform != null)
                    {
                        foreach (Transform child in typeTransform)
                        {
                            if (child != null && child.gameObject != null)
                                child.gameObject.SetActive(false);
                        }
                    }
                }
            };

            inputHandler.m_onPointerExit = _ =>
            {
                slot.transform.Find("selection").GetComponent<Image>().color = Color.green;
                slot.transform.Find("selection").gameObject.SetActive(false);
                if (InfoPanel != null) InfoPanel.gameObject.SetActive(false);
            };

            // A left click records this slot's prefab and applies it at once through ChooseMount.
            inputHandler.m_onLeftClick = _ =>
            {
                CurrentChoice = mount;
                ChooseMount();
            };
        }
    }

    public static void Show()
    {
        // The grid starts empty; it stays empty until a sub button calls LoadMounts.
        // DisableValheimUIBlocking here pairs with EnableValheimUIBlocking in Hide.
        Default();
        if (UI != null)
        {
            UI.SetActive(true);
            UpdateCanvases();
            UIFix.DisableValheimUIBlocking();
        }
    }

    public static void Hide()
    {
        Default();
        if (UI != null)
        {
            UI.SetActive(false);
            UIFix.EnableValheimUIBlocking();
        }
    }

    [HarmonyPatch(typeof(StoreGui), nameof(StoreGui.IsVisible))]
    public static class StoreGui_IsVisible_Patch
    {
        /// <summary>
        /// ORs in the menu's state, so callers of StoreGui.IsVisible also see true while this menu
        /// is open.
        /// </summary>
        private static void Postfix(StoreGui __instance, ref bool __result) => __result = __result || IsVisible;
    }

    /// <summary>
    /// Splits the stored comma list and drops empty entries, so "A,,B" gives [A, B]. A new list is
    /// returned on each call, so callers may change it.
    /// </summary>
    internal static List<string> GetMounts()
    {
        List<string> mounts = new();
        if (!Player.m_localPlayer) return mounts;
        if (Player.m_localPlayer.m_customData.ContainsKey("CookieMounts_List"))
            mounts = Player.m_localPlayer.m_customData["CookieMounts_List"]
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

        return mounts;
    }

    public static string GetCurrentMount()
    {
        // Gives "" when there is no local player or no stored pick.
        if (!Player.m_localPlayer) return "";
        if (Player.m_localPlayer.m_customData.ContainsKey("CookieMounts_Current"))
            return Player.m_localPlayer.m_customData["CookieMounts_Current"];
        return "";
    }

    private static void SetCurrentMount(string mount)
    {
        if (!Player.m_localPlayer) return;
        Player.m_localPlayer.m_customData["CookieMounts_Current"] = mount;
    }

    /// <summary>
    /// The first registration for a prefab wins; later calls with the same prefab are ignored.
    /// </summary>
    public static void AddMount(string prefab, string name, string description, string icon)
    {
        if (Mounts.ContainsKey(prefab)) return;
        Mounts.Add(prefab, new MountData
        {
            name = name,
            description = description,
            icon = icon
        });
    }

    /// <summary>
    /// Appends prefab to the owned list and shows a center message. Example: a stored "A" plus B is
    /// saved as "A,B". Returns false with no local player, for an unregistered prefab, or when the
    /// prefab is already owned.
    /// </summary>
    public static bool Player_AddCollection(string prefab)
    {
        if (!Player.m_localPlayer) return false;
        if (!Mounts.ContainsKey(prefab)) return false;
        if (Player.m_localPlayer.m_customData.ContainsKey("CookieMounts_List"))
        {
            List<string> mounts = GetMounts();
            if (mounts.Contains(prefab))
            {
                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center,
                    $" You already have {Mounts[prefab].name}!");
                return false;
            }

            mounts.Add(prefab);
            Player.m_localPlayer.m_customData["CookieMounts_List"] = String.Join(",", mounts);
            MessageHud.instance.ShowMessage(MessageHud.MessageType.Center,
                $"Successfully added {prefab} to your collection!");
        }
        else
        {
            // With no list stored yet, the prefab alone becomes the whole list.
            Player.m_localPlayer.m_customData["CookieMounts_List"] = prefab;
            MessageHud.instance.ShowMessage(MessageHud.MessageType.Center,
                $"Successfully added {prefab} to your collection!");
        }

        return true;
    }

    [HarmonyPatch(typeof(AudioMan), "Awake")]
    private static class AudioMan_Awake_Patch
    {
        private static void Postfix(AudioMan __instance)
        {
            // Reading ClickSource runs the static constructor if it has not run yet, so the menu and
            // click source exist by the time AudioMan wakes. The click is routed to the game's
            // master mixer output.
            if (ClickSource != null && __instance.m_masterMixer != null)
            {
                ClickSource.outputAudioMixerGroup = __instance.m_masterMixer.outputAudioMixerGroup;
            }
        }
    }
}

/// <summary>
/// Display data for one menu entry; icon is an item prefab name resolved through ZNetScene.
/// </summary>
public class MountData
{
    public string icon = String.Empty;

    public string description = "";
    public string name = "";
}

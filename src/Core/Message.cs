using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace MagicalMounts.Core;

public class Message : MonoBehaviour
{
    private static readonly Queue<MessageData> _messageQueue = new();
    private static readonly Dictionary<string, float> _messageCooldowns = new();
    private const float COOLDOWN_DURATION = 1f;

    private static Message _instance;
    private static GameObject _messageContainer;
    private static TextMeshProUGUI _messageText;
    private static bool _isDisplaying;

    /// <summary>
    /// This is true only after the first message has built the UI, not after Initialize.
    /// </summary>
    public static bool IsReady => _messageText != null;

    public static void Initialize()
    {
        // Repeat calls are ignored, so only one display object exists.
        if (_instance != null)
            return;

        var go = new GameObject("MagicalMounts_MessageDisplay");
        // The host object and the panel each survive scene loads on their own.
        DontDestroyOnLoad(go);
        _instance = go.AddComponent<Message>();
    }

    private static void CreateMessageUI()
    {
        // The UI is built lazily on the first message and needs the HUD to exist. Until then every
        // message is dropped.
        if (!Hud.instance)
        {
            MagicalMountsPlugin.MagicalMountsLogger.LogWarning("Cannot create Message UI - Hud.instance is null");
            return;
        }

        var assetBundle = MagicalMountsPlugin.GetAssetBundle("mm_bundle");
        if (assetBundle == null)
        {
            MagicalMountsPlugin.MagicalMountsLogger.LogError("Failed to load AssetBundle 'mm_bundle'");
            return;
        }

        var prefab = assetBundle.LoadAsset<GameObject>("mm_message");
        if (prefab == null)
        {
            MagicalMountsPlugin.MagicalMountsLogger.LogError("Failed to load mm_message prefab from AssetBundle");
            return;
        }

        _messageContainer = Instantiate(prefab);
        DontDestroyOnLoad(_messageContainer);

        _messageText = _messageContainer.GetComponentInChildren<TextMeshProUGUI>(true);

        if (_messageText == null)
        {
            MagicalMountsPlugin.MagicalMountsLogger.LogError("Failed to find TextMeshProUGUI component in mm_message prefab");
            Destroy(_messageContainer);
            _messageContainer = null;
            return;
        }

        // The panel stays active but invisible until the first fade-in raises alpha.
        _messageText.alpha = 0f;
        _messageContainer.SetActive(true);

        // Apply config settings
        ApplyConfigSettings();
    }

    private static void ApplyConfigSettings()
    {
        if (_messageContainer == null) return;

        // Find the Panel RectTransform
        RectTransform panelRect = null;
        // Lookup order: the fixed path first, then any descendant named Panel, then the text's
        // direct parent.
        var panelTransform = _messageContainer.transform.Find("Canvas/Panel");
        if (panelTransform != null)
        {
            panelRect = panelTransform.GetComponent<RectTransform>();
        }

        // If not found, try to find it as a child of the container
        if (panelRect == null)
        {
            foreach (var child in _messageContainer.GetComponentsInChildren<Transform>(true))
            {
                if (child.name == "Panel")
                {
                    panelRect = child.GetComponent<RectTransform>();
                    break;
                }
            }
        }

        // If still not found, use the text's parent (usually the Panel)
        if (panelRect == null && _messageText != null && _messageText.transform.parent != null)
        {
            panelRect = _messageText.transform.parent.GetComponent<RectTransform>();
        }

        if (panelRect != null)
        {
            // Apply scale
            float scale = Registration.Config.MessageScale?.Value ?? 1f;
            panelRect.localScale = new Vector3(scale, scale, 1f);

            // Apply position (anchoredPosition for UI elements)
            float xOffset = Registration.Config.MessagePositionX?.Value ?? 0f;
            float yOffset = Registration.Config.MessagePositionY?.Value ?? -150f;
            panelRect.anchoredPosition = new Vector2(xOffset, yOffset);
        }
        else
        {
            MagicalMountsPlugin.MagicalMountsLogger.LogWarning("Could not find Panel in message UI to apply config settings");
        }
    }

    public static void RefreshUILayout()
    {
        ApplyConfigSettings();
    }

    public static void ShowMessage(string message, float duration = 3f)
    {
        ShowMessage(message, duration, MessageStyle.Normal);
    }

    public static void ShowMessage(string message, float duration, MessageStyle style)
    {
        var color = GetStyleColor(style);
        // Fades take 0.3 s in and 0.5 s out, so the default 3 s message is on screen for about 3.8
        // s.
        ShowCustomMessage(message, duration, color, color, false, 0.3f, 0.5f, style);
    }

    public static void ShowGradientMessage(string message, float duration, Color startColor, Color endColor)
    {
        ShowCustomMessage(message, duration, startColor, endColor, true, 0.3f, 0.5f, MessageStyle.Normal);
    }

    /// <summary>
    /// Shows a boss reward message with highlighted item name
    /// </summary>
    /// <param name="itemName">Name of the item received</param>
    /// <param name="rewardMessage">Reward message prefix (e.g., "★ Boss Reward ★")</param>
    /// <param name="rewardColor">Hex color for the reward text (defaults to #FFFF00)</param>
    /// <param name="itemColor">Hex color for the item name (defaults to #00FF88)</param>
    public static void ShowBossReward(string itemName, string rewardMessage, string? rewardColor = null, string? itemColor = null)
    {
        ShowBossReward(new List<string> { itemName }, rewardMessage, rewardColor, itemColor);
    }

    /// <summary>
    /// Shows a boss reward message with highlighted item names (multiple items)
    /// </summary>
    /// <param name="itemNames">List of item names received</param>
    /// <param name="rewardMessage">Reward message prefix (e.g., "★ Boss Reward ★")</param>
    /// <param name="rewardColor">Hex color for the reward text (defaults to #FFFF00)</param>
    /// <param name="itemColor">Hex color for the item name (defaults to #00FF88)</param>
    public static void ShowBossReward(List<string> itemNames, string rewardMessage, string? rewardColor = null, string? itemColor = null)
    {
        if (itemNames == null || itemNames.Count == 0)
            return;

        var rColor = rewardColor ?? "#FFFF00";
        var iColor = itemColor ?? "#00FF88";
        
        // Format item names: single item or list
        string itemText;
        if (itemNames.Count == 1)
        {
            itemText = itemNames[0];
        }
        else
        {
            // For multiple items, show a formatted list
            itemText = $"{itemNames.Count} Items";
        }
        
        // Format: [reward message] \n You received: [item name]
        var message = $"<color={rColor}>{rewardMessage}</color>\n<color=white>You received: </color><color={iColor}>{itemText}</color>";

        // This shows for 4 s plus the fades, about 4.8 s in total.
        ShowMessage(message, 4f, MessageStyle.BossReward);
    }

    /// <summary>
    /// Legacy method for backward compatibility - uses default colors
    /// </summary>
    public static void ShowBossReward(string itemName)
    {
        ShowBossReward(itemName, "★ Boss Reward ★");
    }

    public static void ShowCustomMessage(string message, float duration, Color startColor, Color endColor, bool useGradient, float fadeInTime, float fadeOutTime, MessageStyle style)
    {
        // Check cooldown for duplicate messages
        var cooldownKey = message ?? string.Empty;
        // The key is the full text including rich-text tags, and null and empty text share one
        // key. A repeat within COOLDOWN_DURATION seconds of the last accepted copy is dropped, not
        // delayed.
        if (_messageCooldowns.TryGetValue(cooldownKey, out var lastShown))
        {
            if (Time.time - lastShown < COOLDOWN_DURATION)
            {
                return; // Skip duplicate message within cooldown period
            }
        }

        // The timestamp is stored before the UI is checked, so a message dropped because the UI
        // could not be built still blocks the same text for one second.
        _messageCooldowns[cooldownKey] = Time.time;

        // Ensure we're initialized
        if (_instance == null)
        {
            Initialize();
        }

        // Ensure UI is created
        if (_messageText == null)
        {
            CreateMessageUI();
            if (_messageText == null)
            {
                MagicalMountsPlugin.MagicalMountsLogger.LogWarning("Cannot show message - UI creation failed");
                return;
            }
        }

        var messageData = new MessageData
        {
            Text = message ?? string.Empty,
            Duration = duration,
            StartColor = startColor,
            EndColor = endColor,
            UseGradient = useGradient,
            FadeInTime = fadeInTime,
            FadeOutTime = fadeOutTime,
            Style = style
        };

        // Always replace current message with new one (don't queue)
        _messageQueue.Clear();
        
        // If there's a message currently displaying, stop it
        if (_isDisplaying && _instance != null)
        {
            // This stops every coroutine on the instance, including a fade partway through. The
            // old text is simply overwritten by the new message's fade-in from alpha 0.
            _instance.StopAllCoroutines();
            // Cleared here so the check below starts a fresh display coroutine.
            _isDisplaying = false;
        }
        
        _messageQueue.Enqueue(messageData);

        // Start display coroutine
        if (!_isDisplaying && _instance != null)
        {
            _instance.StartCoroutine(DisplayNextMessage());
        }
    }

    private static IEnumerator DisplayNextMessage()
    {
        _isDisplaying = true;

        while (_messageQueue.Count > 0)
        {
            var data = _messageQueue.Dequeue();

            if (_messageText == null)
                break;

            _messageText.text = data.Text;
            _messageText.color = data.StartColor;
            
            // Fade in
            yield return FadeText(0f, 1f, data.FadeInTime);

            if (data.UseGradient)
            {
                // Gradient animation
                var elapsed = 0f;
                while (elapsed < data.Duration)
                {
                    elapsed += Time.deltaTime;
                    // t passes 1 on the last frame. Color.Lerp clamps it, so the colour settles on
                    // EndColor. With a Duration of zero or less the loop never runs.
                    var t = elapsed / data.Duration;
                    _messageText.color = Color.Lerp(data.StartColor, data.EndColor, t);
                    yield return null;
                }
            }
            else
            {
                // Just wait with the start color
                yield return new WaitForSeconds(data.Duration);
            }

            // Fade out
            yield return FadeText(1f, 0f, data.FadeOutTime);
        }

        _isDisplaying = false;
    }

    private static IEnumerator FadeText(float startAlpha, float endAlpha, float duration)
    {
        if (_messageText == null)
            yield break;

        var elapsed = 0f;
        var color = _messageText.color;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // Mathf.Lerp clamps t, so an overshoot on the last frame cannot push alpha outside the
            // start-to-end range.
            var t = elapsed / duration;
            color.a = Mathf.Lerp(startAlpha, endAlpha, t);
            _messageText.color = color;
            yield return null;
        }

        // Sets the exact target alpha, because the last frame's t may not land on 1 and a zero or
        // negative duration skips the loop.
        color.a = endAlpha;
        _messageText.color = color;
    }

    private static Color GetStyleColor(MessageStyle style)
    {
        // Every style maps to white, so the style never changes the colour.
        return Color.white;
    }

    public static void ClearQueue()
    {
        // The current message has already been dequeued when it starts, so this does not stop it.
        _messageQueue.Clear();
    }

    private class MessageData
    {
        public string Text = string.Empty;
        public float Duration;
        public Color StartColor;
        public Color EndColor;
        public bool UseGradient;
        public float FadeInTime;
        public float FadeOutTime;
        public MessageStyle Style;
    }

    public enum MessageStyle
    {
        Normal,
        BossReward
    }
}

// Stand-in for UnityEngine.UI and TextMeshPro: UI components that keep their values.
namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public bool raycastTarget { get; set; } = true;
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        private readonly System.Collections.Generic.Dictionary<string, AudioMixerGroup> m_groups = new();

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            // Any path here gives one group, made on first use and then reused; Unity returns only
            // existing matching groups, possibly none.
            if (!m_groups.TryGetValue(subPath, out var group)) m_groups[subPath] = group = new AudioMixerGroup { name = subPath };
            return new[] { group };
        }
    }
}

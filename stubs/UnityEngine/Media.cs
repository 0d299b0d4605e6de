// Stand-in for Unity 4's UnityEngine, not the engine: GUI texts and textures, renderers, audio and WWW,
// with no rendering and no sound device. A playing clip's time goes on with the frames.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed class Font : Object
    {
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public sealed class GUIText : Component
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public Color color = Color.white;
        public Vector2 pixelOffset;
        public float tabSize;
    }

    public sealed class GUITexture : Component
    {
        public Color color = Color.white;
        public Rect pixelInset;

        // The transform's position is in screen fractions, the inset in pixels, from the bottom left.
        public Rect GetScreenRect()
        {
            Vector3 p = transform.localPosition;
            return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
        }
    }

    public sealed class Material
    {
        public Color color = Color.white;
    }

    public sealed class Renderer : Component
    {
        Material own;

        public Material material { get { return own ?? (own = new Material()); } }
    }

    public static class GUI
    {
        // True in the frame of a click inside position.
        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            return Engine.click.HasValue && position.Contains(Engine.click.Value);
        }
    }

    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent("");
        public string text;

        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        public static readonly GUIStyle none = new GUIStyle();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;

        // A plain metric: each character half the font size wide, each line the font size high (16 when 0).
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : 16;
            string[] lines = content.text.Split('\n');
            return new Vector2(lines.Max(l => l.TrimEnd('\r').Length) * size / 2f, lines.Length * size);
        }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
        public bool isReadyToPlay { get { return true; } }
    }

    public sealed class AudioSource : Component
    {
        public AudioClip clip;
        public float time;

        public bool isPlaying { get; private set; }

        // From the clip's start.
        public void Play()
        {
            time = 0;
            isPlaying = clip != null;
        }

        void Update()
        {
            if (isPlaying)
            {
                time = Math.Min(time + Time.deltaTime, clip.length);
                isPlaying = time < clip.length;
            }
        }
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }

    // Reads file:// URLs at once.
    public sealed class WWW
    {
        readonly string url;
        readonly byte[] bytes;

        public WWW(string url)
        {
            this.url = url;
            bytes = File.ReadAllBytes(url.Substring("file://".Length));
        }

        public int size { get { return bytes.Length; } }

        // A PCM WAV's length is its data chunk's size over the byte rate of its fmt chunk.
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            int byteRate = 0;
            for (int pos = 12; pos + 8 <= bytes.Length; pos += 8 + BitConverter.ToInt32(bytes, pos + 4))
            {
                string id = Encoding.ASCII.GetString(bytes, pos, 4);
                if (id == "fmt ")
                {
                    byteRate = BitConverter.ToInt32(bytes, pos + 16);
                }
                else if (id == "data")
                {
                    return new AudioClip(Path.GetFileNameWithoutExtension(url), BitConverter.ToInt32(bytes, pos + 4) / (float)byteRate);
                }
            }
            throw new UnityException("No PCM WAV data in " + url);
        }
    }
}

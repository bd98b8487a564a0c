// Stand-in for the Unity engine, written to run the game's scripts here: input, cursor, saved
// values, materials, shaders, camera and sound. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum KeyCode { Escape, Tab, F }

    /// <summary>The host sets, each frame, the buttons and keys held and the axis values.</summary>
    public static class Input
    {
        public static HashSet<string> held = new HashSet<string>();
        /// <summary>What was held in the frame before; a press is what is held now and was not then.</summary>
        public static HashSet<string> last = new HashSet<string>();
        public static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetButton(string name) => held.Contains(name);
        public static bool GetButtonDown(string name) => held.Contains(name) && !last.Contains(name);
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        public static float GetAxis(string name) => axes.TryGetValue(name, out var value) ? value : 0;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    /// <summary>Saved values, kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static void SetInt(string key, int value) { values[key] = value; }
        public static int GetInt(string key) => values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static float GetFloat(string key) => values.TryGetValue(key, out var v) && v is float f ? f : 0;
    }

    public class Shader : Object
    {
        /// <summary>The shader that a *.shader file beside the program declares under that name, else null.</summary>
        public static Shader Find(string name) =>
            Directory.GetFiles(AppContext.BaseDirectory, "*.shader")
                .Any(f => Regex.Match(File.ReadAllText(f), "Shader\\s+\"([^\"]*)\"").Groups[1].Value == name)
                ? new Shader { name = name } : null;
    }

    public class Material : Object
    {
        public Shader shader;
        public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader)
        {
            this.shader = shader ?? throw new ArgumentNullException(nameof(shader));
        }

        public Material(Material source) : this(source.shader)
        {
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        /// <summary>The "_Color" value.</summary>
        public Color color
        {
            get => colors.TryGetValue("_Color", out var c) ? c : Color.white;
            set => SetColor("_Color", value);
        }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
        bool _own;

        /// <summary>The first read gives this renderer its own copy of the material it was given.</summary>
        public Material material
        {
            get
            {
                if (!_own && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    _own = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; _own = false; }
        }
    }

    /// <summary>The renderer's picture; nothing is drawn.</summary>
    public class RenderTexture : Object { }

    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture destination) { }
        public static void Blit(RenderTexture source, RenderTexture destination, Material material) { }
    }

    public class Camera : Behaviour { }

    public class AudioClip : Object
    {
        /// <summary>Seconds of game time.</summary>
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float _end;

        public void Play() { _end = Time.time + (clip == null ? 0 : clip.length); }
        public bool isPlaying => Time.time < _end;
    }
}

// Stand-in for the rest of UnityEngine that the scripts call (Time, Debug, Animator, audio, render
// and UI components, Gizmos, Resources, PlayerPrefs, Application, Cursor, inspector attributes);
// not the real engine. Nothing is drawn or played: the components keep what they were given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    /// <summary>Writes to standard error, as a player log.</summary>
    public static class Debug
    {
        /// <summary>
        /// The context argument is dropped here; in Unity it links the console entry to that
        /// object.
        /// </summary>
        public static void Log(object message, Object context = null) => Console.Error.WriteLine(message);
        public static void LogWarning(object message, Object context = null) => Console.Error.WriteLine("Warning: " + message);
    }

    /// <summary>Keeps its parameters; triggers read back true through GetBool. The host fires animation events itself.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _parameters = new Dictionary<string, bool>();
        public bool applyRootMotion;
        /// <summary>
        /// A trigger stays true here until SetBool clears it. Unity resets a trigger once a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => _parameters[name] = true;
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out bool value) && value;
    }

    /// <summary>Keeps the clips it was asked to play.</summary>
    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        public readonly List<AudioClip> played = new List<AudioClip>();
        /// <summary>
        /// Here volumeScale is ignored and nothing sounds. Unity plays the clip at that volume
        /// scale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => played.Add(clip);
    }

    public class AudioClip : Object { }
    public class Renderer : Component { public bool enabled = true; }
    public class Camera : Behaviour { }
    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }

    /// <summary>Keeps what was drawn this frame.</summary>
    public static class Gizmos
    {
        public struct Shape { public Color color; public Vector3 from, to; public float radius; }
        public static Color color = Color.white;
        public static readonly List<Shape> drawn = new List<Shape>();
        public static void DrawWireSphere(Vector3 center, float radius) => drawn.Add(new Shape { color = color, from = center, to = center, radius = radius });
        public static void DrawLine(Vector3 from, Vector3 to) => drawn.Add(new Shape { color = color, from = from, to = to });
    }

    /// <summary>The host puts assets here by their Resources path.</summary>
    public static class Resources
    {
        public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out Object o) ? o as T : null;
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out float v) ? v : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value;
        /// <summary>
        /// Does nothing here, since the values never leave memory; Unity writes them to disk.
        /// </summary>
        public static void Save() { }
    }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Here Quit only raises quitting and the process keeps running, whereas a built Unity
        /// player exits.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }
}

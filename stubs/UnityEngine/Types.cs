// Stand-in for the Unity engine: its value types, static services, assets, sound and animation, as the
// game's scripts call them. Sound and animation keep only their state; nothing is played or drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A default Quaternion here has all four parts zero, whereas Unity's identity has w set to 1.
    /// </summary>
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector2 v && v == this; }
        public override int GetHashCode() { return (x, y).GetHashCode(); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object o) { return o is Color c && c == this; }
        public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
        public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Clamp01(float value) { return Math.Clamp(value, 0f, 1f); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        /// <summary>
        /// The upper bound is left out.
        /// </summary>
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    public enum KeyCode { None, Escape, Space, S }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return EngineHost.setKeys.Contains(key); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string version { get { return EngineHost.sVersion; } }
        public static NetworkReachability internetReachability { get { return EngineHost.bReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; } }
        public static void OpenURL(string url) { EngineHost.sOpenedUrl = url; Console.WriteLine("Open URL: " + url); }
        /// <summary>
        /// The app does not exit here, unlike Unity; only the flag records that Quit was called.
        /// </summary>
        public static void Quit() { EngineHost.bQuit = true; }
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> dict = new Dictionary<string, string>();
        public static string GetString(string key) { return dict.TryGetValue(key, out string s) ? s : ""; }
        public static void SetString(string key, string value) { dict[key] = value; }
        public static bool HasKey(string key) { return dict.ContainsKey(key); }
    }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>
        /// Takes a PNG's size from its header; nothing is decoded.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            // Only data whose bytes 1 to 3 spell PNG is accepted, so a JPG gives false here, while
            // Unity's LoadImage also loads JPG.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are ignored here, whereas Unity uses them for the sprite's area and
        /// pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture.name }; }
    }

    public class Font : Object
    {
    }

    public static class Resources
    {
        /// <summary>
        /// Loads a file under the Resources folder beside the game by its path without extension;
        /// font files load as a Font.
        /// </summary>
        public static Object Load(string path)
        {
            string sDir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string sFile = Directory.Exists(sDir) ? Directory.GetFiles(sDir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (sFile == null) return null;
            string sExt = Path.GetExtension(sFile).ToLowerInvariant();
            // Any file other than a TTF or OTF font gives null here, while Unity would load it as
            // its own asset type, such as a texture or clip.
            return sExt == ".ttf" || sExt == ".otf" ? new Font { name = Path.GetFileNameWithoutExtension(sFile) } : null;
        }
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    /// <summary>
    /// Keeps whether its clip is playing: a clip that does not loop ends after its length.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        float fStartTime = -1f;
        public bool isPlaying { get { return fStartTime >= 0f && clip != null && (loop || Time.time < fStartTime + clip.length); } }
        public void Play() { fStartTime = Time.time; }
        /// <summary>
        /// Pause forgets the start time like Stop here, whereas a paused Unity source keeps its
        /// place so it can resume.
        /// </summary>
        public void Pause() { fStartTime = -1f; }
        public void Stop() { fStartTime = -1f; }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Nothing is animated, so a trigger changes nothing.
        /// </summary>
        public void SetTrigger(string name) { }
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        List<AnimationClip> listClips = new List<AnimationClip>();
        public void AddClip(AnimationClip clip, string newName) { clip.name = newName; listClips.Add(clip); }
        public AnimationClip GetClip(string name) { return listClips.FirstOrDefault(c => c.name == name); }
        public bool Play() { return clip != null; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A load takes effect at the end of the frame.
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { EngineHost.LoadScene(sceneBuildIndex); }
    }
}

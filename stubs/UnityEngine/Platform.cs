// Stand-in for Unity's platform services (Unity engine): Application paths, Debug, PlayerPrefs, Screen, SystemInfo, Input, Cursor, QualitySettings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
        Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        static string _root;

        /// <summary>The folder holding FootballDrama.sln: env FD_ROOT, else found walking up from the current directory, then from the program's
        /// directory, then from the repository this stand-in was built in.</summary>
        internal static string RootPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("FD_ROOT");
                if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
                if (_root != null) return _root;
                string built = typeof(Application).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "BuiltInRepository")?.Value;
                return _root = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory) ?? FindRoot(built ?? "/") ?? Directory.GetCurrentDirectory();
            }
        }
        static string FindRoot(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "FootballDrama.sln"))) return d.FullName;
            return null;
        }

        /// <summary>
        /// Unity gives the project's Assets folder in the editor and the player's data folder in a
        /// build. Here it is always 002_Assets under the found root.
        /// </summary>
        public static string dataPath { get { return Path.Combine(RootPath, "002_Assets").Replace('\\', '/'); } }
        /// <summary>env FD_STREAMING_ASSETS (a folder or a URL) when set, else dataPath + "/StreamingAssets".</summary>
        public static string streamingAssetsPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("FD_STREAMING_ASSETS");
                return !string.IsNullOrEmpty(env) ? env.TrimEnd('/') : dataPath + "/StreamingAssets";
            }
        }
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("FD_PERSISTENT");
                // Unity uses a per-user, per-application folder chosen by the platform. Here it is
                // FD_PERSISTENT or one shared temp folder, and the folder is created on every
                // read.
                string path = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "FootballDrama-persistent");
                Directory.CreateDirectory(path);
                return path.Replace('\\', '/');
            }
        }
        /// <summary>
        /// These are fixed values. In Unity, isEditor is true inside the editor, and isPlaying is
        /// false there outside Play mode.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return OperatingSystem.IsAndroid() || OperatingSystem.IsIOS(); } }
        /// <summary>The engine running the game: this stand-in on its .NET runtime.</summary>
        public static string unityVersion { get { return "stand-in " + Environment.Version; } }
        /// <summary>
        /// Unity gives the version text set in the project's Player Settings. Here it is the
        /// assembly version.
        /// </summary>
        public static string version { get { return typeof(Application).Assembly.GetName().Version.ToString(); } }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The language of the user interface culture (env FD_LANGUAGE, e.g. "Italian", overrides).</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string name = Environment.GetEnvironmentVariable("FD_LANGUAGE");
                // Unity asks the operating system for the language. Here it comes from the parent
                // culture's English name, whose first word is parsed into the enum; for example,
                // en-US gives parent "English", which gives SystemLanguage.English.
                if (string.IsNullOrEmpty(name)) name = CultureInfo.CurrentUICulture.Parent.EnglishName;
                if (name.StartsWith("Chinese", StringComparison.Ordinal) && name.Contains("Trad")) return SystemLanguage.ChineseTraditional;
                if (name.StartsWith("Chinese", StringComparison.Ordinal)) return SystemLanguage.ChineseSimplified;
                return Enum.TryParse(name.Split(' ')[0], out SystemLanguage lang) ? lang : name == "Invariant" ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }

        public static event Action quitting;
        /// <summary>
        /// This only writes the URL to standard output. Unity opens it with the system's handler,
        /// such as the browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
        /// <summary>Sends OnApplicationQuit to the live behaviours, saves PlayerPrefs and raises quitting; the host decides when to stop.</summary>
        public static void Quit()
        {
            foreach (Component c in Lifecycle.Behaviours()) Lifecycle.Call(c, "OnApplicationQuit");
            PlayerPrefs.Save();
            quitting?.Invoke();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    /// <summary>Kept in memory, written to persistentDataPath/PlayerPrefs.json on Save (and when the process ends);
    /// read again from the file after EngineLoop.Reset, as by a new run of the program.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> _values;
        static string _file;

        static PlayerPrefs()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Save();
            EngineLoop.Resetting += () => _values = null;
        }

        static Dictionary<string, string[]> Values
        {
            get
            {
                // Unity keeps PlayerPrefs in platform storage, such as the registry on Windows or
                // a plist on macOS. Here they are one JSON file, which is read again whenever
                // persistentDataPath changes.
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_values != null && file == _file) return _values;
                _file = file;
                _values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)) : new Dictionary<string, string[]>();
                return _values;
            }
        }
        static string Get(string key, string type) { return Values.TryGetValue(key, out string[] v) && v[0] == type ? v[1] : null; }
        static void Set(string key, string type, string value) { Values[key] = new[] { type, value }; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save() { if (_values != null) File.WriteAllText(_file, JsonSerializer.Serialize(_values)); }
        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, "int"); return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { string v = Get(key, "float"); return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Get(key, "string") ?? defaultValue; }
        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value); }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public enum ScreenOrientation { Portrait, LandscapeLeft }

    /// <summary>Size from env FD_SCREEN ("1080x1920" by default), resolutions from FD_RESOLUTIONS ("1280x720,1920x1080"), safe area from
    /// FD_SAFE_AREA ("x,y,width,height", else the whole screen); Configure sets them for tests, EngineLoop.Reset goes back to the env's.</summary>
    public static class Screen
    {
        static int _width, _height;
        static Rect? _safeArea;
        static Resolution[] _resolutions;

        static Screen() { EngineLoop.Resetting += () => { _width = 0; _safeArea = null; _resolutions = null; }; }

        static void Init()
        {
            if (_width > 0) return;
            string[] size = (Environment.GetEnvironmentVariable("FD_SCREEN") ?? "1080x1920").Split('x');
            _width = int.Parse(size[0], CultureInfo.InvariantCulture);
            _height = int.Parse(size[1], CultureInfo.InvariantCulture);
            string[] area = Environment.GetEnvironmentVariable("FD_SAFE_AREA")?.Split(',');
            if (area != null) _safeArea = new Rect(float.Parse(area[0], CultureInfo.InvariantCulture), float.Parse(area[1], CultureInfo.InvariantCulture),
                float.Parse(area[2], CultureInfo.InvariantCulture), float.Parse(area[3], CultureInfo.InvariantCulture));
        }

        public static void Configure(int width, int height, Rect? safeArea = null)
        {
            _width = width;
            _height = height;
            _safeArea = safeArea;
            _resolutions = null;
        }

        public static int width { get { Init(); return _width; } }
        public static int height { get { Init(); return _height; } }
        public static bool fullScreen { get; set; }
        public static Rect safeArea { get { Init(); return _safeArea ?? new Rect(0f, 0f, width, height); } }
        /// <summary>Portrait when the screen is at least as high as wide.</summary>
        public static ScreenOrientation orientation { get { return height >= width ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft; } }
        /// <summary>
        /// refreshRate is always 60 here. Unity reports the display's real rate.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions
        {
            get
            {
                if (_resolutions != null) return _resolutions;
                string list = Environment.GetEnvironmentVariable("FD_RESOLUTIONS");
                if (string.IsNullOrEmpty(list)) return _resolutions = new[] { currentResolution };
                return _resolutions = list.Split(',').Select(r => r.Split('x'))
                    .Select(p => new Resolution { width = int.Parse(p[0], CultureInfo.InvariantCulture), height = int.Parse(p[1], CultureInfo.InvariantCulture), refreshRate = 60 }).ToArray();
            }
        }
        /// <summary>
        /// The change takes effect at once and preferredRefreshRate is ignored. Unity applies a
        /// resolution change only when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            Init();
            _width = width;
            _height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        internal static Texture2D texture;
        /// <summary>
        /// This only keeps the texture: the hotspot and mode are ignored and no pointer image
        /// changes. Unity sets the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; }
    }

    /// <summary>
    /// Only two key codes exist here. Unity's enum names every key.
    /// </summary>
    public enum KeyCode { None = 0, Escape = 27 }

    /// <summary>No input device: the host holds keys (Hold) or presses one for the next frame (Press); the pointer stays where a host put it.</summary>
    public static class Input
    {
        static readonly HashSet<string> _held = new HashSet<string>();
        static readonly Dictionary<KeyCode, int> _pressedForFrame = new Dictionary<KeyCode, int>();

        static Input() { EngineLoop.Resetting += () => { _held.Clear(); _pressedForFrame.Clear(); }; }

        /// <summary>
        /// The host can set this here. Unity's mousePosition is read-only and follows the real
        /// pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static bool GetKey(string name) { return _held.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return _pressedForFrame.TryGetValue(key, out int frame) && frame == Time.frameCount; }

        /// <summary>Host entry: the key (by its name, e.g. "f") is held down until released.</summary>
        public static void Hold(string name, bool held) { if (held) _held.Add(name); else _held.Remove(name); }
        /// <summary>Host entry: GetKeyDown(key) answers true during the next frame.</summary>
        public static void Press(KeyCode key) { _pressedForFrame[key] = Time.frameCount + 1; }
    }
}

// Stand-in for the Unity engine (UnityEngine): Application, Time, Input, Screen, Debug,
// PlayerPrefs, Resources and WWW, with the members the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { Android }

    public static class Application
    {
        /// <summary>The game is an Android game.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>A setting: the host's data folder.</summary>
        public static string persistentDataPath { get; set; } = "data";
        /// <summary>
        /// Unity opens the link in the device's browser or store; this stub only writes it to the
        /// log.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        public static void Quit()
        {
            Debug.Log("Quit");
            Player.QuitRequested = true;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadLevel(int index) { Player.pendingLevel = index; }
    }

    public static class Time
    {
        public static float time { get { return (float)Player.time; } }
        /// <summary>
        /// Unity measures deltaTime from each real frame; this stub always returns one sixtieth of
        /// a second.
        /// </summary>
        public static float deltaTime { get { return Player.FrameTime; } }
        public static float smoothDeltaTime { get { return Player.FrameTime; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
        public float deltaTime;
    }

    public static class Input
    {
        /// <summary>
        /// Only the left button, and in GetKeyDown only Escape, ever report a press here; Unity
        /// reports every button and key.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && Player.MouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Player.MouseUp; }
        public static Vector3 mousePosition { get { return Player.MousePosition; } }
        public static int touchCount { get { return Player.Touches.Length; } }
        public static Touch GetTouch(int index) { return Player.Touches[index]; }
        public static Touch[] touches { get { return (Touch[])Player.Touches.Clone(); } }
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && Player.EscapeDown; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static int sleepTimeout;
    }

    public static class Debug
    {
        public static void Log(object message) { Player.Log.Add("" + message); }
        public static void LogError(object message) { Player.Log.Add("Error: " + message); }
    }

    /// <summary>Kept in a file under persistentDataPath, so the values outlive a restart.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                return values = File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, string>();
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public static class Resources
    {
        /// <summary>Assets are not shipped: an asset named after its path (a silent clip).</summary>
        public static T Load<T>(string path) where T : Object, new() { return new T { name = path }; }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    /// <summary>A real HTTP request, finished when the constructor returns.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                var decoded = new Texture2D(2, 2);
                return decoded.LoadImage(bytes) ? decoded : null;
            }
        }

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            try
            {
                using (HttpResponseMessage response = (form == null ? client.GetAsync(url)
                    : client.PostAsync(url, new FormUrlEncodedContent(form.fields))).GetAwaiter().GetResult())
                {
                    bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }
    }
}

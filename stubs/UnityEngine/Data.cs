// Stand-in for the game engine, not the engine: saved preferences in a file, JSON, web requests
// through HttpClient, and scenes rebuilt by the code the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string path = "PlayerPrefs.json";
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        static Store store;

        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store Saved => store ??= File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options) : new Store();

        public static int GetInt(string key, int defaultValue = 0) => Saved.ints.GetValueOrDefault(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Saved.floats.GetValueOrDefault(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Saved.strings.GetValueOrDefault(key, defaultValue);
        public static void SetInt(string key, int value) => Saved.ints[key] = value;
        public static void SetFloat(string key, float value) => Saved.floats[key] = value;
        public static void SetString(string key, string value) => Saved.strings[key] = value;
        /// <summary>
        /// Only this writes the file; Unity also writes preferences on quit.
        /// </summary>
        public static void Save() => File.WriteAllText(path, JsonSerializer.Serialize(Saved, options));

        // Host: a fresh player for tests.
        public static void DeleteAll() => store = new Store();
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
            }
            catch (JsonException e)
            {
                throw new ArgumentException(e.Message);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text = "";
    }

    public class UnityWebRequestAsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        HttpRequestMessage request;
        public long responseCode;
        public string error;
        public bool isNetworkError;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public bool isHttpError => responseCode >= 400;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { request = new HttpRequestMessage(HttpMethod.Get, uri) };

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            return new UnityWebRequest { request = new HttpRequestMessage(HttpMethod.Post, uri) { Content = new FormUrlEncodedContent(formFields) } };
        }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        // Sends at once: the operation it returns is already done.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Blocks until the reply or the 10-second timeout; Unity's request runs across frames
            // and finishes later.
            try
            {
                using HttpResponseMessage response = client.Send(request);
                responseCode = (long)response.StatusCode;
                downloadHandler.text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                error = isHttpError ? "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase : null;
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
                isNetworkError = true;
                error = e.Message;
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() => request.Dispose();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static int active;

        // Host: the code that builds a scene.
        public static void Register(int buildIndex, Action build) => builders[buildIndex] = build;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        public static void LoadScene(int sceneBuildIndex)
        {
            // The old objects are destroyed and the new scene built at once; Unity's LoadScene
            // completes on the next frame.
            GameObject.all.ForEach(Object.Destroy);
            GameObject.all.Clear();
            active = sceneBuildIndex;
            builders[active]();
        }
    }
}

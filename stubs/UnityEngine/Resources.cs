// Stand-in for the Unity engine (not Unity's code): Resources, PlayerPrefs, Debug and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	/// <summary>
	/// Loads from any Assets/**/Resources/ folder under the working directory. A ".asset" or ".guiskin"
	/// file is a ScriptableObject written as JSON of its fields (its "script" names the class where the
	/// caller does not); any other file is a TextAsset. What is missing gives null.
	/// </summary>
	public static class Resources
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			Converters = { new JsonStringEnumConverter(), new AssetReferenceConverter() }
		};

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		static Object Load(string path, Type type)
		{
			if (!Directory.Exists("Assets")) return null;
			var file = Directory.GetDirectories("Assets", "Resources", SearchOption.AllDirectories)
				.Select(d => Path.Combine(d, Path.GetDirectoryName(path) ?? string.Empty)).Where(Directory.Exists)
				.SelectMany(d => Directory.GetFiles(d, Path.GetFileName(path) + ".*")).FirstOrDefault();
			if (file == null) return null;
			var text = File.ReadAllText(file);
			if (!file.EndsWith(".asset") && !file.EndsWith(".guiskin")) return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = text };
			JsonElement script;
			if (!typeof(ScriptableObject).IsAssignableFrom(type) && JsonDocument.Parse(text).RootElement.TryGetProperty("script", out script))
			{
				type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(t => t.Name == script.GetString() && typeof(ScriptableObject).IsAssignableFrom(t));
			}
			var asset = (Object)JsonSerializer.Deserialize(text, type, options);
			asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		/// <summary>A sound or picture is named by a string and stands as a blank placeholder of that name.</summary>
		class AssetReferenceConverter : JsonConverterFactory
		{
			public override bool CanConvert(Type type) { return typeof(AudioClip) == type || typeof(Sprite) == type; }

			public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options)
			{
				return (JsonConverter)Activator.CreateInstance(typeof(Named<>).MakeGenericType(type));
			}

			class Named<T> : JsonConverter<T> where T : Object, new()
			{
				public override T Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) { return new T { name = reader.GetString() }; }

				public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) { writer.WriteStringValue(value.name); }
			}
		}
	}

	/// <summary>Kept in memory for the life of the process.</summary>
	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static string GetString(string key) { string value; return values.TryGetValue(key, out value) ? value : string.Empty; }

		public static void SetString(string key, string value) { values[key] = value; }
	}

	/// <summary>Writes to the standard error stream, so that the host's own output stays apart.</summary>
	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { Log("Warning: " + string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Log("Error: " + string.Format(format, args)); }
		public static void LogError(object message) { Log("Error: " + message); }
		public static void LogException(Exception exception) { Log("Exception: " + exception); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public enum LoadSceneMode { Single, Additive }

	/// <summary>A load happens at the end of the frame: the scene's objects go and EngineHost builds the new one.</summary>
	public static class SceneManager
	{
		internal static Scene active;

		public static Scene GetActiveScene() { return active; }

		public static void LoadScene(int sceneBuildIndex) { EngineHost.LoadScene(null, sceneBuildIndex); }

		public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineHost.LoadScene(sceneName, -1); }
	}
}

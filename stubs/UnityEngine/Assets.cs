// Part of the Unity engine stand-in: asset types (textures, fonts, materials, shaders, text) holding plain state.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; } = 64;
		public virtual int height { get; set; } = 64;
	}

	public class Texture2D : Texture
	{
		internal Texture2D()
		{
		}

		public Texture2D(int width, int height) => (this.width, this.height) = (width, height);
	}

	public enum FontStyle
	{
		Normal, Bold, Italic, BoldAndItalic
	}

	public class Font : Object
	{
		// Nothing is rendered: a glyph request does nothing.
		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
		}
	}

	public class TextAsset : Object
	{
		public TextAsset() : this("")
		{
		}

		public TextAsset(string text) => (this.text, bytes) = (text, Encoding.UTF8.GetBytes(text));
		public string text { get; private set; }
		public byte[] bytes { get; internal set; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.Call(so, "Awake", null, false);
			Engine.Call(so, "OnEnable", null, false);
			return so;
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

		// Any name gives a shader of that name, the same object each time.
		public static Shader Find(string name)
		{
			Shader s;
			// Unity's Shader.Find gives null for a shader it cannot find; this stub creates and
			// keeps one for any non-null name.
			if (name != null && (!shaders.TryGetValue(name, out s) || s == null)) shaders[name] = new Shader { name = name };
			return name == null ? null : shaders[name];
		}

		public static int PropertyToID(string name)
		{
			lock (ids)
			{
				int id;
				return ids.TryGetValue(name, out id) ? id : (ids[name] = ids.Count + 1);
			}
		}

		internal static void ClearGlobals()
		{
			globals.Clear();
			shaders.Clear();
		}

		static T Global<T>(int id) => globals.TryGetValue(id, out object v) && v is T ? (T)v : default(T);
		public static void SetGlobalFloat(int id, float value) => globals[id] = value;
		public static float GetGlobalFloat(string name) => Global<float>(PropertyToID(name));
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> properties = new Dictionary<int, object>();
		readonly List<string> keywords = new List<string>();

		public Material(Shader shader) => this.shader = shader;

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }
		public string[] shaderKeywords { get { return keywords.ToArray(); } set { keywords.Clear(); keywords.AddRange(value ?? new string[0]); } }

		public void CopyPropertiesFromMaterial(Material source)
		{
			foreach (KeyValuePair<int, object> kv in source.properties)
			{
				properties[kv.Key] = kv.Value;
			}
			shaderKeywords = source.shaderKeywords;
		}

		/// <summary>
		/// The tag is never looked up: defaultValue always comes back, unlike Unity, which reads
		/// the shader's tag.
		/// </summary>
		public string GetTag(string tag, bool searchFallbacks, string defaultValue = "") => defaultValue;
		T Get<T>(string name, T fallback) => properties.TryGetValue(Shader.PropertyToID(name), out object v) && v is T ? (T)v : fallback;
		public void SetFloat(string name, float value) => properties[Shader.PropertyToID(name)] = value;
		public float GetFloat(string name) => Get(name, 0f);
		public void SetColor(string name, Color value) => properties[Shader.PropertyToID(name)] = value;
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetVector(string name, Vector4 value) => properties[Shader.PropertyToID(name)] = value;
		public Vector4 GetVector(string name) => Get(name, Vector4.zero);
	}
}

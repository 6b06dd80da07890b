// Stand-in for the Unity engine (not Unity's code): cameras, renderers, the immediate-mode GUI and the
// animator, kept as data that the host can read; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A perspective camera looking along +z.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The first enabled camera of the scene: the one the player sees through.</summary>
		internal static Camera Active
		{
			get { return EngineHost.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Camera>()).FirstOrDefault(c => c.enabled); }
		}

		float HalfHeight(float distance) { return distance * (float)Math.Tan(fieldOfView * Math.PI / 360.0); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var offset = position - transform.position;
			var halfHeight = HalfHeight(offset.z);
			return new Vector3(Screen.width / 2f * (1f + offset.x / (halfHeight * aspect)), Screen.height / 2f * (1f + offset.y / halfHeight), offset.z);
		}

		/// <summary>The screen point's z is the distance from the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var halfHeight = HalfHeight(position.z);
			return transform.position + new Vector3((position.x / (Screen.width / 2f) - 1f) * halfHeight * aspect, (position.y / (Screen.height / 2f) - 1f) * halfHeight, position.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var screen = WorldToScreenPoint(position);
			return new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z);
		}
	}

	public class AudioListener : Behaviour { }

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	/// <summary>A blank placeholder: its bounds are its size (1 by 1 unless set) around its position.</summary>
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public Vector2 size { get; set; } = Vector2.one;

		public override Bounds bounds { get { return new Bounds(transform.position, new Vector3(size.x, size.y, 0f)); } }
	}

	public class Sprite : Object { }

	public class GUIContent
	{
		public string text;

		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyle
	{
		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;
		public bool wordWrap;
		public int fontSize;

		/// <summary>Half the font size a character and 1.2 times it a line; 13 when the size is unset.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			var size = fontSize > 0 ? fontSize : 13;
			var lines = (content.text ?? string.Empty).Split('\n');
			return new Vector2(lines.Max(l => l.Length) * size * 0.5f, lines.Length * size * 1.2f);
		}
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle[] customStyles = new GUIStyle[0];

		public GUIStyle GetStyle(string styleName) { return customStyles.FirstOrDefault(s => string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)); }
	}

	public enum EventType { Layout, Repaint }

	public class Event
	{
		public static Event current { get; internal set; }

		public EventType type;

		/// <summary>In GUI coordinates: y runs down from the top of the screen.</summary>
		public Vector2 mousePosition;
	}

	/// <summary>Records each label of the frame's repaint in EngineHost.Labels.</summary>
	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }

		public static void Label(Rect position, GUIContent content, GUIStyle style) { if (Event.current.type == EventType.Repaint) EngineHost.Labels.Add((position, content.text, style.normal.textColor)); }
	}

	/// <summary>Keeps its parameters; its state changes only by Play, where the host stands in for an animation reaching a state.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<int, int> integers = new Dictionary<int, int>();
		readonly HashSet<int> triggers = new HashSet<int>();
		int stateHash;

		/// <summary>FNV-1a: the same name gives the same number in every run.</summary>
		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (var c in name) hash = (hash ^ c) * 16777619;
			return (int)hash;
		}

		public void SetInteger(int id, int value) { integers[id] = value; }
		public int GetInteger(string name) { int value; integers.TryGetValue(StringToHash(name), out value); return value; }
		public void SetTrigger(int id) { triggers.Add(id); }

		public void ResetTrigger(string name) { triggers.Remove(StringToHash(name)); }

		/// <summary>A trigger reads as a set bool, as in Unity.</summary>
		public bool GetBool(string name) { return triggers.Contains(StringToHash(name)); }

		public void Play(string stateName) { stateHash = StringToHash(stateName); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(stateHash); }
	}

	public struct AnimatorStateInfo
	{
		public AnimatorStateInfo(int shortNameHash) { this.shortNameHash = shortNameHash; }

		public int shortNameHash { get; }
	}
}

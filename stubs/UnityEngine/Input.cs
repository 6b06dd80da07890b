// Stand-in for the Unity engine (not Unity's code): input, time and screen, set by EngineHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, Escape, LeftShift
	}

	public static class Input
	{
		internal static Vector3 mouse;
		internal static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

		/// <summary>Unity's default keys for Horizontal and Vertical; Deep, the game's own axis, on E and Q.</summary>
		static readonly Dictionary<string, KeyCode[]> axes = new Dictionary<string, KeyCode[]>
		{
			{ "Horizontal", new[] { KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow } },
			{ "Vertical", new[] { KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow } },
			{ "Deep", new[] { KeyCode.E, KeyCode.E, KeyCode.Q, KeyCode.Q } },
		};

		public static Vector3 mousePosition { get { return mouse; } }

		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }
		public static bool GetMouseButtonUp(int button) { return buttonsUp[button]; }

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyByName(name)); }

		/// <summary>-1, 0 or 1 from the axis' keys; an axis that is not set up throws, as in Unity.</summary>
		public static float GetAxis(string axisName)
		{
			KeyCode[] k;
			if (!axes.TryGetValue(axisName, out k)) throw new ArgumentException("Input Axis " + axisName + " is not setup.");
			return (GetKey(k[0]) || GetKey(k[1]) ? 1f : 0f) - (GetKey(k[2]) || GetKey(k[3]) ? 1f : 0f);
		}

		/// <summary>Unity's key names: "a" to "z", "up", "escape", "left shift" and so on.</summary>
		static KeyCode KeyByName(string name)
		{
			var key = name.Replace(" ", string.Empty);
			KeyCode code;
			if (Enum.TryParse(key, true, out code) || Enum.TryParse(key + "Arrow", true, out code)) return code;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		internal static void EndFrame()
		{
			Array.Clear(buttonsDown, 0, 3);
			Array.Clear(buttonsUp, 0, 3);
			keysDown.Clear();
			keysUp.Clear();
		}

		internal static void Clear()
		{
			EndFrame();
			Array.Clear(buttons, 0, 3);
			keys.Clear();
			mouse = Vector3.zero;
		}
	}

	public static class Time
	{
		internal static float frameDeltaTime;
		internal static bool inFixedStep;

		/// <summary>Inside FixedUpdate this is the fixed step, as in Unity.</summary>
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; } }
		public static float smoothDeltaTime { get { return frameDeltaTime; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float time { get; internal set; }
	}

	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}
}

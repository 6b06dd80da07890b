// Stand-in for the Unity engine (not Unity's code): the host side that Unity's player would be. This is
// the one class that Unity's API does not have; only the example and the tests call it. It holds the
// scene, runs the frames and their messages, and takes the player's input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static bool begun;
		static float fixedTime;
		static string sceneToLoad;
		static Collider2D mouseOver;
		static GameObject pointerOver;
		static readonly GameObject[] pressed = new GameObject[3];
		static readonly GameObject[] pressedForClick = new GameObject[3];
		static readonly Vector3[] pressPosition = new Vector3[3];
		static readonly bool[] dragging = new bool[3];

		/// <summary>The labels that OnGUI drew in the last frame: where, what and in which colour.</summary>
		public static readonly List<(Rect rect, string text, Color color)> Labels = new List<(Rect, string, Color)>();

		/// <summary>A new empty world: no objects, input, time, saved preferences or scenes.</summary>
		public static void Reset()
		{
			foreach (var gameObject in objects.ToList()) Remove(gameObject);
			objects.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			touching.Clear();
			Labels.Clear();
			PlayerPrefs.values.Clear();
			Input.Clear();
			Time.time = Time.frameDeltaTime = fixedTime = 0f;
			begun = false;
			sceneToLoad = null;
			mouseOver = null;
			pointerOver = null;
			Array.Clear(pressed, 0, 3);
			Array.Clear(pressedForClick, 0, 3);
			Array.Clear(dragging, 0, 3);
			SceneManager.active = new Scene { name = string.Empty, buildIndex = -1 };
		}

		/// <summary>Names a scene that SceneManager.LoadScene can build; its index is the order of naming.</summary>
		public static void AddScene(string name, Action build) { scenes.Add((name, build)); }

		/// <summary>Awake for everything the host has set up; later components wake as they are added.</summary>
		public static void Begin()
		{
			begun = true;
			foreach (var behaviour in Behaviours(false)) Awaken(behaviour);
		}

		public static void MoveMouse(float x, float y) { Input.mouse = new Vector3(x, y, 0f); }

		public static void PressMouse(int button) { Input.buttons[button] = Input.buttonsDown[button] = true; }

		public static void ReleaseMouse(int button) { Input.buttons[button] = false; Input.buttonsUp[button] = true; }

		public static void PressKey(KeyCode key) { Input.keys.Add(key); Input.keysDown.Add(key); }

		public static void ReleaseKey(KeyCode key) { Input.keys.Remove(key); Input.keysUp.Add(key); }

		public static void Run(float seconds, float frameLength = 1f / 60f)
		{
			for (float t = 0f; t < seconds; t += frameLength) Frame(frameLength);
		}

		/// <summary>One frame in Unity's order; a press or release set before it shows in it alone.</summary>
		public static void Frame(float deltaTime = 1f / 60f)
		{
			Time.frameDeltaTime = deltaTime;
			Time.time += deltaTime;
			foreach (var behaviour in Behaviours(true).Where(b => !b.started))
			{
				behaviour.started = true;
				Invoke(behaviour, "Start");
			}
			Time.inFixedStep = true;
			while (fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				fixedTime += Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Triggers();
			}
			Time.inFixedStep = false;
			MouseEvents();
			PointerEvents();
			Broadcast("Update");
			foreach (var behaviour in Behaviours(true))
			{
				foreach (var coroutine in behaviour.coroutines.ToList()) coroutine.Step(behaviour);
			}
			Broadcast("LateUpdate");
			Labels.Clear();
			foreach (var type in new[] { EventType.Layout, EventType.Repaint })
			{
				Event.current = new Event { type = type, mousePosition = new Vector2(Input.mouse.x, Screen.height - Input.mouse.y) };
				Broadcast("OnGUI");
			}
			foreach (var obj in destroyQueue.ToList()) Remove(obj);
			destroyQueue.Clear();
			if (sceneToLoad != null) LoadPendingScene();
			Input.EndFrame();
		}

		internal static void LoadScene(string name, int index)
		{
			if (index >= 0 && index < scenes.Count) name = scenes[index].name;
			sceneToLoad = name;
		}

		static void LoadPendingScene()
		{
			foreach (var gameObject in objects.ToList()) Remove(gameObject);
			var index = scenes.FindIndex(s => s.name == sceneToLoad);
			SceneManager.active = new Scene { name = sceneToLoad, buildIndex = index };
			sceneToLoad = null;
			begun = false;
			if (index >= 0 && scenes[index].build != null) scenes[index].build();
			Begin();
		}

		static void Remove(Object obj)
		{
			var gameObject = obj as GameObject;
			if ((object)gameObject == null)
			{
				var component = (Component)obj;
				component.gameObject.components.Remove(component);
				component.isDestroyed = true;
				return;
			}
			foreach (Transform child in gameObject.transform) Remove(child.gameObject);
			gameObject.transform.parent = null;
			foreach (var component in gameObject.components) component.isDestroyed = true;
			gameObject.isDestroyed = true;
			objects.Remove(gameObject);
		}

		internal static void Awaken(Component component)
		{
			var behaviour = component as MonoBehaviour;
			if (begun && behaviour != null && !behaviour.awoken && behaviour.gameObject.activeInHierarchy)
			{
				behaviour.awoken = true;
				Invoke(behaviour, "Awake");
			}
		}

		static List<MonoBehaviour> Behaviours(bool enabledOnly)
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>())
				.Where(b => !enabledOnly || b.enabled).ToList();
		}

		/// <summary>To the behaviours that have had their Start: Unity runs Start before a component's first Update.</summary>
		static void Broadcast(string message)
		{
			foreach (var behaviour in Behaviours(true))
			{
				if (behaviour.started && !behaviour.isDestroyed && behaviour.isActiveAndEnabled) Invoke(behaviour, message);
			}
		}

		static void SendToObject(GameObject gameObject, string message, params object[] args)
		{
			foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToList()) Invoke(behaviour, message, args);
		}

		/// <summary>
		/// The method of that name on the type or its bases, private ones too, the most derived first;
		/// of several overloads, the one that takes the number of arguments given. As in Unity, a value
		/// may go to a method that takes none, but a method that takes one is not called without it.
		/// </summary>
		internal static MethodInfo FindMessage(Type type, string name, int argumentCount)
		{
			MethodInfo method;
			if (!messages.TryGetValue((type, name, argumentCount), out method))
			{
				for (var t = type; t != null && method == null; t = t.BaseType)
				{
					var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= argumentCount).ToList();
					method = candidates.FirstOrDefault(m => m.GetParameters().Length == argumentCount) ?? candidates.FirstOrDefault();
				}
				messages[(type, name, argumentCount)] = method;
			}
			return method;
		}

		/// <summary>Calls a message if the behaviour has it; an exception is logged and the frame goes on, as in Unity.</summary>
		internal static bool Invoke(MonoBehaviour behaviour, string name, params object[] args)
		{
			var method = FindMessage(behaviour.GetType(), name, args.Length);
			if (method == null)
			{
				return false;
			}
			var values = args.Take(method.GetParameters().Length).ToArray();
			try
			{
				method.Invoke(behaviour, values);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		/// <summary>A copy of the object, its children and all their components' fields; references inside the copied tree point at the copies.</summary>
		internal static GameObject Clone(GameObject original, Transform parent)
		{
			var map = new Dictionary<object, object>();
			var copy = CloneTree(original, parent, map);
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
			{
				for (var type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
				{
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (type == typeof(MonoBehaviour)) continue;
						var value = field.GetValue(pair.Key);
						object mapped;
						field.SetValue(pair.Value, value != null && map.TryGetValue(value, out mapped) ? mapped : value);
					}
				}
			}
			foreach (var component in copy.GetComponentsInChildren<Component>()) Awaken(component);
			return copy;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			var copy = new GameObject(original.name + (parent == null ? "(Clone)" : string.Empty), original.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0])
			{
				tag = original.tag,
				layer = original.layer
			};
			copy.SetActive(original.activeSelf);
			copy.transform.parent = parent;
			copy.transform.position = original.transform.position;
			copy.transform.rotation = original.transform.rotation;
			var rect = copy.transform as RectTransform;
			if (rect != null) rect.sizeDelta = ((RectTransform)original.transform).sizeDelta;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (var component in original.components.Where(c => !(c is Transform)))
			{
				var componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
				copy.Attach(componentCopy);
				map[component] = componentCopy;
			}
			foreach (Transform child in original.transform) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		/// <summary>OnTriggerEnter2D and OnTriggerExit2D when two colliders start or stop overlapping, one of them a trigger and one moving with a Rigidbody2D.</summary>
		static void Triggers()
		{
			var colliders = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					if ((a.isTrigger || b.isTrigger) && (a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null) && a.Overlaps(b))
					{
						now.Add((a, b));
					}
				}
			}
			foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
			{
				SendToObject(pair.Item1.gameObject, "OnTriggerEnter2D", pair.Item2);
				SendToObject(pair.Item2.gameObject, "OnTriggerEnter2D", pair.Item1);
			}
			foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
			{
				if (!pair.Item1.isDestroyed) SendToObject(pair.Item1.gameObject, "OnTriggerExit2D", pair.Item2);
				if (!pair.Item2.isDestroyed) SendToObject(pair.Item2.gameObject, "OnTriggerExit2D", pair.Item1);
			}
			touching.Clear();
			touching.UnionWith(now);
		}

		/// <summary>The topmost enabled collider under the mouse, seen through the active camera, gets Unity's mouse messages.</summary>
		static void MouseEvents()
		{
			var camera = Camera.Active;
			Collider2D hit = null;
			if (camera != null)
			{
				float nearest = float.MaxValue;
				foreach (var collider in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled))
				{
					var distance = collider.transform.position.z - camera.transform.position.z;
					var point = camera.ScreenToWorldPoint(new Vector3(Input.mouse.x, Input.mouse.y, distance));
					if (distance > 0f && distance < nearest && collider.OverlapPoint(point))
					{
						nearest = distance;
						hit = collider;
					}
				}
			}
			if (hit != null && Input.GetMouseButtonDown(0)) SendToObject(hit.gameObject, "OnMouseDown");
			if (hit != mouseOver)
			{
				if (mouseOver != null) SendToObject(mouseOver.gameObject, "OnMouseExit");
				if (hit != null) SendToObject(hit.gameObject, "OnMouseEnter");
				mouseOver = hit;
			}
			if (hit != null) SendToObject(hit.gameObject, "OnMouseOver");
		}

		/// <summary>
		/// The UI event system: the deepest UI object under the mouse, outside any CanvasGroup that does
		/// not block raycasts, gets the pointer handlers, sent up the hierarchy to the first one that has them.
		/// </summary>
		static void PointerEvents()
		{
			var over = objects.Where(o => o.activeInHierarchy && o.transform is RectTransform && ((RectTransform)o.transform).Contains(Input.mouse) && BlocksRaycasts(o))
				.OrderBy(Depth).LastOrDefault();
			var oldEnter = Handler<IPointerEnterHandler>(pointerOver);
			var newEnter = Handler<IPointerEnterHandler>(over);
			if (oldEnter != newEnter)
			{
				Execute<IPointerExitHandler>(Handler<IPointerExitHandler>(pointerOver), h => h.OnPointerExit(new PointerEventData()));
				Execute<IPointerEnterHandler>(newEnter, h => h.OnPointerEnter(new PointerEventData()));
			}
			pointerOver = over;
			for (int button = 0; button < 3; button++)
			{
				var data = new PointerEventData { button = (PointerEventData.InputButton)button };
				if (Input.GetMouseButtonDown(button))
				{
					pressed[button] = Handler<IPointerDownHandler>(over) ?? Handler<IPointerUpHandler>(over);
					pressedForClick[button] = Handler<IPointerClickHandler>(over);
					pressPosition[button] = Input.mouse;
					Execute<IPointerDownHandler>(pressed[button], h => h.OnPointerDown(data));
				}
				if (Input.GetMouseButton(button) && pressed[button] != null && !dragging[button] && (Input.mouse - pressPosition[button]).magnitude >= 10f)
				{
					dragging[button] = true;
					Execute<IBeginDragHandler>(Handler<IBeginDragHandler>(pressed[button]), h => h.OnBeginDrag(data));
				}
				if (Input.GetMouseButtonUp(button))
				{
					Execute<IPointerUpHandler>(pressed[button], h => h.OnPointerUp(data));
					if (Handler<IPointerClickHandler>(over) == pressedForClick[button]) Execute<IPointerClickHandler>(pressedForClick[button], h => h.OnPointerClick(data));
					pressed[button] = null;
					dragging[button] = false;
				}
			}
		}

		static bool BlocksRaycasts(GameObject gameObject)
		{
			for (var t = gameObject.transform; t != null; t = t.parent)
			{
				var group = t.gameObject.GetComponent<CanvasGroup>();
				if (group != null && !group.blocksRaycasts) return false;
			}
			return true;
		}

		static int Depth(GameObject gameObject)
		{
			int depth = 0;
			for (var t = gameObject.transform.parent; t != null; t = t.parent) depth++;
			return depth;
		}

		static GameObject Handler<T>(GameObject gameObject)
		{
			for (var t = gameObject == null ? null : gameObject.transform; t != null; t = t.parent)
			{
				if (t.gameObject.GetComponent<T>() != null) return t.gameObject;
			}
			return null;
		}

		static void Execute<T>(GameObject gameObject, Action<T> call)
		{
			if (gameObject == null) return;
			foreach (var handler in gameObject.components.OfType<T>().ToList())
			{
				try
				{
					call(handler);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}

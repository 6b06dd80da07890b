// Stand-in for the Unity engine (not Unity's code): objects, components and the transform hierarchy,
// written from the calls that the game's scripts make.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool isDestroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		/// <summary>As in Unity, a destroyed object compares equal to null and tests false.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.isDestroyed;
			bool bNull = (object)b == null || b.isDestroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && isDestroyed; }

		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object
		{
			var go = original as GameObject ?? (original as Component).gameObject;
			var copy = EngineHost.Clone(go, null);
			return original is GameObject ? copy as T : copy.GetComponent(original.GetType()) as T;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var copy = Instantiate(original);
			var go = copy as GameObject ?? (copy as Component).gameObject;
			go.transform.position = position;
			go.transform.rotation = rotation;
			return copy;
		}

		/// <summary>The object goes at the end of the frame, as in Unity.</summary>
		public static void Destroy(Object obj)
		{
			if (obj != null)
			{
				EngineHost.destroyQueue.Add(obj);
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; private set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>A RectTransform among the types makes this a UI object, as in Unity.</summary>
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(transform);
			EngineHost.objects.Add(this);
			foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
			{
				AddComponent(type);
			}
		}

		/// <summary>
		/// Only a flag changes here, whereas Unity also sends OnEnable or OnDisable to the object's
		/// behaviours.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			Attach(component);
			EngineHost.Awaken(component);
			return component;
		}

		internal void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

		/// <summary>This object first, then its children depth first; inactive ones only when asked.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject gameObject, bool includeInactive, List<T> found)
		{
			if (includeInactive || gameObject.activeInHierarchy)
			{
				found.AddRange(gameObject.components.OfType<T>());
				foreach (Transform child in gameObject.transform)
				{
					Collect(child.gameObject, includeInactive, found);
				}
			}
		}

		/// <summary>Calls the method by name, whatever its visibility, on every MonoBehaviour here.</summary>
		public void SendMessage(string methodName) { Deliver(methodName, new object[0]); }

		public void SendMessage(string methodName, object value) { Deliver(methodName, new[] { value }); }

		void Deliver(string methodName, object[] args)
		{
			bool received = false;
			foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
			{
				received |= EngineHost.Invoke(behaviour, methodName, args);
			}
			if (!received)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
			}
		}

		public static GameObject Find(string name)
		{
			// Only an exact name match on an active object is found; Unity also accepts a path
			// with '/' separators.
			return EngineHost.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		/// <summary>
		/// A tag no object carries gives null in this stub, unlike Unity, which throws for a tag
		/// that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return EngineHost.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
		public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(string methodName)
		{
			var method = EngineHost.FindMessage(GetType(), methodName, 0);
			var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Select(p => p.DefaultValue).ToArray());
			return Run(new Coroutine(methodName, routine));
		}

		public void StopCoroutine(string methodName) { coroutines.RemoveAll(c => c.methodName == methodName); }

		/// <summary>The routine runs at once up to its first yield, as in Unity.</summary>
		Coroutine Run(Coroutine coroutine)
		{
			coroutines.Add(coroutine);
			coroutine.Step(this);
			return coroutine;
		}
	}

	public sealed class Coroutine
	{
		internal readonly string methodName;
		readonly IEnumerator routine;
		float resumeTime;

		internal Coroutine(string methodName, IEnumerator routine)
		{
			this.methodName = methodName;
			this.routine = routine;
		}

		/// <summary>Advances the routine when its wait is over; a finished routine leaves its owner.</summary>
		internal void Step(MonoBehaviour owner)
		{
			if (Time.time < resumeTime)
			{
				return;
			}
			if (!routine.MoveNext())
			{
				owner.coroutines.Remove(this);
				return;
			}
			var wait = routine.Current as WaitForSeconds;
			// Only WaitForSeconds delays the routine. Any other yielded value, including a nested
			// Coroutine or IEnumerator, resumes on the next step, whereas Unity waits for a
			// yielded coroutine to finish.
			resumeTime = wait != null ? Time.time + wait.seconds : 0f;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		internal Vector3 localPosition { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;

		/// <summary>Rotation and scale stay identity in the stand-in, so a child sits at its parent's position plus its own.</summary>
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		/// <summary>Keeps the world position, as Unity's setter does.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				var worldPosition = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = worldPosition;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void Translate(Vector3 translation) { position += translation; }

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
	}

	/// <summary>A UI object's rectangle in screen pixels, centred on its position.</summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		internal bool Contains(Vector3 screenPoint)
		{
			return Mathf.Abs(screenPoint.x - position.x) <= sizeDelta.x / 2 && Mathf.Abs(screenPoint.y - position.y) <= sizeDelta.y / 2;
		}
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// No Awake or OnEnable message is sent here, unlike Unity's CreateInstance.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}

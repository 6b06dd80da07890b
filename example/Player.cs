using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's hands on the host: clicks, drags and keys fed to the engine stand-in as frames go by, and
/// the animator controllers that the editor would give the scene: the hero's, which turns his state
/// parameter into the walk or idle clip, and the bartender's and the press's clips in their order.
/// </summary>
public static class Player
{
	public const float FrameLength = 1f / 60f;
	static readonly int[] rightStates = { Animator.StringToHash("ProtagonistIdleBreathRight"), Animator.StringToHash("ProtagonistWalkingRight") };

	/// <summary>
	/// From a clip, while the state parameter has that value (any value: -1), to the next clip once the
	/// first has played that long. The bartender stays down in the cellar for his distraction's length.
	/// </summary>
	static readonly (string from, int state, string to, float seconds)[] clips =
	{
		("BartenderIdle", 3, "BartenderDiving", 0f),
		("BartenderDiving", -1, "BartenderDown", 1f),
		("BartenderDown", 0, "BartenderRising", 0f),
		("BartenderDown", 3, "BartenderRising", 17f),
		("BartenderRising", -1, "BartenderIdle", 1f),
		("BartenderIdle", 4, "BartenderOpeningCoalaCola", 0f),
		("BartenderOpeningCoalaCola", -1, "BartenderPreparingColumnaLibre", 1f),
		("BartenderPreparingColumnaLibre", -1, "BartenderServingColumnaLibre", 2f),
		("BartenderServingColumnaLibre", -1, "BartenderIdle", 1f),
		("PressIdle", 1, "PressWorking", 0f),
		("PressWorking", -1, "PressAfter", 2f),
		("PressAfter", 0, "PressIdle", 0f),
	};
	static readonly Dictionary<string, (Animator animator, int clip, float since)> playing = new Dictionary<string, (Animator, int, float)>();

	/// <summary>Called after each frame, once the controllers have played.</summary>
	public static event System.Action Framed;

	public static void Frame()
	{
		EngineHost.Frame(FrameLength);
		var hero = GameObject.FindGameObjectWithTag("Player");
		var animator = hero == null ? null : hero.GetComponent<Animator>();
		if (animator != null)
		{
			PlayHero(animator);
		}
		foreach (var name in new[] { "Bartender", "Press" })
		{
			var gameObject = GameObject.Find(name);
			if (gameObject != null)
			{
				PlayClips(name, gameObject.GetComponent<Animator>());
			}
		}
		Framed?.Invoke();
	}

	static void PlayClips(string name, Animator animator)
	{
		int clip = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
		(Animator animator, int clip, float since) current;
		if (!playing.TryGetValue(name, out current) || !ReferenceEquals(current.animator, animator) || current.clip != clip)
		{
			playing[name] = current = (animator, clip, Time.time);
		}
		foreach (var next in clips)
		{
			if (Animator.StringToHash(next.from) == clip && (next.state < 0 || next.state == animator.GetInteger("state")) && Time.time - current.since >= next.seconds)
			{
				animator.Play(next.to);
				return;
			}
		}
	}

	/// <summary>
	/// The hero's controller: state 1 walks left and 2 right; at rest (0) he idles on the side he last
	/// walked or was flipped to, and the flip trigger switches that side and is consumed.
	/// </summary>
	static void PlayHero(Animator animator)
	{
		bool right = rightStates.Contains(animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
		if (animator.GetBool("flip"))
		{
			right = !right;
			animator.ResetTrigger("flip");
		}
		int state = animator.GetInteger("state");
		if (state != 0)
		{
			right = state == 2;
		}
		animator.Play((state == 0 ? "ProtagonistIdleBreath" : "ProtagonistWalking") + (right ? "Right" : "Left"));
	}

	public static void Wait(float seconds)
	{
		for (float t = 0f; t < seconds; t += FrameLength) Frame();
	}

	public static void Click(Vector2 at, int button = 0)
	{
		EngineHost.MoveMouse(at.x, at.y);
		Frame();
		EngineHost.PressMouse(button);
		Frame();
		EngineHost.ReleaseMouse(button);
		Frame();
	}

	/// <summary>Presses at one point, moves to the other over a few frames and lets go there.</summary>
	public static void Drag(Vector2 from, Vector2 to)
	{
		EngineHost.MoveMouse(from.x, from.y);
		Frame();
		EngineHost.PressMouse(0);
		Frame();
		for (int step = 1; step <= 5; step++)
		{
			var at = Vector2.Lerp(from, to, step / 5f);
			EngineHost.MoveMouse(at.x, at.y);
			Frame();
		}
		EngineHost.ReleaseMouse(0);
		Frame();
	}

	public static void Key(KeyCode key)
	{
		EngineHost.PressKey(key);
		Frame();
		EngineHost.ReleaseKey(key);
		Frame();
	}

	/// <summary>Where an object shows on the screen: a UI object at its position, a world object through the active camera.</summary>
	public static Vector2 ScreenPosition(string objectName)
	{
		var gameObject = GameObject.Find(objectName);
		if (gameObject.transform is RectTransform)
		{
			return gameObject.transform.position;
		}
		var camera = GameObject.FindGameObjectWithTag("CameraManager").GetComponent<CameraFollowObject>().GetActiveCamera();
		return camera.WorldToScreenPoint(gameObject.transform.position);
	}

	/// <summary>The texts that OnGUI drew in the last frame, each once.</summary>
	public static string[] Labels()
	{
		return EngineHost.Labels.Select(l => l.text).Where(t => !string.IsNullOrEmpty(t)).Distinct().ToArray();
	}
}

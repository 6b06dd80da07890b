using System.Linq;
using UnityEngine;

/// <summary>
/// The player's hands on the host: clicks, drags and keys fed to the engine stand-in as frames go by, and
/// the hero's animator controller, which turns his state parameter into the walk or idle clip.
/// </summary>
public static class Player
{
	public const float FrameLength = 1f / 60f;
	static readonly int[] rightStates = { Animator.StringToHash("ProtagonistIdleBreathRight"), Animator.StringToHash("ProtagonistWalkingRight") };

	public static void Frame()
	{
		EngineHost.Frame(FrameLength);
		var hero = GameObject.FindGameObjectWithTag("Player");
		var animator = hero == null ? null : hero.GetComponent<Animator>();
		if (animator != null)
		{
			PlayHero(animator);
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

using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in keeps one scene per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example's scene, with what a test adds to it, started as the player starts it: the first click
/// (on the hero, so that he stays) dismisses the splash screen.
/// </summary>
static class GameScene
{
	/// <summary>What the engine logged (Debug writes to standard error) since the scene started.</summary>
	public static StringWriter Log;

	public static void Start(Action addToScene = null, bool dismissSplash = true)
	{
		Console.SetError(Log = new StringWriter());
		EngineHost.Reset();
		Dialoguer.IsDialogueLineSkipped = false;
		InteractionManager.IsProtagonistDraggedOn = false;
		EngineHost.AddScene(PubScene.Name, () =>
		{
			PubScene.Build();
			if (addToScene != null) addToScene();
		});
		SceneManager.LoadScene(0);
		Player.Frame();
		Player.Frame();
		if (dismissSplash)
		{
			Player.Click(At("Player"));
			Player.Wait(0.1f);
		}
	}

	public static T Get<T>(string objectName) { return GameObject.Find(objectName).GetComponent<T>(); }

	public static Vector2 At(string objectName) { return Player.ScreenPosition(objectName); }

	public static ProtagonistController Hero { get { return InteractionManager.FindProtagonist(); } }

	public static InteractionManager Manager { get { return InteractionManager.FindInteractionManager(); } }

	public static Inventory Inventory { get { return InteractionManager.FindInventory(); } }

	public static bool Shows(string text) { return Player.Labels().Contains(text); }

	/// <summary>A world object with a blank sprite and a collider of that size, a little in front of the hero.</summary>
	public static GameObject Add(string name, float x, float y, float size, params Type[] components)
	{
		var gameObject = new GameObject(name, components);
		gameObject.transform.position = new Vector3(x, y, -0.1f);
		gameObject.AddComponent<SpriteRenderer>().size = new Vector2(size, size);
		gameObject.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
		return gameObject;
	}

	/// <summary>
	/// Clicks on the floor at that x, pointing again at the release since the camera may have moved,
	/// and waits until the hero stands there.
	/// </summary>
	public static bool WalkTo(float x)
	{
		for (int frame = 0; frame < 3; frame++)
		{
			var at = InteractionManager.ActiveCamera.WorldToScreenPoint(new Vector3(x, Hero.transform.position.y, Hero.transform.position.z));
			EngineHost.MoveMouse(at.x, at.y);
			if (frame == 1) EngineHost.PressMouse(0);
			if (frame == 2) EngineHost.ReleaseMouse(0);
			Player.Frame();
		}
		return WaitFor(() => Mathf.Abs(Hero.transform.position.x - x) < 0.01f && Hero.GetComponent<Animator>().GetInteger("state") == 0);
	}

	/// <summary>Clicks the talker, takes the choice on the row at that height once it shows and waits for the talk to end.</summary>
	public static void Choose(string talker, string choice, float y)
	{
		Player.Click(At(talker));
		Assert.True(WaitFor(() => Shows(choice)));
		Player.Click(new Vector2(100f, y));
		Assert.True(WaitFor(() => Manager.InteractionAllowed));
	}

	/// <summary>Runs frames until the condition holds, for at most the given seconds.</summary>
	public static bool WaitFor(Func<bool> condition, float seconds = 10f)
	{
		for (float t = 0f; t < seconds && !condition(); t += Player.FrameLength) Player.Frame();
		return condition();
	}
}

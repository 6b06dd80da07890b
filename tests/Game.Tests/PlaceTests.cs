/*
 * Scene tests that build small setups in the callback given to GameScene.Start, then walk or click
 * the hero and check filter cutoffs, cover sprites and colliders, the enabled camera, manager
 * flags and audio. The helpers make named low-pass filters and trigger boxes at a chosen x, and
 * read sprite visibility or played clips by object name. The two elevator tests share
 * BuildElevator, which puts an area, a sound, a trigger and two handles under one car that has
 * three stop positions. Each test walks the hero in a fixed order, so every assertion depends on
 * the moves made before it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlaceTests
{
	/// <summary>
	/// Projects the world point at height 0 through the active camera, so clicking the result lands
	/// on the floor at world x.
	/// </summary>
	static Vector2 Floor(float x) { return InteractionManager.ActiveCamera.WorldToScreenPoint(new Vector3(x, 0f)); }

	static AudioLowPassFilter Filter(string name) { return new GameObject(name, typeof(AudioLowPassFilter)).GetComponent<AudioLowPassFilter>(); }

	/// <summary>
	/// Builds a 0.2-sized box at x that carries T and an AudioSource, and returns the T component.
	/// </summary>
	static T Trigger<T>(string name, float x) where T : Component
	{
		var trigger = GameScene.Add(name, x, 0f, 0.2f, typeof(T), typeof(AudioSource));
		trigger.transform.position = new Vector3(x, 0f, 1f);
		// A trigger collider lets the hero walk through the box instead of being blocked by it.
		trigger.GetComponent<BoxCollider2D>().isTrigger = true;
		return trigger.GetComponent<T>();
	}

	static bool Shown(string name) { return GameObject.Find(name).GetComponent<SpriteRenderer>().enabled; }

	/// <summary>
	/// Searches the source's list of played entries for a clip with this name, skipping entries
	/// whose clip is null.
	/// </summary>
	static bool Played(string source, string clip) { return GameScene.Get<AudioSource>(source).played.Any(p => p.clip != null && p.clip.name == clip); }

	[Fact]
	public void WalkingIntoThePubAndOutAgainSwitchesFiltersCoversCameraAndFlags()
	{
		// Declared outside the lambda so the assertions can read the filters after Start returns.
		AudioLowPassFilter phonograph = null, street = null;
		GameScene.Start(() =>
		{
			phonograph = Filter("Phonograph");
			street = Filter("Street");
			GameScene.Add("InteriorCoverTLCOG", -8f, 3f, 0.5f);
			GameScene.Add("ExteriorCoverTLCOG", -8f, 4f, 0.5f);
			// The entrance sits at x 1.5 and the exit at -1.5, so walking from 0 to 3 crosses only
			// the entrance, and walking back to -3 crosses only the exit.
			var entrance = Trigger<TriggerEntrance>("Entrance", 1.5f);
			entrance.phonograph = phonograph;
			entrance.outsideNoise = street;
			entrance.entranceAudioSource = entrance.GetComponent<AudioSource>();
			var exit = Trigger<TriggerExit>("Exit", -1.5f);
			exit.phonograph = phonograph;
			exit.outsideNoise = street;
		});
		var manager = GameScene.Manager;

		Assert.True(GameScene.WalkTo(3f));
		// Inside, the phonograph is open at 20000 and the street is muffled to 500; outside, the
		// values become 300 and 20000.
		Assert.Equal(20000f, phonograph.cutoffFrequency);
		Assert.Equal(500f, street.cutoffFrequency);
		Assert.True(manager.IsInsideThePub);
		Assert.False(manager.IsOutside);
		Assert.False(Shown("InteriorCoverTLCOG"));
		Assert.False(GameScene.Get<BoxCollider2D>("InteriorCoverTLCOG").enabled);
		Assert.True(Shown("ExteriorCoverTLCOG"));
		Assert.True(GameScene.Get<Camera>("Camera1").enabled);
		Assert.True(GameScene.Get<AudioSource>("Entrance").isPlaying);

		Assert.True(GameScene.WalkTo(-3f));
		Assert.Equal(300f, phonograph.cutoffFrequency);
		Assert.Equal(20000f, street.cutoffFrequency);
		Assert.False(manager.IsInsideThePub);
		Assert.True(manager.IsOutside);
		Assert.True(Shown("InteriorCoverTLCOG"));
		Assert.False(Shown("ExteriorCoverTLCOG"));
		Assert.True(GameScene.Get<Camera>("Camera0").enabled);
	}

	[Fact]
	public void ACoverTriggerActsOnlyFromItsSideWithItsCameraNoisesAndCovers()
	{
		AudioLowPassFilter street = null;
		GameScene.Start(() =>
		{
			street = Filter("Street");
			var chatter = new GameObject("Chatter", typeof(AudioSource)).GetComponent<AudioSource>();
			var interior = GameScene.Add("Interior", -8f, 3f, 0.5f);
			var exterior = GameScene.Add("Exterior", -8f, 4f, 0.5f);
			// Both doors share the same covers and noises, and only Door is marked as an entrance
			// on the next loop's follow-up line.
			foreach (var cover in new[] { Trigger<TriggerCover>("Door", 1.5f), Trigger<TriggerCover>("BackDoor", -1.5f) })
			{
				cover.interiorCoverObject = interior;
				cover.exteriorCoverObject = exterior;
				cover.interiorNoises = new[] { chatter };
				cover.exteriorNoise = street;
			}
			GameObject.Find("Door").GetComponent<TriggerCover>().isEntrance = true;
		});

		Assert.True(GameScene.WalkTo(3f));
		Assert.False(GameScene.Manager.IsOutside);
		Assert.True(GameScene.Get<Camera>("Camera2").enabled);
		Assert.True(GameScene.Get<AudioSource>("Chatter").isPlaying);
		Assert.Equal(500f, street.cutoffFrequency);
		Assert.False(Shown("Interior"));
		Assert.True(GameScene.Get<BoxCollider2D>("Exterior").enabled);

		// Going from 3 back to 0.5 crosses Door from the inside, and the test expects the hero to
		// stay inside because Door acts only from its own side.
		Assert.True(GameScene.WalkTo(0.5f));
		Assert.False(GameScene.Manager.IsOutside);

		Assert.True(GameScene.WalkTo(-3f));
		Assert.True(GameScene.Manager.IsOutside);
		Assert.True(GameScene.Get<Camera>("Camera0").enabled);
		Assert.False(GameScene.Get<AudioSource>("Chatter").isPlaying);
		Assert.Equal(20000f, street.cutoffFrequency);
		Assert.True(Shown("Interior"));
		Assert.False(Shown("Exterior"));
	}

	/// <summary>
	/// Car at (3,0,1) with a 3-sized Elevator area, a sound, a trigger and Up and Down handles as
	/// children; the handle colliders start disabled.
	/// </summary>
	static void BuildElevator()
	{
		var car = new GameObject("Elevator") { tag = "Elevator" };
		car.transform.position = new Vector3(3f, 0f, 1f);
		var area = GameScene.Add("ElevatorArea", 3f, 0f, 3f, typeof(Area));
		area.transform.parent = car.transform;
		area.transform.position = new Vector3(3f, 0f, 1f);
		area.layer = LayerMask.NameToLayer("Areas");
		area.GetComponent<Area>().areaName = CustomGlobalEnums.SpecialAreasEnum.Elevator;
		area.GetComponent<BoxCollider2D>().isTrigger = true;
		new GameObject("ElevatorSound", typeof(AudioSource)).transform.parent = car.transform;
		var trigger = Trigger<ElevatorTrigger>("ElevatorTrigger", 3f);
		trigger.transform.parent = car.transform;
		var handles = new[] { CustomGlobalEnums.DirectionsEnum.Up, CustomGlobalEnums.DirectionsEnum.Down }.Select((direction, i) =>
		{
			// Up gets i 0 and sits at y 0.5; Down gets i 1 and sits at y -0.5.
			var handle = GameScene.Add("Handle" + direction, 3.7f, 0.5f - i, 0.3f, typeof(ElevatorHandle));
			handle.transform.parent = car.transform;
			handle.GetComponent<BoxCollider2D>().enabled = false;
			handle.GetComponent<ElevatorHandle>().direction = direction;
			handle.GetComponent<ElevatorHandle>().isPositionRequired = false;
			return handle;
		}).ToArray();
		trigger.elevatorControllers = handles;
		var script = car.AddComponent<ElevatorScript>();
		// Index 0 is the top stop (y 3), 1 the middle and 2 the bottom (y -3); the car starts in
		// the middle.
		script.positions = new[] { new Vector3(3f, 3f, 1f), new Vector3(3f, 0f, 1f), new Vector3(3f, -3f, 1f) };
		script.currentPositionIndex = 1;
		script.conditionalObject = GameObject.Find("Player");
		script.dingAudio = new AudioClip { name = "ding" };
		script.slowingDownAudio = new AudioClip { name = "slowing" };
		new GameObject("PressFloor", typeof(SpriteRenderer)) { tag = "PressMachineFloor" };
	}

	[Fact]
	public void TheElevatorsHandlesWorkWhileTheHeroIsInTheCarWhichCarriesHimBetweenFloors()
	{
		GameScene.Start(BuildElevator);
		var car = GameScene.Get<ElevatorScript>("Elevator");
		var hero = GameScene.Hero;
		Assert.False(GameScene.Get<BoxCollider2D>("HandleDown").enabled);

		// Walking to x 3 puts the hero in the car, which the test expects to enable the handles.
		Assert.True(GameScene.WalkTo(3f));
		Assert.True(GameScene.Get<BoxCollider2D>("HandleDown").enabled);

		Player.Click(GameScene.At("HandleDown"));
		Player.Frame();
		Assert.True(car.isMoving());
		Assert.True(GameScene.Get<AudioSource>("ElevatorSound").isPlaying);
		// A floor click while the car moves must not pull the hero out, because he still has to
		// arrive with the car at the bottom.
		Player.Click(Floor(1f));
		Assert.True(GameScene.WaitFor(() => !car.isMoving()));
		Assert.Equal(3f, hero.transform.position.x, 2);
		Assert.Equal(-3.18f, hero.transform.position.y, 3);
		Assert.Equal(2, car.currentPositionIndex);
		Assert.True(Played("ElevatorSound", "slowing"));
		Assert.True(Played("ElevatorSound", "ding"));
		// At the bottom stop the press-floor sprite is hidden, and it is shown again once the car
		// heads up.
		Assert.False(GameObject.Find("PressFloor").GetComponent<SpriteRenderer>().enabled);

		Player.Click(GameScene.At("HandleDown"));
		Player.Frame();
		Assert.True(GameScene.Shows("The bottom floor. Down is not an option."));
		// Waits past the refusal message before the next handle click.
		Player.Wait(4.1f);
		Player.Click(GameScene.At("HandleUp"));
		Player.Frame();
		Assert.True(GameObject.Find("PressFloor").GetComponent<SpriteRenderer>().enabled);
		Assert.True(GameScene.WaitFor(() => !car.isMoving()));
		Assert.Equal(1, car.currentPositionIndex);

		Assert.True(GameScene.WalkTo(0f));
		Assert.False(GameScene.Get<BoxCollider2D>("HandleDown").enabled);
	}

	[Fact]
	public void TheElevatorStaysWithinItsFloors()
	{
		GameScene.Start(BuildElevator);
		var car = GameScene.Get<ElevatorScript>("Elevator");

		// Indices 5 and -2 lie outside 0..2, and the test expects neither to start the car.
		car.setMoveToPosition(5);
		car.setMoveToPosition(-2);
		Assert.False(car.isMoving());

		car.MoveDown();
		Assert.True(car.isMovingDown());
		car.MoveDown();
		car.MoveUp();
		Assert.False(car.isMoving());

		// Putting the car on the top stop makes HandleUp refuse with a message instead of moving.
		car.currentPositionIndex = 0;
		GameScene.Get<ElevatorHandle>("HandleUp").Use();
		Player.Frame();
		Assert.True(GameScene.Shows("This is the top. It won't go any higher."));
		Assert.False(car.isMoving());
	}
}

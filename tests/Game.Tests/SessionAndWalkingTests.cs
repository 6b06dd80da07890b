/*
 * Session and movement tests. The first test stores saved global variables in PlayerPrefs before
 * the scene starts, then checks that they are restored, that a click dismisses the splash, and
 * what the Escape, R and quit buttons do. The rest click the screen and check where the hero
 * walks, his animator state and footsteps, and the cases where he must not move.
 */
using System.IO;
using System.Text.Json;
using DialoguerCore.Advanced;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SessionAndWalkingTests
{
	[Fact]
	public void ASessionStartsBehindTheSplashRestoresTheSavedGlobalsAndAnswersItsKeys()
	{
		GameScene.Start(() =>
		{
			// Loads the default globals, sets TipsGivenTotal to 3 and saves them under the state
			// key, so a value of 3 after start proves the state was restored.
			var saved = JsonSerializer.Deserialize<AdvancedDialoguerVariables>(File.ReadAllText("Assets/DialoguerOutput/Resources/GlobalVariables.json"));
			saved.Floats[Variables.TipsGivenTotal].Value = 3;
			PlayerPrefs.SetString("serialized_global_variable_state", JsonSerializer.Serialize(saved));
			new GameObject("Floor", typeof(SpriteRenderer)) { tag = "PressMachineFloor" };
		}, false);

		Assert.Equal(3, Dialoguer.GetGlobalFloat(Variables.TipsGivenTotal));
		Assert.False(GameObject.Find("Floor").GetComponent<SpriteRenderer>().enabled);
		Assert.False(GameScene.Manager.InteractionAllowed);
		// Interaction stays off until the splash is clicked away.
		Player.Click(GameScene.At("Player"));
		Assert.Null(GameObject.FindGameObjectWithTag("SplashScreen"));
		Assert.True(GameScene.Manager.InteractionAllowed);

		var window = GameScene.Get<GuiManager>("GameManager").confirmationWindow;
		Player.Key(KeyCode.Escape);
		// Escape shows the confirmation window at full alpha, and it blocks raycasts; QuitNo hides
		// it again.
		Assert.Equal(1f, window.alpha);
		Assert.True(window.blocksRaycasts);
		Player.Click(GameScene.At("QuitNo"));
		Assert.Equal(0f, window.alpha);

		var coin = GameObject.Find("Coin");
		Player.Key(KeyCode.R);
		// After R reloads the scene, the old coin reference is destroyed while a fresh Coin
		// exists, and the pub stays active with no exception logged.
		Assert.True(coin == null);
		Assert.NotNull(GameObject.Find("Coin"));
		Assert.Equal(PubScene.Name, SceneManager.GetActiveScene().name);
		Assert.Equal(0f, GameScene.Get<GuiManager>("GameManager").confirmationWindow.alpha);
		Assert.DoesNotContain("Exception", GameScene.Log.ToString());

		Player.Key(KeyCode.Escape);
		Player.Click(GameScene.At("QuitYes"));
		Assert.Equal("CallToAction", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ClickingOnTheFloorWalksTheHeroThereWithWalkAndIdleStatesAndAFootstep()
	{
		GameScene.Start();
		var hero = GameScene.Hero;
		var animator = hero.GetComponent<Animator>();
		// Gets the world target for the screen point, so arrival can be checked by exact x.
		var target = hero.setTargetPosition(new Vector3(1300f, 540f));

		Player.Click(new Vector2(1300f, 540f));
		// State 2 means walking and 0 means idle; the idle animation faces the direction of the
		// last walk.
		Assert.Equal(2, animator.GetInteger("state"));
		Assert.True(GameScene.WaitFor(() => hero.transform.position.x == target.x));
		Player.Frame();

		Assert.Equal(0, animator.GetInteger("state"));
		Assert.Equal(Animator.StringToHash("ProtagonistIdleBreathRight"), animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
		Assert.Contains(hero.GetComponent<AudioSource>().played, p => p.clip != null && p.clip.name == "StepLeftOutside");
		Assert.True(GameScene.WalkTo(0f));
		Assert.Equal(Animator.StringToHash("ProtagonistIdleBreathLeft"), animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
	}

	[Fact]
	public void ABlocksColliderStopsTheWalk()
	{
		// A 0.2 wall on the Blocks layer at x 1 should stop the hero between 0.3 and 0.45 and
		// leave him idle.
		GameScene.Start(() => GameScene.Add("Wall", 1f, 0f, 0.2f).layer = LayerMask.NameToLayer("Blocks"));
		var hero = GameScene.Hero;

		Player.Click(new Vector2(1500f, 540f));
		Player.Wait(3f);

		Assert.InRange(hero.transform.position.x, 0.3f, 0.45f);
		Assert.Equal(0, hero.GetComponent<Animator>().GetInteger("state"));
	}

	[Fact]
	public void AClickInTheHubOrWhileMovementIsObstructedDoesNotWalk()
	{
		GameScene.Start();
		var hero = GameScene.Hero;

		// A click at y 50 is in the hub, so the hero stays at x 0.
		Player.Click(new Vector2(1500f, 50f));
		Player.Wait(1f);
		Assert.Equal(0f, hero.transform.position.x);

		var bartender = GameObject.Find("Bartender").GetComponent<Animator>();
		// Once movement is obstructed with the bartender set as the triggered object, a floor
		// click does not walk, and the bartender's state 3 is reset to 0.
		bartender.SetInteger(Animator.StringToHash("state"), 3);
		GameScene.Manager.IsMovementObstructed = true;
		GameScene.Manager.SetMovementTriggeredObject(GameObject.Find("Bartender"));
		Player.Click(new Vector2(1500f, 540f));
		Player.Wait(1f);
		Assert.Equal(0f, hero.transform.position.x);
		Assert.Equal(0, bartender.GetInteger("state"));
	}
}

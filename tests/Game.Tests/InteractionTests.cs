/*
 * Checks clicks on scene objects. A right click makes the hero remark where he stands, while a
 * left click walks him over and uses the object. Noticing objects, pickables, talkables,
 * concealments and the camera object each react in their own way. Extra objects are added in the
 * Start callback so they exist once the scene is built. Checks look at the labels shown, the
 * hero's x, the camera and Dialoguer globals.
 */
using UnityEngine;
using Xunit;

public class InteractionTests
{
	[Fact]
	public void ARightClickMakesTheHeroRemarkWithoutWalking()
	{
		GameScene.Start();

		// Button 1 is the right click: the remark shows on the next frame, the hero stays at x 0,
		// and the line is still up 3.5 s later.
		Player.Click(GameScene.At("Poster"), 1);
		Player.Frame();

		Assert.True(GameScene.Shows("A faded poster."));
		Assert.Equal(0f, GameScene.Hero.transform.position.x);
		Player.Wait(3.5f);
		Assert.True(GameScene.Shows("A faded poster."));
	}

	[Fact]
	public void TheNoticingObjectsSetTheirGlobalsWhenDescribed()
	{
		GameScene.Start(() =>
		{
			// Each added object gets a remark so that a right click has a line to say; TipJar
			// already exists in the scene.
			GameScene.Add("Spoon", -1f, 0f, 0.3f, typeof(BohemianSpoonObject)).GetComponent<ClickableObject>().rightClickText = "A spoon.";
			GameScene.Add("Vending", -2f, 0f, 0.5f, typeof(VendingMachineObject), typeof(Animator), typeof(AudioSource)).GetComponent<ClickableObject>().rightClickText = "A machine.";
			GameScene.Add("Press", 1f, 0f, 0.5f, typeof(PressMachineObject), typeof(Animator), typeof(AudioSource)).GetComponent<ClickableObject>().rightClickText = "A press.";
		});

		foreach (var name in new[] { "Spoon", "Vending", "Press", "TipJar" })
		{
			// Each object is right-clicked and its remark allowed to run out before the next.
			// Describing sets each Noticed flag, but not SpoonClicked.
			Player.Click(GameScene.At(name), 1);
			Player.Wait(4.1f);
		}

		Assert.True(Dialoguer.GetGlobalBoolean(Variables.SpoonNoticed));
		Assert.False(Dialoguer.GetGlobalBoolean(Variables.SpoonClicked));
		Assert.True(Dialoguer.GetGlobalBoolean(Variables.VendingMachineNoticed));
		Assert.True(Dialoguer.GetGlobalBoolean(Variables.PressNoticed));
		Assert.True(Dialoguer.GetGlobalBoolean(Variables.TipJarNoticed));
	}

	[Fact]
	public void ALeftClickWalksTheHeroToTheObjectWhichHeUsesWithItsZoomUntilTheRemarkEnds()
	{
		// With the poster's zoom turned on, a left click walks the hero to x -3 and locks
		// interaction. The camera zooms in (z above -4) and then back out (z below -5.3).
		GameScene.Start(() => GameObject.Find("Poster").GetComponent<ObservableObject>().triggersZoom = true);
		var camera = GameObject.Find("Camera0").transform;

		Player.Click(GameScene.At("Poster"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("A band nobody remembers. Great hair, though.")));

		Assert.Equal(-3f, GameScene.Hero.transform.position.x);
		Assert.False(GameScene.Manager.InteractionAllowed);
		Assert.True(GameScene.WaitFor(() => camera.position.z > -4f));
		Assert.True(GameScene.WaitFor(() => camera.position.z < -5.3f));
	}

	[Fact]
	public void APickableGoesToTheInventoryOrRunsItsRoutineThroughItsOwner()
	{
		GameScene.Start(() =>
		{
			// The flyer has a dialogue routine and the bartender as owner. Clicking it runs that
			// routine through the owner instead of adding the flyer to the inventory, unlike the
			// plain coin.
			var flyer = GameScene.Add("Flyer", 1f, 0f, 0.3f, typeof(PickableObject)).GetComponent<PickableObject>();
			flyer.itemID = Items.Flyer;
			flyer.dialogueRoutine = "TipJarEmpty";
			flyer.owner = GameScene.Get<TalkableObject>("Bartender");
		});

		Player.Click(GameScene.At("Coin"));
		Assert.True(GameScene.WaitFor(() => GameScene.Inventory.checkIfItemAllreadyExist(Items.Coin)));
		Player.Frame();
		// One frame later the picked-up coin's world object can no longer be found.
		Assert.True(GameObject.Find("Coin") == null);

		Player.Click(GameScene.At("Flyer"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("Empty. Tips are welcome, friend.")));
		Assert.False(GameScene.Inventory.checkIfItemAllreadyExist(Items.Flyer));
	}

	[Fact]
	public void ABusyTalkableIgnoresClicks()
	{
		GameScene.Start();
		// While isBusy is set, the hero still walks to x 5, but no line appears and interaction
		// stays allowed.
		GameScene.Get<TalkableObject>("Bartender").isBusy = true;

		Player.Click(GameScene.At("Bartender"));
		Player.Wait(6f);

		Assert.Equal(5f, GameScene.Hero.transform.position.x);
		Assert.True(GameScene.Manager.InteractionAllowed);
		Assert.Empty(Player.Labels());
	}

	[Fact]
	public void AConcealmentRevealsItsObjectWithTheBeforeTextThenSaysTheAfterText()
	{
		GameScene.Start(() =>
		{
			// The key starts hidden with its collider off; the rug holds it as its concealed
			// object.
			var key = GameScene.Add("Key", -1f, -0.5f, 0.2f, typeof(PickableObject));
			key.GetComponent<PickableObject>().itemID = Items.PressKey;
			key.GetComponent<SpriteRenderer>().enabled = false;
			key.GetComponent<BoxCollider2D>().enabled = false;
			var rug = GameScene.Add("Rug", -1f, -0.6f, 0.6f, typeof(ConcealementObject)).GetComponent<ConcealementObject>();
			// With isPositionRequired false, the click acts without a walk, so the result is
			// visible one frame later.
			rug.isPositionRequired = false;
			rug.concealedObject = key;
			rug.leftClickTextBefore = "Something under the rug!";
			rug.leftClickTextAfter = "Just a rug now.";
			rug.rightClickText = "A dusty rug.";
		});

		// The first left click enables the key's collider and says the before text. A later click
		// says the after text, and the right click gives the rug's own remark.
		Player.Click(GameScene.At("Rug"));
		Player.Frame();
		Assert.True(GameScene.Shows("Something under the rug!"));
		Assert.True(GameObject.Find("Key").GetComponent<BoxCollider2D>().enabled);

		Player.Wait(4.1f);
		Player.Click(GameScene.At("Rug"));
		Player.Frame();
		Assert.True(GameScene.Shows("Just a rug now."));

		Player.Wait(4.1f);
		Player.Click(GameScene.At("Rug"), 1);
		Player.Frame();
		Assert.True(GameScene.Shows("A dusty rug."));
	}

	[Fact]
	public void ACameraObjectRunsItsDialogue()
	{
		GameScene.Start(() =>
		{
			// The camera object's leftClickText holds a dialogue name rather than a line, and
			// clicking runs that dialogue.
			var camera = GameScene.Add("SecurityCamera", 0.5f, 1f, 0.3f, typeof(SelpheyCameraObject)).GetComponent<SelpheyCameraObject>();
			camera.isPositionRequired = false;
			camera.leftClickText = "VendingMachineEmpty";
		});

		Player.Click(GameScene.At("SecurityCamera"));
		Player.Frame();

		Assert.True(GameScene.Shows("Sold out."));
	}
}

/*
 * Checks talking, the inventory, item drops and the camera the way a player would use them. Each
 * test starts the scene through GameScene, then clicks, drags, presses keys and runs frames
 * through Player and EngineHost. It then asserts on the labels shown, on object state and on
 * Dialoguer globals. Each test begins with GameScene.Start, which resets the engine host and
 * clears the skip and drag flags, so no test relies on state left by another. Fixed waits between
 * steps let the previous line or walk finish before the next check.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogueAndInventoryTests
{
	/// <summary>
	/// Projects through whichever camera InteractionManager treats as active, so screen positions
	/// stay right after that camera has moved, zoomed or been switched.
	/// </summary>
	static Vector3 ScreenPoint(Vector3 world)
	{
		return InteractionManager.ActiveCamera.WorldToScreenPoint(world);
	}

	[Fact]
	public void TalkingToTheBartenderTakesAChoiceByClickShowsHisLinesOverHimAndSendsTheMessages()
	{
		GameScene.Start();
		var hero = GameScene.Hero;
		// The coin is put in the inventory first so that it can be dragged while the menu is open.
		GameScene.Inventory.PickUpItem(Items.Coin, null);

		// Clicking the bartender opens a menu: both choices show, and interaction stays locked for
		// as long as it is up.
		Player.Click(GameScene.At("Bartender"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("Nothing, thanks.")));
		Assert.True(GameScene.Shows("A Columna Libre, please."));
		Assert.False(GameScene.Manager.InteractionAllowed);
		// A drag from the coin slot to the poster while the menu is open; the checks after the
		// next click show the menu was still there to choose from.
		Player.Drag(GameScene.At("coin"), GameScene.At("Poster"));

		// The row at height 180 is the drink order: the other choice disappears and the chosen
		// text stays as the hero's spoken line.
		Player.Click(new Vector2(100f, 180f));
		Assert.False(GameScene.Shows("Nothing, thanks."));
		Assert.True(GameScene.Shows("A Columna Libre, please."));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("Coming right up.")));
		// Last takes the newest label with that text. Its horizontal centre must equal, to one
		// decimal place, the screen x of world point (5, 1.5), so the bubble is centred over that
		// spot.
		var bubble = EngineHost.Labels.Last(l => l.text == "Coming right up.");
		Assert.Equal(ScreenPoint(new Vector3(5f, 1.5f)).x, bubble.rect.x + bubble.rect.width / 2, 1);

		// A click during the line moves the talk on. The hero stands at x 5, the line is gone, the
		// bottle cap sprite is on and BartenderIsServing is set.
		Player.Click(new Vector2(300f, 600f));
		Player.Wait(0.5f);
		Assert.Equal(5f, hero.transform.position.x);
		Assert.False(GameScene.Shows("Coming right up."));
		Assert.True(GameScene.Get<SpriteRenderer>("BottleCap").enabled);
		Assert.True(Dialoguer.GetGlobalBoolean(Variables.BartenderIsServing));

		// Serving continues without input until 'Enjoy.' shows with the drink sprite enabled. One
		// more click ends the talk and gives interaction back, which WalkTo then confirms by
		// moving the hero.
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("Enjoy.")));
		Assert.True(GameScene.Get<SpriteRenderer>("ColumnaLibre").enabled);
		Player.Click(new Vector2(300f, 50f));
		Player.Wait(0.5f);
		Assert.True(GameScene.Manager.InteractionAllowed);
		Assert.True(GameScene.WalkTo(4f));

		// The cap that appeared during the talk can now be picked up and reaches the inventory.
		Player.Click(GameScene.At("BottleCap"));
		Assert.True(GameScene.WaitFor(() => GameScene.Inventory.checkIfItemAllreadyExist(Items.BottleCap)));
	}

	[Fact]
	public void InventoryItemsShowTheirNameOnHoverSpeakOnClicksSplitWithTheKeyHeldAndSizeTheirCover()
	{
		GameScene.Start();
		var inventory = GameScene.Inventory;
		// Two pickups of the same item stack into a single slot with a value of 2, not two slots.
		inventory.PickUpItem(Items.Coin, null);
		inventory.PickUpItem(Items.Coin, null);
		Player.Frame();
		Assert.Equal(2, inventory.ItemsInInventory.Single().itemValue);

		var slot = GameScene.At("coin");
		// Holding the mouse over the slot for two frames writes the item's name into the GuiText
		// label and tints the slot's first child red.
		EngineHost.MoveMouse(slot.x, slot.y);
		Player.Frame();
		Player.Frame();
		Assert.Equal("coin", GameObject.FindGameObjectWithTag("GuiText").GetComponent<Text>().text);
		Assert.Equal(Color.red, GameObject.Find("coin").transform.GetChild(0).GetComponent<Image>().color);

		// Button 1 is the right click: the hero plays the clip named 'coin' and describes the
		// item. After that line's time runs out, a left click gives a different remark.
		Player.Click(slot, 1);
		Player.Frame();
		Assert.Contains(GameScene.Hero.GetComponent<AudioSource>().played, p => p.clip != null && p.clip.name == "coin");
		Assert.True(GameScene.Shows("A coin. Real, as far as I can tell."));
		Player.Wait(4.1f);
		Player.Click(slot);
		Player.Frame();
		Assert.True(GameScene.Shows("Heads. Or tails. Still one coin."));
		Player.Wait(4.1f);

		// With left shift held, a click on the stack of 2 splits it into two slots of 1. The frame
		// after the press lets the key count as held when the click comes.
		EngineHost.PressKey(KeyCode.LeftShift);
		Player.Frame();
		Player.Click(slot);
		EngineHost.ReleaseKey(KeyCode.LeftShift);
		Assert.Equal(new[] { 1, 1 }, inventory.ItemsInInventory.Select(i => i.itemValue));

		// Changing slotSize while running resizes SlotCover on the next frame. Nothing during the
		// whole run may have logged an exception.
		inventory.slotSize = 80;
		Player.Frame();
		Assert.Equal(new Vector2(80f, 80f), ((RectTransform)GameObject.Find("SlotCover").transform).sizeDelta);
		Assert.DoesNotContain("Exception", GameScene.Log.ToString());
	}

	[Fact]
	public void AnItemDraggedOntoTheTipJarIsCarriedThereAndReceived()
	{
		GameScene.Start();
		GameScene.Inventory.PickUpItem(Items.Coin, null);
		Player.Frame();

		// The drag ends at once, but the hand-over comes later. The hero walks to x 4.2 and the
		// jar answers before the coin leaves the inventory.
		Player.Drag(GameScene.At("coin"), GameScene.At("TipJar"));
		Assert.False(GameScene.Manager.IsItemDragged);
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("Much obliged!")));
		Assert.Equal(4.2f, GameScene.Hero.transform.position.x);

		Assert.True(GameScene.WaitFor(() => !GameScene.Inventory.checkIfItemAllreadyExist(Items.Coin)));
		// The hand-over leaves one tip counted. The received item is recorded as 'Coin', while the
		// slot itself is found as 'coin'.
		Assert.Equal(1, Dialoguer.GetGlobalFloat(Variables.TipsGivenTotal));
		Assert.Equal("Coin", Dialoguer.GetGlobalString(Variables.ReceivedItem));
	}

	[Fact]
	public void AnItemDroppedOnTheHeroSaysItsRemarkAndOnNothingANegativeLine()
	{
		// Both private static line pools of DialogueHelper are read by reflection, so any line
		// from either pool is accepted, whichever one gets picked.
		var negativeLines = (string[])typeof(DialogueHelper).GetField("NegativeActionLines", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		var easterEggLines = (string[])typeof(DialogueHelper).GetField("NegativeActionEasterEggLines", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		GameScene.Start();
		GameScene.Inventory.PickUpItem(Items.Coin, null);
		Player.Frame();

		// Dropping the coin on the hero gives the same remark that a left click on the coin gives.
		Player.Drag(GameScene.At("coin"), GameScene.At("Player"));
		Player.Frame();
		Assert.True(GameScene.Shows("Heads. Or tails. Still one coin."));
		Player.Wait(4.1f);

		// A drop at a screen point with no target gives one of the negative lines, and the hero
		// stays at x 0 instead of walking.
		Player.Drag(GameScene.At("coin"), new Vector2(700f, 900f));
		Player.Frame();
		Assert.Contains(Player.Labels(), l => negativeLines.Contains(l) || easterEggLines.Contains(l));
		Player.Wait(1f);
		Assert.Equal(0f, GameScene.Hero.transform.position.x);
	}

	[Fact]
	public void TheCameraFollowsTheHeroZoomsInAnAreaSwitchesAndAnswersItsKeys()
	{
		// The callback runs while the scene is built, so the Booth area exists from the first
		// frame. It sits on the Areas layer, is marked as the Pub area and asks for a zoom.
		GameScene.Start(() =>
		{
			var booth = GameScene.Add("Booth", 3f, 0f, 2f, typeof(Area));
			booth.transform.position = new Vector3(3f, 0f, 1f);
			booth.layer = LayerMask.NameToLayer("Areas");
			booth.GetComponent<Area>().areaName = CustomGlobalEnums.SpecialAreasEnum.Pub;
			booth.GetComponent<Area>().triggersZoom = true;
		});
		var camera = GameObject.Find("Camera0");
		var controls = camera.GetComponent<CameraKeyboardControls>();

		// Walking into the area zooms in, raising z above -4.7, while x follows the hero to
		// between 2.7 and 3.
		Player.Click(ScreenPoint(new Vector3(3f, 0f)));
		Assert.True(GameScene.WaitFor(() => camera.transform.position.z > -4.7f));
		Assert.InRange(camera.transform.position.x, 2.7f, 3f);
		Assert.True(GameScene.WalkTo(2.5f));

		// Walking back out undoes the zoom, bringing z below -5.3.
		Player.Click(ScreenPoint(new Vector3(0f, 0f)));
		Assert.True(GameScene.WaitFor(() => camera.transform.position.z < -5.3f));

		// After O and K, the speed coefficient must be 19.5 and the field of view 59.8 to three
		// decimals.
		Player.Key(KeyCode.O);
		Player.Key(KeyCode.K);
		Assert.Equal(19.5f, controls.cameraSpeedCoeficient);
		Assert.Equal(59.8f, camera.GetComponent<Camera>().fieldOfView, 3);
		// After a 3 s wait, holding D for half a second must move the camera right by more than
		// 0.2.
		Player.Wait(3f);
		var x = camera.transform.position.x;
		EngineHost.PressKey(KeyCode.D);
		Player.Wait(0.5f);
		EngineHost.ReleaseKey(KeyCode.D);
		Assert.True(camera.transform.position.x > x + 0.2f);

		// Selecting camera 1 disables camera 0 and enables camera 1 and its audio listener. Camera
		// 1 takes over camera 0's position, and the D key then moves it in the same way.
		GameScene.Get<CameraFollowObject>("CameraManager").SelectCamera(1);
		Assert.False(camera.GetComponent<Camera>().enabled);
		Assert.True(GameScene.Get<Camera>("Camera1").enabled);
		Assert.True(GameScene.Get<AudioListener>("Camera1").enabled);
		Assert.Equal(camera.transform.position, GameObject.Find("Camera1").transform.position);
		Player.Wait(3f);
		x = GameObject.Find("Camera1").transform.position.x;
		EngineHost.PressKey(KeyCode.D);
		Player.Wait(0.5f);
		EngineHost.ReleaseKey(KeyCode.D);
		Assert.True(GameObject.Find("Camera1").transform.position.x > x + 0.2f);
	}
}

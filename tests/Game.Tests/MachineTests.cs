/*
 * Drives the vending machine and the press through their states, and checks the spoon, the
 * phonograph, the smoke and the hover highlight. A machine's work is finished by playing its
 * closing animation state, VendingMachineAfter or PressAfter, on its Animator and running a frame.
 * Tests then read MachineState or State together with the Animator's state integer, audio and
 * Dialoguer globals. Some tests set a state and call Use, ApplyItem, Fill or Engage directly to
 * check one reaction on its own.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MachineTests
{
	/// <summary>
	/// Adds a machine whose dropped item is a hidden, unclickable bag at z -0.2, and names the
	/// dialogue it runs on receiving an item; used as a Start callback.
	/// </summary>
	static void BuildVendingMachine()
	{
		var bag = GameScene.Add("Bag", -2f, -0.8f, 0.3f, typeof(PickableObject));
		bag.GetComponent<PickableObject>().itemID = Items.BagOfSugabytes;
		bag.GetComponent<SpriteRenderer>().enabled = false;
		bag.GetComponent<BoxCollider2D>().enabled = false;
		bag.transform.position = new Vector3(-2f, -0.8f, -0.2f);
		var machine = GameScene.Add("VendingMachine", -2f, 0f, 1f, typeof(VendingMachineObject), typeof(Animator), typeof(AudioSource));
		machine.GetComponent<VendingMachineObject>().bagOfSugabytes = bag;
		machine.GetComponent<VendingMachineObject>().dialogueReceiveItem = "VendingMachineReceive";
	}

	[Fact]
	public void TheVendingMachineTakesACoinWorksDropsTheBagAndTheBagIsTaken()
	{
		GameScene.Start(BuildVendingMachine);
		var machine = GameScene.Get<VendingMachineObject>("VendingMachine");

		// The first left click describes the machine and sets VendingMachineNoticed.
		Player.Click(GameScene.At("VendingMachine"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("A vending machine. It wants a coin.")));
		Assert.True(Dialoguer.GetGlobalBoolean(Variables.VendingMachineNoticed));
		Player.Wait(4.1f);

		// The coin is picked up from the scene and dragged onto the machine. It leaves the
		// inventory, and the machine goes Working with Animator state 1 and its sound playing.
		// Movement is blocked and the VendingMachineState global becomes 1.
		Player.Click(GameScene.At("Coin"));
		Assert.True(GameScene.WaitFor(() => GameScene.Inventory.checkIfItemAllreadyExist(Items.Coin)));
		Player.Frame();
		Player.Drag(GameScene.At("coin"), GameScene.At("VendingMachine"));
		Assert.True(GameScene.WaitFor(() => machine.MachineState == VendingMachineObject.VendingMachineState.Working));
		Assert.False(GameScene.Inventory.checkIfItemAllreadyExist(Items.Coin));
		Assert.Equal(1, GameScene.Get<Animator>("VendingMachine").GetInteger("state"));
		Assert.True(GameScene.Get<AudioSource>("VendingMachine").isPlaying);
		Assert.True(GameScene.Manager.IsMovementObstructed);
		Assert.Equal(1, Dialoguer.GetGlobalFloat(Variables.VendingMachineState));

		// Finishing the animation puts the machine in FullTrey on the next frame, shows the bag
		// with a line and frees movement.
		GameScene.Get<Animator>("VendingMachine").Play("VendingMachineAfter");
		Player.Frame();
		Assert.Equal(VendingMachineObject.VendingMachineState.FullTrey, machine.MachineState);
		Assert.True(GameScene.Get<SpriteRenderer>("Bag").enabled);
		Assert.True(GameScene.Shows("There is a bag in the tray!"));
		Assert.False(GameScene.Manager.IsMovementObstructed);
		Player.Wait(4.1f);

		// Clicking the full machine hands the bag over. The machine becomes Empty,
		// HaveBagOfSugabytes is set and the bag object is gone a frame later.
		Player.Click(GameScene.At("VendingMachine"));
		Assert.True(GameScene.WaitFor(() => GameScene.Inventory.checkIfItemAllreadyExist(Items.BagOfSugabytes)));
		Assert.Equal(VendingMachineObject.VendingMachineState.Empty, machine.MachineState);
		Assert.True(GameScene.WaitFor(() => Dialoguer.GetGlobalBoolean(Variables.HaveBagOfSugabytes)));
		Player.Frame();
		Assert.True(GameObject.Find("Bag") == null);
	}

	[Theory]
	[InlineData(VendingMachineObject.VendingMachineState.Empty, "Sold out.")]
	[InlineData(VendingMachineObject.VendingMachineState.Working, "It's busy rattling.")]
	public void TheVendingMachineSaysItsStateAndRefusesItemsWhileWorking(VendingMachineObject.VendingMachineState state, string line)
	{
		GameScene.Start(BuildVendingMachine);
		var machine = GameScene.Get<VendingMachineObject>("VendingMachine");
		// With the state forced, Use says that state's line. An offered coin then gets the same
		// line from a Working machine, and a refusal from an Empty one.
		machine.MachineState = state;

		machine.Use();
		Player.Frame();
		Assert.True(GameScene.Shows(line));
		Player.Wait(4.1f);

		GameScene.Inventory.PickUpItem(Items.Coin, null);
		Player.Frame();
		// ApplyItem takes the slot's ItemOnObject, found by the slot name 'coin'.
		machine.ApplyItem(GameObject.Find("coin").GetComponent<ItemOnObject>());
		Player.Frame();
		Assert.True(GameScene.Shows(state == VendingMachineObject.VendingMachineState.Working ? line : "It isn't ready for another coin."));
	}

	[Fact]
	public void TheVendingMachineTurnsAnyOtherItemDown()
	{
		GameScene.Start(BuildVendingMachine);
		var machine = GameScene.Get<VendingMachineObject>("VendingMachine");
		GameScene.Inventory.PickUpItem(Items.Spoon, null);
		Player.Frame();

		// Any item other than a coin is turned down and the machine stays Idle, yet 'Spoon' is
		// still recorded as the received item.
		machine.ApplyItem(GameObject.Find("spoon").GetComponent<ItemOnObject>());
		Player.Frame();

		Assert.True(GameScene.Shows("The slot only takes coins."));
		Assert.Equal("Spoon", Dialoguer.GetGlobalString(Variables.ReceivedItem));
		Assert.Equal(VendingMachineObject.VendingMachineState.Idle, machine.MachineState);
	}

	[Fact]
	public void ThePressIsLearnedOfFilledWithABottleCapRunAndGivesTheSquishedCap()
	{
		GameScene.Start();
		var press = GameScene.Get<PressMachineObject>("Press");
		var animator = GameScene.Get<Animator>("Press");
		var inventory = GameScene.Inventory;
		// One spoon and two caps: the second cap is for trying to fill a press that is already
		// filled.
		inventory.PickUpItem(Items.Spoon, null);
		inventory.PickUpItem(Items.BottleCap, null);
		inventory.PickUpItem(Items.BottleCap, null);

		// Choosing the press question on the bartender's menu (the row at 120) sets
		// PapansPressMentioned and leaves the press Off.
		GameScene.Choose("Bartender", "What's that press for?", 120f);
		Assert.True(Dialoguer.GetGlobalBoolean(Variables.PapansPressMentioned));
		Assert.Equal(PressMachineObject.PressMachineState.Off, press.State);
		// The spoon is refused with its line and the state stays Off; this wait allows 15 s
		// instead of 10.
		Player.Drag(GameScene.At("spoon"), GameScene.At("Press"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("That won't fit in the press."), 15f));
		Assert.True(GameScene.WaitFor(() => GameScene.Manager.InteractionAllowed));
		Assert.Equal(PressMachineObject.PressMachineState.Off, press.State);

		// A cap goes in: the state becomes OffFilled, the cap stack drops from 2 to 1 and the
		// spoon stays. A second cap is refused without the fill line and remains in the inventory.
		Player.Drag(GameScene.At("bottle cap"), GameScene.At("Press"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("In goes the cap.")));
		Assert.True(GameScene.WaitFor(() => press.State == PressMachineObject.PressMachineState.OffFilled));
		Assert.Equal(1, inventory.ItemsInInventory.Single(i => i.itemID == Items.BottleCap).itemValue);
		Assert.True(inventory.checkIfItemAllreadyExist(Items.Spoon));
		Assert.True(GameScene.WaitFor(() => GameScene.Manager.InteractionAllowed));
		Player.Drag(GameScene.At("bottle cap"), GameScene.At("Press"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("The press can't take a cap right now.")));
		Assert.False(GameScene.Shows("In goes the cap."));
		Assert.True(inventory.checkIfItemAllreadyExist(Items.BottleCap));
		Assert.True(GameScene.WaitFor(() => GameScene.Manager.InteractionAllowed));

		// Clicking the filled press brings up a menu. Taking the row at 120 reaches WorkingFilled,
		// with Animator state 1 and its sound playing.
		Player.Click(GameScene.At("Press"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("Leave it be.")));
		Assert.True(Dialoguer.GetGlobalBoolean(Variables.PressNoticed));
		Player.Click(new Vector2(100f, 120f));
		Assert.True(GameScene.WaitFor(() => press.State == PressMachineObject.PressMachineState.WorkingFilled));
		Assert.Equal(1, animator.GetInteger("state"));
		Assert.True(GameScene.Get<AudioSource>("Press").isPlaying);

		// While the press works, clicks on it and on the poster do nothing. Interaction stays
		// locked, no menu returns and the hero stays at x -5.
		Player.Click(GameScene.At("Press"));
		Player.Click(GameScene.At("Poster"));
		Player.Wait(1f);
		Assert.False(GameScene.Manager.InteractionAllowed);
		Assert.False(GameScene.Shows("Leave it be."));
		Assert.Equal(-5f, GameScene.Hero.transform.position.x);

		// Finishing the animation returns the press to Idle with Animator state 0. The squished
		// cap is given with its line and HaveSquishedCapTails, and the hero does not move
		// afterwards.
		animator.Play("PressAfter");
		Player.Frame();
		Assert.Equal(PressMachineObject.PressMachineState.Idle, press.State);
		Assert.Equal(0, animator.GetInteger("state"));
		Assert.True(GameScene.Shows("The cap came out squashed flat. I'll keep it."));
		Assert.True(GameScene.WaitFor(() => Dialoguer.GetGlobalBoolean(Variables.HaveSquishedCapTails)));
		Assert.True(GameScene.WaitFor(() => GameScene.Manager.InteractionAllowed));
		Player.Wait(1f);
		Assert.Equal(-5f, GameScene.Hero.transform.position.x);
	}

	[Theory]
	[InlineData(PressMachineObject.PressMachineState.Idle, PressMachineObject.PressMachineState.Filled, PressMachineObject.PressMachineState.WorkingFilled)]
	[InlineData(PressMachineObject.PressMachineState.Unknown, PressMachineObject.PressMachineState.Unknown, PressMachineObject.PressMachineState.WorkingEmpty)]
	public void ThePressTakesACapOnlyWhenOffOrIdleAndRunsFilledOnlyWithOne(PressMachineObject.PressMachineState state, PressMachineObject.PressMachineState afterFill, PressMachineObject.PressMachineState afterEngage)
	{
		GameScene.Start();
		var press = GameScene.Get<PressMachineObject>("Press");
		// From Idle, Fill takes the cap and reaches Filled, and Engage then runs WorkingFilled.
		// From Unknown, Fill changes nothing and Engage runs WorkingEmpty. Only the filled run
		// gives the squished cap.
		press.State = state;
		GameScene.Inventory.PickUpItem(Items.BottleCap, null);

		press.Fill();
		Assert.Equal(afterFill, press.State);
		// afterFill equals state only when Fill was refused, which is exactly when the cap is
		// still in the inventory.
		Assert.Equal(afterFill == state, GameScene.Inventory.checkIfItemAllreadyExist(Items.BottleCap));
		press.Engage();
		Assert.Equal(afterEngage, press.State);
		Assert.False(GameScene.Manager.InteractionAllowed);

		GameScene.Get<Animator>("Press").Play("PressAfter");
		Player.Frame();
		Assert.Equal(afterEngage == PressMachineObject.PressMachineState.WorkingFilled, GameScene.Shows("The cap came out squashed flat. I'll keep it."));
	}

	[Fact]
	public void ThePressIsAMysteryUntilItHasBeenMentioned()
	{
		GameScene.Start();

		// Before the press is mentioned, a click gives only the puzzled remark, offers no lever
		// line and leaves the press Unknown.
		Player.Click(GameScene.At("Press"));

		Assert.True(GameScene.WaitFor(() => GameScene.Shows("Some sort of press. No idea how it works.")));
		Assert.False(GameScene.Shows("Pull the lever."));
		Assert.Equal(PressMachineObject.PressMachineState.Unknown, GameScene.Get<PressMachineObject>("Press").State);
	}

	[Fact]
	public void TheSpoonIsNoticedAndClickedAndItsOwnerTalksWithHisZoom()
	{
		GameScene.Start(() =>
		{
			var spoon = GameScene.Add("Spoon", -1f, -0.5f, 0.3f, typeof(BohemianSpoonObject)).GetComponent<BohemianSpoonObject>();
			var owner = GameObject.Find("Bartender").GetComponent<TalkableObject>();
			spoon.owner = owner;
			owner.triggersZoom = true;
		});
		var camera = GameObject.Find("Camera0");

		// A left click on the spoon sets both spoon flags and passes the talk to its owner, who
		// speaks and, with triggersZoom on, zooms the camera in.
		Player.Click(GameScene.At("Spoon"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("A Columna Libre, please.")));

		Assert.True(Dialoguer.GetGlobalBoolean(Variables.SpoonNoticed));
		Assert.True(Dialoguer.GetGlobalBoolean(Variables.SpoonClicked));
		Assert.True(GameScene.WaitFor(() => camera.transform.position.z > -4f));
	}

	[Fact]
	public void ThePhonographTheSmokeAndTheHoverHighlightKeepTheRoomAlive()
	{
		GameScene.Start(() =>
		{
			// A phonograph at volume 0.713, a smoke emitter blowing right at speed 2, and one 4 by
			// 1 puff child at y 2.
			var phonograph = new GameObject("Phonograph", typeof(PhonographController), typeof(AudioSource));
			phonograph.GetComponent<AudioSource>().volume = 0.713f;
			var smoke = new GameObject("Smoke", typeof(Smoke));
			smoke.GetComponent<Smoke>().direction = CustomGlobalEnums.DirectionsEnum.Right;
			smoke.GetComponent<Smoke>().speed = 2f;
			var puff = new GameObject("Puff", typeof(SpriteRenderer));
			puff.GetComponent<SpriteRenderer>().size = new Vector2(4f, 1f);
			puff.transform.parent = smoke.transform;
			puff.transform.position = new Vector3(0f, 2f);
		});
		var hero = GameScene.Hero.transform;
		var volume = GameScene.Get<AudioSource>("Phonograph");

		// Moving the hero up 0.05 per frame for 30 frames, 1.5 in all, must bring the volume down
		// from 0.713 into 0.4 to 0.5.
		for (int frame = 0; frame < 30; frame++)
		{
			hero.position += new Vector3(0f, 0.05f);
			Player.Frame();
		}
		Assert.InRange(volume.volume, 0.4f, 0.5f);

		var smoke = GameObject.Find("Smoke").transform;
		Player.Wait(1f);
		// After 1 s the smoke has more than two children, all named from Puff. After 8 s more,
		// some of those are gone and new ones exist, with the count between 3 and the earlier
		// count plus one.
		var pieces = smoke.Cast<Transform>().Select(t => t.name).ToList();
		Assert.True(pieces.Count > 2);
		Assert.All(pieces, name => Assert.StartsWith("Puff", name));
		Player.Wait(8f);
		Assert.InRange(smoke.childCount, 3, pieces.Count + 1);
		Assert.Contains(pieces, name => GameObject.Find(name) == null);
		Assert.Contains(smoke.Cast<Transform>(), t => !pieces.Contains(t.name));

		var poster = GameScene.At("Poster");
		var sprite = GameScene.Get<SpriteRenderer>("Poster");
		// rest is the colour before any hover. Highlighted means red up by more than 0.5, blue up
		// by more than 0.05 and green unchanged.
		var rest = sprite.color;
		System.Func<bool> highlighted = () => sprite.color.r > rest.r + 0.5f && sprite.color.b > rest.b + 0.05f && sprite.color.g == rest.g;
		System.Func<bool> atRest = () => Mathf.Abs(sprite.color.r - rest.r) < 0.01f && Mathf.Abs(sprite.color.b - rest.b) < 0.01f && sprite.color.g == rest.g;
		// Hovering shows 'poster' and the highlight, which is gone 0.1 s after leaving. A second
		// hover still shows it after 2.5 s. Leaving again returns the colour to rest within 3 s,
		// with GuiText set to a single space.
		EngineHost.MoveMouse(poster.x, poster.y);
		Player.Wait(0.5f);
		Assert.Equal("poster", GameObject.FindGameObjectWithTag("GuiText").GetComponent<Text>().text);
		Assert.True(highlighted());
		EngineHost.MoveMouse(100f, 900f);
		Player.Wait(0.1f);
		Assert.False(highlighted());
		EngineHost.MoveMouse(poster.x, poster.y);
		Player.Wait(2.5f);
		Assert.True(highlighted());
		EngineHost.MoveMouse(100f, 900f);
		Assert.True(GameScene.WaitFor(atRest, 3f));
		Assert.Equal(" ", GameObject.FindGameObjectWithTag("GuiText").GetComponent<Text>().text);
	}
}

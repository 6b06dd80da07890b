/*
 * Scenario tests for the bar scene. Each test first calls GameScene.Start, then drives the scene
 * with dialogue choices, clicks, drags, waits and single frames from Player, and checks the
 * bartender's animator, the Dialoguer globals, the tip jar's state, the inventory, the sounds
 * played and the labels drawn. The bartender's animation states are reached by calling
 * Animator.Play and then running a frame. The theory tests call the jar's TakeMoney, GiveMoney and
 * OpenJarAndTakeMoney directly, so each state change is checked without dialogue.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BarTests
{
	/// <summary>
	/// True when the named object's AudioSource recorded a play of a clip with this name; plays
	/// without a clip are skipped.
	/// </summary>
	static bool Played(string source, string clip) { return GameScene.Get<AudioSource>(source).played.Any(p => p.clip != null && p.clip.name == clip); }

	/// <summary>
	/// Choosing this line distracts the bartender, with BartenderDistracted set and animator state
	/// 3, so the other tests use it to make him look away.
	/// </summary>
	const string Cellar = "Anything good down in the cellar?";

	[Fact]
	public void TheDistractedBartenderRisesToTheCaseThatHeFindsAndTakesTheJarBack()
	{
		GameScene.Start();
		var bartender = GameObject.Find("Bartender");
		var barman = bartender.GetComponent<BartenderObject>();
		var animator = bartender.GetComponent<Animator>();
		var inventory = GameScene.Inventory;

		GameScene.Choose("Bartender", Cellar, 150f);
		Assert.True(Dialoguer.GetGlobalBoolean(Variables.BartenderDistracted));
		Assert.Equal(3, animator.GetInteger("state"));
		Player.Click(GameScene.At("Bartender"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("He's down in the cellar.")));
		Assert.False(GameScene.Shows(Cellar));
		Player.Wait(2.1f);
		animator.Play("BartenderRising");
		// Play only records the state hash in the stub animator, so a frame must run before the
		// game's scripts can react to it.
		Player.Frame();
		Assert.False(barman.IsDistracted);
		Assert.Equal(2, Dialoguer.GetGlobalFloat(Variables.BartenderRisingCase));
		Assert.True(GameScene.Shows("Keep your hands off my tips."));
		Player.Wait(3.1f);
		// The rising case is 2 while his line shows and returns to 0 once the 3.1 seconds have
		// passed.
		Assert.Equal(0, Dialoguer.GetGlobalFloat(Variables.BartenderRisingCase));

		GameScene.Choose("Bartender", Cellar, 150f);
		Player.Click(GameScene.At("TipJar"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("It's tighly shut, I'll pick it up.")));
		Assert.True(inventory.checkIfItemAllreadyExist(Items.TipJar));
		Assert.False(GameScene.Get<SpriteRenderer>("TipJar").enabled);
		// While he is away with the jar taken, movement stays obstructed until the jar is back on
		// the counter.
		Assert.True(GameScene.Manager.IsMovementObstructed);
		animator.Play("BartenderRising");
		Player.Frame();
		Assert.True(GameScene.Shows("Hey! That jar stays on my counter."));
		// His protest replaces the pickup line rather than showing alongside it.
		Assert.False(GameScene.Shows("It's tighly shut, I'll pick it up."));
		Assert.True(GameScene.WaitFor(() => !inventory.checkIfItemAllreadyExist(Items.TipJar)));
		Assert.True(GameScene.Get<SpriteRenderer>("TipJar").enabled);
		Assert.False(GameScene.Manager.IsMovementObstructed);
	}

	[Fact]
	public void TheBartenderServesTheDrinkThroughHisAnimationStatesWithTheirSoundsAndProps()
	{
		GameScene.Start();
		var barman = GameScene.Get<BartenderObject>("Bartender");
		Assert.False(GameScene.Get<SpriteRenderer>("BottleCap").enabled);
		Assert.False(GameScene.Get<BoxCollider2D>("ColumnaLibre").enabled);

		GameScene.Choose("Bartender", "A Columna Libre, please.", 180f);
		Assert.True(GameScene.WaitFor(() => !Dialoguer.GetGlobalBoolean(Variables.BartenderIsServing)));
		Assert.True(GameScene.Get<SpriteRenderer>("BottleCap").enabled);
		Assert.True(GameScene.Get<Animator>("BottleCap").GetBool("pop"));
		Assert.True(Played("Bartender", "OpeningCoalaCola"));
		// The clip is compared by reference through Object's ==, and the volume scale must equal
		// 0.6f exactly.
		Assert.Contains(GameScene.Get<AudioSource>("Bartender").played, p => p.clip == barman.preparingColumnaLibre && p.volumeScale == 0.6f);
		Assert.True(Played("Bartender", "ServingColumnaLibre"));
		Assert.True(GameScene.Get<BoxCollider2D>("ColumnaLibre").enabled);
		Assert.True(GameScene.Get<Animator>("ColumnaLibre").GetBool("slide"));

		Player.Click(GameScene.At("Bartender"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("Nothing, thanks.")));
		// After serving, the order line is gone from his options and only the refusal remains.
		Assert.False(GameScene.Shows("A Columna Libre, please."));
	}

	[Fact]
	public void TheSealedJarOpensToTheSpoonOnlyWhileTheBartenderLooksAwayAndTheSpoonIsRenamed()
	{
		GameScene.Start();
		var jar = GameScene.Get<TipJarPickableObject>("TipJar");
		var inventory = GameScene.Inventory;
		inventory.PickUpItem(Items.Spoon, null);
		Player.Frame();

		Player.Drag(GameScene.At("spoon"), GameScene.At("TipJar"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("Not while he's watching.")));
		Assert.True(GameScene.WaitFor(() => GameScene.Manager.InteractionAllowed));
		Player.Click(GameScene.At("TipJar"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("Please don't touch that!")));
		Assert.False(inventory.checkIfItemAllreadyExist(Items.TipJar));
		// The jar starts in SealedCoin, which the last test confirms too.
		Assert.Equal(TipJarPickableObject.TipJarState.SealedCoin, jar.State);
		Player.Wait(4.1f);

		GameScene.Choose("Bartender", Cellar, 150f);
		Player.Drag(GameScene.At("spoon"), GameScene.At("TipJar"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("The spoon makes a fine jar opener.")));
		Assert.True(GameScene.WaitFor(() => inventory.checkIfItemAllreadyExist(Items.Coin)));
		Assert.Equal(TipJarPickableObject.TipJarState.Empty, jar.State);
		// The Empty state reads as 0 in the TipJarState dialogue global.
		Assert.Equal(0, Dialoguer.GetGlobalFloat(Variables.TipJarState));
		Assert.Equal("jar opener", inventory.GetItemObjectById(Items.Spoon).itemName);
		Player.Frame();
		// The rename must reach both the inventory's item and the spoon object's ItemOnObject
		// after one frame.
		Assert.Equal("jar opener", GameObject.Find("spoon").GetComponent<ItemOnObject>().item.itemName);

		Assert.True(GameScene.WaitFor(() => GameScene.Manager.InteractionAllowed));
		Player.Drag(GameScene.At("spoon"), GameScene.At("TipJar"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("It's open already, no need for the spoon.")));
		Assert.True(GameScene.WaitFor(() => GameScene.Manager.InteractionAllowed));
		// A single coin of value 1 shows that the repeated drag took nothing more.
		Assert.Equal(1, inventory.ItemsInInventory.Single(i => i.itemID == Items.Coin).itemValue);
	}

	[Fact]
	public void TheSpoonAlsoOpensTheJarSealedWithBothCoins()
	{
		GameScene.Start();
		var jar = GameScene.Get<TipJarPickableObject>("TipJar");
		// Opening this pair with the spoon takes the real coin and leaves the fake one, so the
		// state becomes FakeCoin.
		jar.State = TipJarPickableObject.TipJarState.SealedBothCoins;
		GameScene.Inventory.PickUpItem(Items.Spoon, null);

		GameScene.Choose("Bartender", Cellar, 150f);
		Player.Drag(GameScene.At("spoon"), GameScene.At("TipJar"));

		Assert.True(GameScene.WaitFor(() => jar.State == TipJarPickableObject.TipJarState.FakeCoin));
		Assert.True(GameScene.Inventory.checkIfItemAllreadyExist(Items.Coin));
	}

	[Fact]
	public void TheOpenJarOffersItsCoinsByStateAndTheEmptyJarIsTheBartendersLine()
	{
		GameScene.Start();
		var jar = GameScene.Get<TipJarPickableObject>("TipJar");
		jar.State = TipJarPickableObject.TipJarState.Coin;
		GameScene.Choose("Bartender", Cellar, 150f);

		Player.Click(GameScene.At("TipJar"));
		Assert.True(GameScene.WaitFor(() => GameScene.Shows("Take the coin.")));
		// In state Coin only the plain coin is offered, not the odd-looking one.
		Assert.False(GameScene.Shows("Take the odd-looking coin."));
		Player.Click(new Vector2(100f, 120f));
		Assert.True(GameScene.WaitFor(() => GameScene.Inventory.checkIfItemAllreadyExist(Items.Coin)));
		Assert.Equal(TipJarPickableObject.TipJarState.Empty, jar.State);

		Assert.True(GameScene.WaitFor(() => GameScene.Manager.InteractionAllowed));
		Player.Click(GameScene.At("TipJar"));
		Player.Frame();
		var line = EngineHost.Labels.Last(l => l.text == "Empty. Tips are welcome, friend.");
		// The empty-jar line must be centred horizontally on the screen point of world (5, 1.5, 0)
		// through the active camera, equal to one decimal place.
		Assert.Equal(InteractionManager.ActiveCamera.WorldToScreenPoint(new Vector3(5f, 1.5f)).x, line.rect.x + line.rect.width / 2, 1);
	}

	/// <summary>Taken: the item ids that land in the inventory (3 the coin, 13 the fake one).</summary>
	[Theory]
	[InlineData("Coin", TipJarPickableObject.TipJarState.BothCoins, TipJarPickableObject.TipJarState.FakeCoin, new[] { 3 })]
	[InlineData("Coin", TipJarPickableObject.TipJarState.Coin, TipJarPickableObject.TipJarState.Empty, new[] { 3 })]
	[InlineData("Coin", TipJarPickableObject.TipJarState.SealedCoin, TipJarPickableObject.TipJarState.SealedCoin, new int[0])]
	[InlineData("FakeCoin", TipJarPickableObject.TipJarState.BothCoins, TipJarPickableObject.TipJarState.Coin, new[] { 13 })]
	[InlineData("FakeCoin", TipJarPickableObject.TipJarState.FakeCoin, TipJarPickableObject.TipJarState.Empty, new[] { 13 })]
	[InlineData("Both", TipJarPickableObject.TipJarState.BothCoins, TipJarPickableObject.TipJarState.Empty, new[] { 3, 13 })]
	[InlineData("Both", TipJarPickableObject.TipJarState.Coin, TipJarPickableObject.TipJarState.Coin, new int[0])]
	public void TakingMoneyFollowsTheJarsState(string money, TipJarPickableObject.TipJarState before, TipJarPickableObject.TipJarState after, int[] taken)
	{
		// The rows give the rules. A sealed jar yields nothing. Asking for a kind the jar lacks
		// leaves it unchanged. "Both" works only from BothCoins, which then becomes Empty and
		// yields ids 3 and 13.
		GameScene.Start();
		var jar = GameScene.Get<TipJarPickableObject>("TipJar");
		jar.State = before;

		jar.TakeMoney(money);

		Assert.Equal(after, jar.State);
		// Ids are compared in sorted order, so the order of pickup does not matter; an empty row
		// means the inventory stays empty.
		Assert.Equal(taken.OrderBy(i => i), GameScene.Inventory.ItemsInInventory.Select(i => i.itemID).OrderBy(i => i));
	}

	/// <summary>
	/// A given coin joins what the jar holds: Empty plus Coin gives Coin, FakeCoin plus Coin gives
	/// BothCoins, and SealedCoin plus FakeCoin gives SealedBothCoins. "Button" changes nothing.
	/// </summary>
	[Theory]
	[InlineData("Coin", TipJarPickableObject.TipJarState.Empty, TipJarPickableObject.TipJarState.Coin)]
	[InlineData("Coin", TipJarPickableObject.TipJarState.FakeCoin, TipJarPickableObject.TipJarState.BothCoins)]
	[InlineData("FakeCoin", TipJarPickableObject.TipJarState.Empty, TipJarPickableObject.TipJarState.FakeCoin)]
	[InlineData("FakeCoin", TipJarPickableObject.TipJarState.SealedCoin, TipJarPickableObject.TipJarState.SealedBothCoins)]
	[InlineData("Button", TipJarPickableObject.TipJarState.Empty, TipJarPickableObject.TipJarState.Empty)]
	public void GivingMoneyFollowsTheJarsStateAndCountsEveryCoin(string money, TipJarPickableObject.TipJarState before, TipJarPickableObject.TipJarState after)
	{
		GameScene.Start();
		var jar = GameScene.Get<TipJarPickableObject>("TipJar");
		jar.State = before;
		// Both coins are held first, so the last two asserts show that only the coin named leaves
		// the inventory.
		GameScene.Inventory.PickUpItem(Items.Coin, null);
		GameScene.Inventory.PickUpItem(Items.FakeCoin, null);

		jar.GiveMoney(money);

		Assert.Equal(after, jar.State);
		// The total counts one for either coin and stays 0 for a button.
		Assert.Equal(money == "Button" ? 0 : 1, Dialoguer.GetGlobalFloat(Variables.TipsGivenTotal));
		Assert.Equal(money != "Coin", GameScene.Inventory.checkIfItemAllreadyExist(Items.Coin));
		Assert.Equal(money != "FakeCoin", GameScene.Inventory.checkIfItemAllreadyExist(Items.FakeCoin));
	}

	[Fact]
	public void OpeningTheJarForTheFakeCoinTakesItOnlyFromTheSealedPair()
	{
		GameScene.Start();
		var jar = GameScene.Get<TipJarPickableObject>("TipJar");

		// From the starting SealedCoin jar, asking for the fake coin changes nothing and takes
		// nothing.
		jar.OpenJarAndTakeMoney("FakeCoin");
		Assert.Equal(TipJarPickableObject.TipJarState.SealedCoin, jar.State);
		Assert.Empty(GameScene.Inventory.ItemsInInventory);

		jar.State = TipJarPickableObject.TipJarState.SealedBothCoins;
		// From SealedBothCoins the fake coin comes out, leaving the jar open with the real coin.
		jar.OpenJarAndTakeMoney("FakeCoin");
		Assert.Equal(TipJarPickableObject.TipJarState.Coin, jar.State);
		Assert.True(GameScene.Inventory.checkIfItemAllreadyExist(Items.FakeCoin));
	}
}

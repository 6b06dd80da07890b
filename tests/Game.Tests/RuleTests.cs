/*
 * Tests of repeated-dialogue rules and inventory stacking. Say starts a named conversation,
 * advances one frame, and returns the single label then on screen. The dialogue tests check that
 * quick repeats lead to easter-egg lines. The inventory tests check stacking, removal, slot
 * contents and whether the world object is taken.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RuleTests
{
	static string Say(string name)
	{
		InteractionManager.FindDialogueRepository().StartConversation(name);
		Player.Frame();
		return Player.Labels().Single();
	}

	[Fact]
	public void ATextItemSaysItsLinesInTurnAndAnEasterEggAfterQuickRepeatsUntilAPause()
	{
		GameScene.Start();
		string a = "A vending machine. It wants a coin.", b = "Sugabytes, one coin a bag.", egg = "I could stare at it all day. Or pay it.";

		var lines = Enumerable.Range(0, 8).Select(i => Say("VendingMachineIdle")).ToArray();
		// Two lines alternate, and the seventh quick call gives the egg before the cycle restarts
		// at a.
		Assert.Equal(new[] { a, b, a, b, a, b, egg, a }, lines);

		Say("VendingMachineIdle");
		// A 12.5 s pause resets the repeat count, so six more calls do not end on the egg.
		Player.Wait(12.5f);
		Assert.NotEqual(egg, Enumerable.Range(0, 6).Select(i => Say("VendingMachineIdle")).Last());
	}

	[Fact]
	public void NegativeLinesTurnToAnEasterEggAfterFiveQuickOnes()
	{
		// Reads the private egg list by reflection, then draws up to seven lines and stops on the
		// first egg, so the measured run starts from a fresh count.
		var eggs = (string[])typeof(DialogueHelper).GetField("NegativeActionEasterEggLines", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		for (int i = 0; i < 7 && !eggs.Contains(DialogueHelper.GetNegativeActionLine()); i++) { }

		var lines = Enumerable.Range(0, 6).Select(i => DialogueHelper.GetNegativeActionLine()).ToArray();

		Assert.DoesNotContain(lines.Take(5), eggs.Contains);
		Assert.Contains(lines[5], eggs);
	}

	[Fact]
	public void AStackableInventoryStacksAPickedItemSplitsOnRequestAndRemovesOneAtATime()
	{
		GameScene.Start();
		var inventory = GameScene.Inventory;

		inventory.PickUpItem(Items.Coin, null);
		inventory.PickUpItem(Items.Coin, GameObject.Find("Coin"));
		inventory.addItemToInventory(Items.Coin, 5);
		// The two picks stack into one entry of 2, while addItemToInventory with 5 makes a
		// separate entry.
		Assert.Equal(new[] { 2, 5 }, inventory.ItemsInInventory.Select(i => i.itemValue));

		inventory.RemoveItem(Items.Coin);
		inventory.RemoveItem(Items.Coin);
		// Removing a Spoon that is not held leaves the list as it was.
		inventory.RemoveItem(Items.Spoon);
		Player.Frame();
		Assert.Equal(new[] { 5 }, inventory.ItemsInInventory.Select(i => i.itemValue));
		Assert.Single(GameObject.Find("Slots").transform.Cast<Transform>(), slot => slot.childCount > 0);
		// Unity's == reports a destroyed object as null, which is how a picked-up world coin shows
		// here.
		Assert.True(GameObject.Find("Coin") == null);

		// The slot shows the new name, so it refers to the same item object that the lookup
		// returned.
		inventory.GetItemObjectById(Items.Coin).itemName = "shiny coin";
		Assert.NotNull(GameObject.Find("Slots").GetComponentsInChildren<ItemOnObject>().Single(o => o.item.itemName == "shiny coin"));
	}

	[Fact]
	public void AFullOrUnstackableInventoryLeavesTheWorldObjectWhereItIs()
	{
		GameScene.Start();
		var inventory = GameScene.Inventory;
		inventory.stackable = false;

		// Fills every slot with unstacked coins before offering the world coin.
		for (int i = 0; i < inventory.width * inventory.height; i++)
		{
			inventory.PickUpItem(Items.Coin, null);
		}
		inventory.PickUpItem(Items.Coin, GameObject.Find("Coin"));
		Player.Frame();

		Assert.Equal(inventory.width * inventory.height, inventory.ItemsInInventory.Count);
		Assert.All(inventory.ItemsInInventory, item => Assert.Equal(1, item.itemValue));
		Assert.NotNull(GameObject.Find("Coin"));
	}
}

/*
 * Models a tip jar whose contents move through TipJarState, and mirrors each change made through
 * State into a Dialoguer global float. Use acts on the state and on whether the bartender is
 * distracted: an empty jar starts a conversation, an open one offers a coin, and a sealed one is
 * picked up. TakeMoney, GiveMoney and OpenJarAndTakeMoney take case-insensitive money names and
 * move coins between the jar and the inventory.
 */
using UnityEngine;
using System;

public class TipJarPickableObject : ClickableObject, IClickable, IReceivable
{
    public BartenderObject bartender;

    public string dialogueEmptyJar = "TipJarEmpty";
    public string dialogueTakeCoin = "TipJarTakeCoin";
    public string dialoguePickUpJar = "It's tighly shut, I'll pick it up.";

    private Inventory inventory;
    /// <summary>
    /// Inventory id of the jar itself, used to check, add and remove it; distinct from the coin
    /// items it holds.
    /// </summary>
    private static readonly int itemId = Items.TipJar;
    private TipJarState state;

    public string jarOpenerName = "jar opener";
    public string jarOpenerDescritpion = "This is actually a jar opener.";

    /// <summary>
    /// The setter writes the enum's numeric value as a float, e.g. BothCoins becomes 4 and
    /// SealedBothCoins 5; reading just returns the field.
    /// </summary>
    public TipJarState State
    {
        get { return state; }
        set
        {
            state = value;
            Dialoguer.SetGlobalFloat(Variables.TipJarState, (float)value);
        }
    }

    public enum TipJarState
    {
        Empty,
        SealedCoin,
        Coin,
        FakeCoin,
        BothCoins,
        SealedBothCoins,
    }

    private void Start()
    {
        inventory = InteractionManager.FindInventory();
        interactionManager = InteractionManager.FindInteractionManager();
        dialogueRepository = InteractionManager.FindDialogueRepository();
        // Assigns the backing field rather than State, so no Dialoguer float is written at startup
        // and that global keeps its prior value until the first change.
        state = TipJarState.SealedCoin;
    }

    public void Use(string name = null)
    {
        Dialoguer.SetGlobalBoolean(Variables.TipJarNoticed, true);

        if (State == TipJarState.Empty)
        {
            dialogueRepository.StartConversation(dialogueEmptyJar, this.gameObject, bartender.GetComponent<TalkableObject>(), false);
        }
        else
        {
            if (bartender.IsDistracted)
            {
                // Coin, FakeCoin and BothCoins are open and offer taking a coin; the two sealed
                // states lead to picking up the whole jar.
                if (State != TipJarState.SealedCoin && State != TipJarState.SealedBothCoins)
                {
                    dialogueRepository.StartConversation(dialogueTakeCoin, this.gameObject, null, false);
                }
                else
                {
                    dialogueRepository.StartConversation(dialoguePickUpJar, null, null, false);
                    
                    PickUpJar();
                }
            }
            else
            {
                // With the bartender watching, no conversation starts and no state changes; only
                // the exclamation is shown.
                bartender.ShowExclamation(null, null);
            }
        }
    }

    public void PickUpJar()
    {
        // Guards against adding the jar twice; a second call while it is held does nothing,
        // including the movement flags.
        if (!inventory.checkIfItemAllreadyExist(itemId))
        {
            inventory.addItemToInventory(itemId, this.gameObject);
            Hidden(true);

            // Movement obstruction is tied to the bartender here and cleared again at the end of
            // OpenJarAndTakeMoney.
            interactionManager.SetMovementTriggeredObject(bartender.gameObject);
            interactionManager.IsMovementObstructed = true;
        }
    }

    /// <summary>
    /// Because the class re-implements IClickable, this public method reaches the interface call.
    /// Only a null name falls back to rightClickText; an empty string is passed through.
    /// </summary>
    public new void Describe(string name = null)
    {
        Dialoguer.SetGlobalBoolean(Variables.TipJarNoticed, true);
        dialogueRepository.StartConversation(name ?? rightClickText, this.gameObject, bartender.GetComponent<TalkableObject>(), true);
    }

    public void TakeMoney(string money)
    {
        // Null, empty or "Coin" in any case takes the real coin: BothCoins leaves FakeCoin, Coin
        // leaves Empty, and sealed or other states change nothing.
        if (string.IsNullOrEmpty(money) || string.Equals(money, "Coin", StringComparison.OrdinalIgnoreCase))
        {
            if (State == TipJarState.BothCoins)
            {
                inventory.PickUpItem(Items.Coin, null);
                State = TipJarState.FakeCoin;
            }
            else
            {
                if (State == TipJarState.Coin)
                {
                    inventory.PickUpItem(Items.Coin, null);
                    State = TipJarState.Empty;
                }
            }
        }
        else
        {
            // Takes the fake coin: BothCoins leaves Coin, FakeCoin leaves Empty.
            if (string.Equals(money, "FakeCoin", StringComparison.OrdinalIgnoreCase))
            {
                if (State == TipJarState.BothCoins)
                {
                    inventory.PickUpItem(Items.FakeCoin, null);
                    State = TipJarState.Coin;
                }
                else
                {
                    if (State == TipJarState.FakeCoin)
                    {
                        inventory.PickUpItem(Items.FakeCoin, null);
                        State = TipJarState.Empty;
                    }
                }
            }
            else
            {
                if (string.Equals(money, "Both", StringComparison.OrdinalIgnoreCase))
                {
                    if (State == TipJarState.BothCoins)
                    {
                        inventory.PickUpItem(Items.FakeCoin, null);
                        inventory.PickUpItem(Items.Coin, null);
                        State = TipJarState.Empty;
                    }
                }
                else
                {
                    if (string.Equals(money, "Random", StringComparison.OrdinalIgnoreCase))
                    {
                        if (State == TipJarState.BothCoins)
                        {
                            // Range with int arguments excludes the upper bound, so number is 0 or
                            // 1; 0 takes the real coin, 1 the fake one.
                            var number = UnityEngine.Random.Range(0, 2);

                            if (number == 0)
                            {
                                inventory.PickUpItem(Items.Coin, null);
                                State = TipJarState.FakeCoin;
                            }
                            else
                            {
                                inventory.PickUpItem(Items.FakeCoin, null);
                                State = TipJarState.Coin;
                            }
                        }
                    }
                }
            }
        }
    }

    public void GiveMoney(string money)
    {
        // The coin is removed and TipsGivenTotal raised by one whatever the state; only Empty,
        // Coin and FakeCoin change state. Any other string, null included, does nothing.
        if (string.Equals(money, "Coin", StringComparison.OrdinalIgnoreCase))
        {
            inventory.RemoveItem(Items.Coin);
            Dialoguer.SetGlobalFloat(Variables.TipsGivenTotal, Dialoguer.GetGlobalFloat(Variables.TipsGivenTotal) + 1);

            if (State == TipJarState.Empty)
            {
                State = TipJarState.Coin;
            }
            else
            {
                if (State == TipJarState.Coin || State == TipJarState.FakeCoin)
                {
                    State = TipJarState.BothCoins;
                }
            }
        }
        else
        {
            // Same as the coin branch, but a fake coin can also go into a SealedCoin jar, making
            // it SealedBothCoins, written as 5.
            if (string.Equals(money, "FakeCoin", StringComparison.OrdinalIgnoreCase))
            {
                Dialoguer.SetGlobalFloat(Variables.TipsGivenTotal, Dialoguer.GetGlobalFloat(Variables.TipsGivenTotal) + 1);

                inventory.RemoveItem(Items.FakeCoin);

                if (State == TipJarState.Empty)
                {
                    State = TipJarState.FakeCoin;
                }
                else
                {
                    if (State == TipJarState.Coin || State == TipJarState.FakeCoin)
                    {
                        State = TipJarState.BothCoins;
                    }
                    else
                    {
                        if (State == TipJarState.SealedCoin)
                        {
                            State = TipJarState.SealedBothCoins;
                        }
                    }
                }
            }
        }
    }

    public void OpenJarAndTakeMoney(string money = null)
    {
        // Null, empty or "Coin" always puts a coin in the inventory; SealedBothCoins then leaves
        // FakeCoin and every other state becomes Empty.
        if (string.IsNullOrEmpty(money) || string.Equals(money, "Coin", StringComparison.OrdinalIgnoreCase))
        {
            inventory.PickUpItem(Items.Coin, null);
            if (State == TipJarState.SealedBothCoins)
            {
                State = TipJarState.FakeCoin;
            }
            else
            {
                State = TipJarState.Empty;
            }
        }
        else
        {
            // The fake coin, both and random choices only act on SealedBothCoins; otherwise
            // nothing is taken, though the jar is still returned below.
            if (string.Equals(money, "FakeCoin", StringComparison.OrdinalIgnoreCase))
            {
                if (State == TipJarState.SealedBothCoins)
                {
                    inventory.PickUpItem(Items.FakeCoin, null);
                    State = TipJarState.Coin;
                }
            }
            else
            {
                if (string.Equals(money, "Both", StringComparison.OrdinalIgnoreCase))
                {
                    if (State == TipJarState.SealedBothCoins)
                    {
                        inventory.PickUpItem(Items.Coin, null);
                        inventory.PickUpItem(Items.FakeCoin, null);
                        State = TipJarState.Empty;
                    }
                }
                else
                {
                    if (string.Equals(money, "Random", StringComparison.OrdinalIgnoreCase))
                    {
                        if (State == TipJarState.SealedBothCoins)
                        {
                            // As in TakeMoney, 0 or 1: e.g. 1 takes the fake coin and sets Coin,
                            // writing 2 to the Dialoguer float.
                            var number = UnityEngine.Random.Range(0, 2);

                            if (number == 0)
                            {
                                inventory.PickUpItem(Items.Coin, null);
                                State = TipJarState.FakeCoin;
                            }
                            else
                            {
                                inventory.PickUpItem(Items.FakeCoin, null);
                                State = TipJarState.Coin;
                            }
                        }
                    }
                }
            }
        }

        // Runs for every money value: the jar leaves the inventory, reappears, and movement is no
        // longer obstructed.
        inventory.RemoveItem(itemId);
        Hidden(false);

        interactionManager.IsMovementObstructed = false;
        // If the spoon is held, its name and description are replaced with the jar opener texts;
        // otherwise nothing is renamed.
        var spoon = inventory.GetItemObjectById(Items.Spoon);
        if (spoon != null)
        {
            spoon.itemName = jarOpenerName;
            spoon.itemDescription = jarOpenerDescritpion;
        }
    }

    public void ApplyItem(ItemOnObject itemOnObject)
    {
        Dialoguer.SetGlobalBoolean(Variables.TipJarNoticed, true);
        // A conversation starts only for a non-null item when the jar's dialogueReceiveItem or the
        // item's applyItemDialogue is set; otherwise the fixed NegativeActionLines conversation
        // plays.
        if (itemOnObject != null &&
            (!string.IsNullOrEmpty(itemOnObject.item.applyItemDialogue) || !string.IsNullOrEmpty(dialogueReceiveItem)))
        {
            string conversation;

            // dialogueReceiveItem wins over the item's own dialogue; the item identifier is stored
            // for it in the ReceivedItem global string.
            if (!string.IsNullOrEmpty(dialogueReceiveItem))
            {
                Dialoguer.SetGlobalString(Variables.ReceivedItem, itemOnObject.item.identifier);
                conversation = dialogueReceiveItem;
            }
            else
            {
                // name is this component's GameObject name, stored in the ItemApplicant global
                // string before the item's dialogue starts.
                Dialoguer.SetGlobalString(Variables.ItemApplicant, this.name);
                conversation = itemOnObject.item.applyItemDialogue;
            }

            var talk = bartender.GetComponent<TalkableObject>();

            dialogueRepository.StartConversation(conversation, this.gameObject, talk, false);
        }
        else
        {
            dialogueRepository.StartConversation("NegativeActionLines", null, null, false);
        }
    }
}

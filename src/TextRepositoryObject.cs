using System.Collections.Generic;
using DialoguerCore;
using DialoguerCore.Advanced;
using UnityEngine;

/// <summary>
/// Shows every conversation: a dialogue's lines and choice menus, a text item's remark, a negative line or
/// a plain text. The protagonist speaks through ShowThoughts, anybody else over the talker's
/// TextBubblePosition. A dialogue's messages go to the conversation's object.
/// </summary>
public class TextRepositoryObject : MonoBehaviour
{
	private const float HubHeight = 75;

	public float dialogueVerticalOffset = 1.5f;
	public float choiceHeight = 30f;
	public GUIStyle textStyle = new GUIStyle { fontSize = 22, alignment = TextAnchor.UpperCenter, wordWrap = true, normal = { textColor = Color.white } };

	private TextItemDataBaseList textDatabase;
	private readonly Dictionary<TextItem, TextItemRepeats> repeats = new Dictionary<TextItem, TextItemRepeats>();
	private InteractionManager interactionManager;
	private ProtagonistController protagonist;

	private GameObject messageTarget;
	private ClickableObject talker;
	private bool isBlockingInteraction;
	private IDurationPhase waitingPhase;
	private TextPhase menu;
	private string lineText;
	private bool isProtagonistLine;
	private float lineTimer;

	private class TextItemRepeats
	{
		public int count;
		public int nextLine;
		public float lastTime = float.NegativeInfinity;
	}

	private void Start()
	{
		textDatabase = Resources.Load<TextItemDataBaseList>("Databases/TextItemDatabase");
		interactionManager = InteractionManager.FindInteractionManager();
		protagonist = InteractionManager.FindProtagonist();
	}

	/// <summary>
	/// The name is a dialogue's name, a text item's dialogueName, "NegativeActionLines", or else the very
	/// text to say. A plain line is the talker's unless there is none or the protagonist remarks on the
	/// object; a dialogue's lines are the protagonist's or the talker's. Messages go to the target, else to
	/// the talker's object. A new conversation ends the one before.
	/// </summary>
	public void StartConversation(string name, GameObject target = null, ClickableObject talker = null, bool isProtagonistRemark = false)
	{
		if (string.IsNullOrEmpty(name))
		{
			return;
		}

		StopConversation();
		this.talker = talker;
		messageTarget = target ?? (talker != null ? talker.gameObject : null);
		if (Dialoguer.StartDialogue(name, OnDialoguePhase, OnDialogueMessage, EndConversation))
		{
			return;
		}

		var textItem = textDatabase.getItemByName(name);
		string line = textItem != null ? GetTextItemLine(textItem)
			: name == DialogueHelper.NegativeActionLinesDialogue ? DialogueHelper.GetNegativeActionLine() : name;
		textItem = textItem ?? new TextItem();
		BlockInteraction(textItem.blocksInteraction);
		ShowLine(line, isProtagonistRemark, textItem.duration);
	}

	/// <summary>
	/// Regular lines in order or at random; an easter-egg line once the item has been asked for more than
	/// easterEggTrashold times, each within easterEggResetTimer seconds of the one before.
	/// </summary>
	private string GetTextItemLine(TextItem textItem)
	{
		TextItemRepeats itemRepeats;
		if (!repeats.TryGetValue(textItem, out itemRepeats))
		{
			repeats[textItem] = itemRepeats = new TextItemRepeats();
		}

		var sinceLast = Time.time - itemRepeats.lastTime;
		itemRepeats.lastTime = Time.time;
		if (itemRepeats.count >= textItem.easterEggTrashold && sinceLast <= textItem.easterEggResetTimer && textItem.easterEggText.Count > 0)
		{
			itemRepeats.count = 0;
			return textItem.easterEggText[Random.Range(0, textItem.easterEggText.Count)];
		}

		itemRepeats.count = sinceLast > textItem.easterEggResetTimer ? 0 : itemRepeats.count + 1;
		if (textItem.regularText.Count == 0)
		{
			return string.Empty;
		}
		return textItem.sequentialCycle ? textItem.regularText[itemRepeats.nextLine++ % textItem.regularText.Count]
			: textItem.regularText[Random.Range(0, textItem.regularText.Count)];
	}

	private void BlockInteraction(bool isBlocking)
	{
		isBlockingInteraction = isBlocking;
		if (isBlocking)
		{
			interactionManager.InteractionAllowed = false;
		}
	}

	/// <summary>
	/// Without a talker the protagonist says every line.
	/// </summary>
	private void ShowLine(string text, bool byProtagonist, float duration)
	{
		lineText = text;
		isProtagonistLine = byProtagonist || talker == null;
		lineTimer = duration;
		if (isProtagonistLine)
		{
			protagonist.ShowThoughts(text, duration);
		}
	}

	/// <summary>
	/// A dialogue keeps interaction off from its first line, wait or menu to its end.
	/// </summary>
	private void OnDialoguePhase(IDurationPhase phase, float duration)
	{
		BlockInteraction(true);
		waitingPhase = phase;
		lineTimer = duration;
		var textPhase = phase as TextPhase;
		if (textPhase != null && textPhase.AvailableChoices != null)
		{
			menu = textPhase;
		}
		else if (textPhase != null)
		{
			ShowLine(textPhase.text, textPhase.IsProtagonistSpeaking, duration);
		}
	}

	/// <summary>
	/// Every message carries its value, null where the script gives none. A receiver that turns
	/// interaction off keeps it off past the dialogue's end.
	/// </summary>
	private void OnDialogueMessage(string methodName, string value)
	{
		if (messageTarget == null)
		{
			Debug.LogWarningFormat("Message {0} has no object to go to.", methodName);
			return;
		}
		bool wasAllowed = interactionManager.InteractionAllowed;
		interactionManager.InteractionAllowed = true;
		messageTarget.SendMessage(methodName, string.IsNullOrEmpty(value) ? null : value);
		if (interactionManager.InteractionAllowed)
		{
			interactionManager.InteractionAllowed = wasAllowed;
		}
		else
		{
			isBlockingInteraction = false;
		}
	}

	/// <summary>
	/// A conversation's end lets the talker's zoom go.
	/// </summary>
	private void EndConversation()
	{
		StopConversation();
		if (talker != null)
		{
			talker.ResetZoom(false);
		}
	}

	/// <summary>
	/// Ends the conversation, the protagonist's unfinished line with it.
	/// </summary>
	private void StopConversation()
	{
		if (lineText != null && isProtagonistLine)
		{
			protagonist.ShowThoughts(string.Empty, 0f);
		}
		lineText = null;
		menu = null;
		waitingPhase = null;
		if (isBlockingInteraction)
		{
			interactionManager.InteractionAllowed = true;
		}
		isBlockingInteraction = false;
	}

	/// <summary>
	/// A line lasts its duration, or until a click ends it early. The dialogue then moves on, or the
	/// conversation ends.
	/// </summary>
	private void Update()
	{
		if (menu != null)
		{
			PickChoice();
			return;
		}
		if (waitingPhase == null && lineText == null)
		{
			return;
		}

		lineTimer -= Time.deltaTime;
		bool isSkipped = lineText != null && Input.GetMouseButtonDown(0);
		if (!isSkipped && lineTimer > 0f)
		{
			return;
		}

		if (isSkipped && isProtagonistLine)
		{
			protagonist.ShowThoughts(string.Empty, 0f);
		}
		lineText = null;
		var phase = waitingPhase;
		waitingPhase = null;
		if (phase != null)
		{
			phase.waitComplete();
		}
		else
		{
			EndConversation();
		}
		MarkClickAsSkip(isSkipped);
	}

	/// <summary>
	/// A click that ended a line is not a walk: ProtagonistController skips its release. The mark lasts
	/// until that release has been seen (see LateUpdate).
	/// </summary>
	private void MarkClickAsSkip(bool isSkipped)
	{
		if (isSkipped)
		{
			Dialoguer.IsDialogueLineSkipped = true;
		}
	}

	private void LateUpdate()
	{
		if (Input.GetMouseButtonUp(0))
		{
			Dialoguer.IsDialogueLineSkipped = false;
		}
	}

	private void PickChoice()
	{
		if (!Input.GetMouseButtonDown(0))
		{
			return;
		}

		var mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		var choices = menu.AvailableChoices;
		for (int i = 0; i < choices.Count; i++)
		{
			if (ChoiceRect(i, choices.Count).Contains(mouse))
			{
				var chosenMenu = menu;
				menu = null;
				waitingPhase = null;
				chosenMenu.Choose(choices[i]);
				MarkClickAsSkip(true);
				return;
			}
		}
	}

	/// <summary>
	/// The menu stands above the hub, one choice a row, the last one lowest.
	/// </summary>
	private Rect ChoiceRect(int index, int count)
	{
		return new Rect(20f, Screen.height - HubHeight - (count - index) * choiceHeight, Screen.width - 40f, choiceHeight);
	}

	private void OnGUI()
	{
		if (lineText != null && !isProtagonistLine)
		{
			DialogueHelper.ShowTextBubble(talker.TextBubblePosition, new GUIContent(lineText), textStyle);
		}
		if (menu != null)
		{
			for (int i = 0; i < menu.AvailableChoices.Count; i++)
			{
				DialogueHelper.DrawLabelWithOutline(ChoiceRect(i, menu.AvailableChoices.Count), menu.AvailableChoices[i].ChoiceText, textStyle);
			}
		}
	}
}

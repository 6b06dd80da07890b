/*
 * Exercises the .dlg parser and the dialogue runtime through Dialoguer's public calls, and
 * AdvancedDialoguerHelper on its own. Load writes the scripts given to it into a fresh temporary
 * folder beside a copy of GlobalVariables.json and initializes Dialoguer there. Run starts a
 * dialogue whose wait callback, OnWait, records each line, menu and pause in said, answers menus
 * with the choice passed to Run and completes every other phase at once. Messages go to sent and
 * the end callback sets ended, so each test asserts on the whole run right after Run returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DialoguerCore;
using DialoguerCore.Advanced;
using DialoguerEditor;
using Xunit;

/// <summary>
/// The .dlg parser and the dialogue runtime, through Dialoguer as the game uses it: a script in a folder
/// of its own is loaded by Dialoguer.Initialize and run, choosing as told, with what it says recorded.
/// </summary>
public class DialoguerTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so these records start empty every time.
	/// </summary>
	readonly List<string> said = new List<string>();
	readonly List<string> sent = new List<string>();
	bool ended;
	/// <summary>
	/// Text of the menu option OnWait should take; null when Run was given none.
	/// </summary>
	string choice;

	/// <summary>
	/// Each script becomes Script0.dlg, Script1.dlg and so on under
	/// Assets/DialoguerOutput/Resources, and Initialize runs with the temporary folder as the
	/// working directory. With no scripts, only the globals file is there.
	/// </summary>
	static void Load(params string[] scripts)
	{
		var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		var resources = Path.Combine(folder, "Assets/DialoguerOutput/Resources");
		Directory.CreateDirectory(resources);
		// The copy runs before the directory switch, so its relative source path still resolves
		// against the test's own working directory.
		File.Copy("Assets/DialoguerOutput/Resources/GlobalVariables.json", Path.Combine(resources, "GlobalVariables.json"));
		for (int i = 0; i < scripts.Length; i++)
		{
			File.WriteAllText(Path.Combine(resources, "Script" + i + ".dlg"), scripts[i]);
		}
		// The finally block puts the working directory back and deletes the folder even if
		// Initialize throws. Without it, later relative copies would resolve inside the deleted
		// folder.
		var home = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(folder);
		try
		{
			Dialoguer.Initialize();
		}
		finally
		{
			Directory.SetCurrentDirectory(home);
			Directory.Delete(folder, true);
		}
	}

	/// <summary>
	/// Returns StartDialogue's result, which the tests read as whether a dialogue of that name was
	/// loaded. A message arrives as method and value and is stored as, for example, 'Wave hand'.
	/// </summary>
	bool Run(string dialogue, string choose = null)
	{
		choice = choose;
		return Dialoguer.StartDialogue(dialogue, OnWait, (method, value) => sent.Add(method + " " + value), () => ended = true);
	}

	/// <summary>
	/// A text phase with choices is a menu. It is logged as 'menu: ' plus the offered texts joined
	/// by ' | ', and the option matching choice is passed to Choose; First throws if none has that
	/// text. Other phases log 'P: ' or 'N: ' by speaker with the text and duration, or 'wait' and
	/// the duration, and are completed at once.
	/// </summary>
	void OnWait(IDurationPhase phase, float duration)
	{
		var text = phase as TextPhase;
		if (text != null && text.AvailableChoices != null)
		{
			said.Add("menu: " + string.Join(" | ", text.AvailableChoices.Select(c => c.ChoiceText.text)));
			text.Choose(text.AvailableChoices.First(c => c.ChoiceText.text == choice));
			return;
		}
		said.Add(text != null ? (text.IsProtagonistSpeaking ? "P: " : "N: ") + text.text + " " + duration : "wait " + duration);
		phase.waitComplete();
	}

	[Fact]
	public void ADialogueSaysItsLinesOffersTheChoicesWhoseConditionHoldsAssignsAndSends()
	{
		// Only 'Say goodbye.' is offered because the rum choice's DeusRumMentioned condition does
		// not hold. The chosen option's #TEXT is spoken by the protagonist with its #DUR of 1.
		// #GOTO bye skips the rum line, and the ASSIGN, WAIT and MESSAGE phases then run in order.
		Load("### Talk\n\n##TEXT hello #DUR 2\nHello.\n\n##PROTAGONIST menu\n#CHOICE a #DUR 1\nAsk about rum.\n#IFBOOLTRUE DeusRumMentioned\n#GOTO rum\n" +
			"#CHOICE b #DUR 1\nSay goodbye.\n#TEXT Bye then.\n#GOTO bye\n\n##TEXT rum\nRum it is.\n\n##ASSIGN bye #SETBOOLTRUE MenuDismissed\n\n##WAIT #DUR 0.5\n\n##MESSAGE\n#SEND Wave hand\n");

		Assert.True(Run("talk", "Say goodbye."));

		Assert.Equal(new[] { "N: Hello. 2", "menu: Say goodbye.", "P: Bye then. 1", "wait 0.5" }, said);
		Assert.True(Dialoguer.GetGlobalBoolean(Variables.MenuDismissed));
		Assert.Equal(new[] { "Wave hand" }, sent);
		Assert.True(ended);
	}

	/// <summary>
	/// Each first script breaks the format differently: an unknown phase tag, a condition without
	/// #THEN, a non-numeric number or case, a choice with no text, or an empty condition,
	/// assignment or message phase.
	/// </summary>
	[Theory]
	[InlineData("### Bad\n##TEXTX\nHello.\n")]
	[InlineData("### Bad\n##FOO\n")]
	[InlineData("### Bad\n##COND\n#IFBOOLTRUE SpoonNoticed\n#GOTO x\n")]
	[InlineData("### Bad\n##ASSIGN\n#SETNUM TipJarState many\n")]
	[InlineData("### Bad\n##PROTAGONIST\n#CHOICE a\n#GOTO #END\n")]
	[InlineData("### Bad\n##COND\n#SWITCHNUM TipJarState\n#CASE one\n")]
	[InlineData("### Bad\n##COND\n")]
	[InlineData("### Bad\n##ASSIGN\n")]
	[InlineData("### Bad\n##MESSAGE")]
	public void AFileWithAFormatErrorIsSkippedAndTheOthersStay(string script)
	{
		// Standard error goes into the shared log so that exception text written during loading
		// can be searched for.
		Console.SetError(GameScene.Log = new StringWriter());
		Load(script, "### Good\n##TEXT\nFine.\n");

		Assert.DoesNotContain("Exception", GameScene.Log.ToString());

		// False for Bad shows the broken file was not registered; true for Good shows one file's
		// error did not stop the other.
		Assert.False(Run("Bad"));
		Assert.True(Run("Good"));
	}

	[Fact]
	public void AnUnknownGotoEndsTheDialogueAndADuplicatePhaseNameIsIgnored()
	{
		Load("### Names\n##TEXT start\nOne.\n#GOTO dup\n\n##TEXT dup\nTwo.\n#GOTO nowhere\n\n##TEXT dup\nThree.\n\n##TEXT\nFour.\n");

		Run("Names");

		// With no #DUR, a text phase lasts 7. 'nowhere' names no phase, so the dialogue ends after
		// 'Two.' The second phase named dup is never reached, so the first one wins.
		Assert.Equal(new[] { "N: One. 7", "N: Two. 7" }, said);
		Assert.True(ended);
	}

	[Fact]
	public void AnEndBeforeTheLastPhaseLeavesTheLastPhaseEndingTheDialogue()
	{
		// One jumps past ##END to last, which is the final phase. It says 'Two.' with its #DUR of
		// 2.5 and then ends the dialogue.
		Load("### Early\n##TEXT\nOne.\n#GOTO last\n\n##END\n\n##TEXT last #DUR 2.5\nTwo.\n");

		Run("Early");

		Assert.Equal(new[] { "N: One. 7", "N: Two. 2.5" }, said);
		Assert.True(ended);
	}

	[Theory]
	[InlineData(1f, "N: Sealed. 7")]
	[InlineData(4f, "P: Two coins. 3")]
	[InlineData(0f, "N: Something else. 7")]
	public void ASwitchTakesTheCaseThatHoldsElseItsElse(float state, string line)
	{
		// TipJarState 1 reaches 'sealed', and 4 reaches 'both', spoken by the protagonist (#P)
		// with #DUR 3. Any other value, such as 0, takes #ELSE. Every target ends with #GOTO #END,
		// so exactly one line is said.
		Load("### Switch\n##COND\n#SWITCHNUM TipJarState\n#CASE 1\n#GOTO sealed\n#CASE 4\n#GOTO both\n#ELSE other\n\n" +
			"##TEXT sealed\nSealed.\n#GOTO #END\n\n##TEXT both #P #DUR 3\nTwo coins.\n#GOTO #END\n\n##TEXT other\nSomething else.\n");
		Dialoguer.SetGlobalFloat(Variables.TipJarState, state);

		Run("Switch");

		Assert.Equal(new[] { line }, said);
	}

	[Theory]
	[InlineData("Coin", "N: A coin. 7")]
	[InlineData("Spoon", "N: No. 7")]
	public void AnIfTakesItsThenOrItsElse(string item, string line)
	{
		// The script compares with lower-case 'coin' while the global is 'Coin', so #IFSTRINGEQUAL
		// ignores case for the first row to hold; 'Spoon' takes #ELSE.
		Load("### If\n##COND\n#IFSTRINGEQUAL ReceivedItem coin\n#THEN yes\n#ELSE no\n\n##TEXT yes\nA coin.\n#GOTO #END\n\n##TEXT no\nNo.\n");
		Dialoguer.SetGlobalString(Variables.ReceivedItem, item);

		Run("If");

		Assert.Equal(new[] { line }, said);
	}

	[Fact]
	public void AMenuWithNothingToOfferEndsTheDialogue()
	{
		// The only choice needs HaveDeusRum, which does not hold. The empty menu ends the dialogue
		// without logging a menu or reaching 'After.'
		Load("### Empty\n##PROTAGONIST\n#CHOICE a\nOnly with rum.\n#IFBOOLTRUE HaveDeusRum\n#GOTO #END\n\n##TEXT\nAfter.\n");

		Run("Empty");

		Assert.Empty(said);
		Assert.True(ended);
	}

	[Fact]
	public void AssignmentsApplyTheirEquationForTheirType()
	{
		// The phases run in order: TipsGivenTotal goes 6, 10, 8, 24, then 6. SpoonNoticed is
		// toggled to true and HaveFlyer, preset true, ends false. ItemApplicant becomes 'Tip' and
		// then 'TipJar' by appending.
		Load("### Sums\n##ASSIGN #SETNUM TipsGivenTotal 6\n\n##ASSIGN #SETNUMADD TipsGivenTotal 4\n\n##ASSIGN #SETNUMSUBTRACT TipsGivenTotal 2\n\n" +
			"##ASSIGN #SETNUMMULTIPLY TipsGivenTotal 3\n\n##ASSIGN #SETNUMDIVIDE TipsGivenTotal 4\n\n##ASSIGN #SETBOOLTOGGLE SpoonNoticed\n\n" +
			"##ASSIGN #SETBOOLTRUE HaveFlyer\n\n##ASSIGN #SETBOOLFALSE HaveFlyer\n\n##ASSIGN #SETSTRING ItemApplicant Tip\n\n##ASSIGN #SETSTRINGADD ItemApplicant Jar\n");
		Dialoguer.SetGlobalBoolean(Variables.HaveFlyer, true);

		Run("Sums");

		Assert.Equal(6f, Dialoguer.GetGlobalFloat(Variables.TipsGivenTotal));
		Assert.True(Dialoguer.GetGlobalBoolean(Variables.SpoonNoticed));
		Assert.False(Dialoguer.GetGlobalBoolean(Variables.HaveFlyer));
		Assert.Equal("TipJar", Dialoguer.GetGlobalString(Variables.ItemApplicant));
	}

	[Theory]
	[InlineData("#IFNUMEQUAL", 2f, true)]
	[InlineData("#IFNUMNOTEQUAL", 2f, false)]
	[InlineData("#IFNUMLESS", 1f, true)]
	[InlineData("#IFNUMLESSEQUAL", 2f, true)]
	[InlineData("#IFNUMGREATER", 2f, false)]
	[InlineData("#ifnumgreaterequal", 3f, true)]
	public void NumberConditionsCompareTheGlobal(string command, float global, bool holds)
	{
		// Each row compares TipJarState with the value 2: for example, 1 < 2 holds for #IFNUMLESS,
		// and 3 >= 2 holds for the lower-case #ifnumgreaterequal, so command case does not matter.
		// VariableId is set by hand, and Load with no scripts only initializes Dialoguer before
		// the global is written.
		var condition = AdvancedDialoguerHelper.GetCondition(command, "TipJarState", new[] { "2" });
		condition.VariableId = Variables.TipJarState;
		Load();
		Dialoguer.SetGlobalFloat(Variables.TipJarState, global);

		Assert.Equal(holds, AdvancedDialoguerHelper.ProcessCondition(condition));
	}

	[Theory]
	[InlineData("#IFSTRINGEQUAL", "spoon", true)]
	[InlineData("#IFSTRINGEQUALCASE", "spoon", false)]
	[InlineData("#IFSTRINGNOTEQUALCASE", "spoon", true)]
	[InlineData("#IFSTRINGNOTEQUAL", "Spoon", false)]
	[InlineData("#IFBOOLTRUE", null, true)]
	[InlineData("#IFBOOLFALSE", null, false)]
	public void StringAndBooleanConditionsCompareTheGlobal(string command, string value, bool holds)
	{
		var isString = value != null;
		// ReceivedItem is 'Spoon' and SpoonNoticed is true. Plain string equality ignores case and
		// the CASE forms do not, so 'spoon' is equal but not case-equal. Boolean rows pass null,
		// with no value array.
		var condition = AdvancedDialoguerHelper.GetCondition(command, isString ? "ReceivedItem" : "SpoonNoticed", isString ? new[] { value } : null);
		condition.VariableId = isString ? Variables.ReceivedItem : Variables.SpoonNoticed;
		Load();
		Dialoguer.SetGlobalString(Variables.ReceivedItem, "Spoon");
		Dialoguer.SetGlobalBoolean(Variables.SpoonNoticed, true);

		Assert.Equal(holds, AdvancedDialoguerHelper.ProcessCondition(condition));
	}

	[Theory]
	[InlineData("#SETNUM", "2gold", new[] { "1" })]
	[InlineData("#SETNUM", "gold", null)]
	[InlineData("#SETNUMADD", "gold", new[] { "x" })]
	[InlineData("#SETWHATEVER", "gold", new[] { "1" })]
	[InlineData("", "gold", new[] { "1" })]
	[InlineData("#SETNUM", "gold", new string[0])]
	public void AnAssignmentWithABadNameCommandOrNumberIsNone(string command, string name, string[] values)
	{
		// GetAssignment gives null for a name starting with a digit, a missing, empty or
		// non-numeric number, an unknown command, or an empty command.
		Assert.Null(AdvancedDialoguerHelper.GetAssignment(command, name, values));
	}

	[Fact]
	public void ANumberConditionWithoutAValueIsNone()
	{
		// A number comparison with an empty value array gives no condition either.
		Assert.Null(AdvancedDialoguerHelper.GetCondition("#IFNUMEQUAL", "TipJarState", new string[0]));
	}

	[Fact]
	public void AnAssignmentJoinsItsWordsAndTogglesWithoutAValue()
	{
		// The lower-case '#setstring' is accepted and its words are joined with one space into an
		// Equals value. A toggle needs no value, and VariableId stays -1 until something sets it.
		var text = AdvancedDialoguerHelper.GetAssignment("#setstring", "Greeting", new[] { "Hello", "there" });
		var toggle = AdvancedDialoguerHelper.GetAssignment("#SETBOOLTOGGLE", "Flag", null);

		Assert.Equal("Hello there", text.SetStringValue);
		Assert.Equal(VariableEditorSetEquation.Equals, text.SetEquation);
		Assert.Equal(VariableEditorSetEquation.Toggle, toggle.SetEquation);
		Assert.Equal(-1, toggle.VariableId);
	}
}

/*
 * Holds integer ids of Dialoguer global variables used by the game scripts, plus a string-to-enum
 * extension method.
 */
using System;

/// <summary>
/// Variables as they are declared in the Dialoguer.
/// </summary>
internal static class Variables
{
    /// <summary>
    /// Passed to SetGlobalString, holding an item identifier.
    /// </summary>
    public static readonly int ReceivedItem = 1;
    public static readonly int BartenderRisingCase = 2;
    public static readonly int HaveBagOfSugabytes = 8;
	public static readonly int ChewingGumMentioned = 9;
	public static readonly int HaveSquishedCapHeads = 10;
	public static readonly int HaveDeusRum = 11;
	public static readonly int HaveSquishedCapTails = 12;

    public static readonly int BartenderDistracted = 13;
    /// <summary>
    /// Passed to SetGlobalFloat with the TipJarState enum cast to float, e.g. Empty as 0.
    /// </summary>
    public static readonly int TipJarState = 12;
    /// <summary>
    /// Read with GetGlobalFloat and written back one higher each time a coin or fake coin is given.
    /// </summary>
    public static readonly int TipsGivenTotal = 11;

    public static readonly int PressMachinePrepared = 14;
    public static readonly int VendingMachineState = 13;
    public static readonly int HavePressKey = 15;
    public static readonly int PressMachineState = 14;
    public static readonly int DeusRumMentioned = 16;
    public static readonly int SquishedCapFound = 17;
	public static readonly int CoalaColaMentioned = 18;
	public static readonly int ColumnaLibreMentioned = 19;
	public static readonly int VictoryGinMentioned = 20;
    public static readonly int PressNoticed = 21;
	/// <summary>
	/// Has no initializer, so it holds the int default 0; it is passed to SetGlobalString with an
	/// object's name.
	/// </summary>
	public static readonly int ItemApplicant;
	public static readonly int MeetingInOfficeMentioned = 22;
	public static readonly int BeerDismissed = 23;
	public static readonly int GovernmentJobMentioned = 24;

	public static readonly int RevolutionaryPoetryMentioned = 25;
	public static readonly int SugabytesMentioned = 26;
	public static readonly int GasShortageMentioned = 27;
	public static readonly int EmptyGlassRuleMentioned = 28;
	public static readonly int ColumnaLibreGiven = 29;
	public static readonly int SugabytesGiven = 30;
	public static readonly int HaveSpoon = 31;
	public static readonly int VendingMachineNoticed = 32;
	public static readonly int SpoonNoticed = 33;
	public static readonly int TipJarOpeningMethodMentioned = 34;
	public static readonly int PapansPressMentioned = 35;
	public static readonly int ProtagonistFiredMentioned = 36;
	public static readonly int HaveFlyer = 37;
	public static readonly int PapanMainCycle = 15;

	public static readonly int BartenderIsServing = 38;
	public static readonly int HaveColumnaLibre = 39;
	public static readonly int GrogMentioned = 40;
	public static readonly int SpoonClicked = 41;
	public static readonly int ColumnaLibreServed = 42;
	public static readonly int DeusRumGiven = 43;
	public static readonly int ChewingGumReceived = 44;
	public static readonly int MenuDismissed = 45;
	public static readonly int FirstTimeInLCoG;
	public static readonly int NonGrogQuestionVar = 46;
	/// <summary>
	/// Passed to SetGlobalBoolean and set true on any use, description or applied item of the tip
	/// jar.
	/// </summary>
	public static readonly int TipJarNoticed = 47;

    /// <summary>
    /// Converts a string to an Enum type.
    /// </summary>
    /// <typeparam name="T">The Enum type</typeparam>
    /// <param name="value">Value to convert</param>
    /// <returns>Converted value</returns>
    public static T ToEnum<T>(this string value)
    {
        // Being in a static class with a this parameter, ToEnum is called as an extension on a
        // string. Parsing ignores case, so "sealedcoin" gives SealedCoin, and a numeric string
        // such as "3" gives the member with value 3, FakeCoin for TipJarState; an undefined name,
        // a null value or a non-enum T makes Enum.Parse throw.
        return (T) Enum.Parse(typeof (T), value, true);
    }
}

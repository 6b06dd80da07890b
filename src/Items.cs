/// <summary>
/// Integer item IDs, numbered 1 to 15, that are passed to Inventory calls such as
/// RemoveItem(Items.BottleCap) and set on PickableObject.itemID. They are static readonly fields,
/// not compile-time constants.
/// </summary>
internal class Items {
	public static readonly int TipJar = 1;
	public static readonly int BagOfSugabytes = 2;
	public static readonly int Coin = 3;
	public static readonly int Flyer = 4;
	public static readonly int Spoon = 5;
	public static readonly int SquishedCapHeads = 6;
    public static readonly int DeusRum = 7;
    public static readonly int PackOfChewingGums = 8;
    public static readonly int ChewedGum = 9;
    public static readonly int PressKey = 10;
    public static readonly int BottleCap = 11;
    public static readonly int SquishedCapTails = 12;
    public static readonly int FakeCoin = 13;
    public static readonly int CapChewingGum = 14;
    public static readonly int ColumnaLibre = 15;

}

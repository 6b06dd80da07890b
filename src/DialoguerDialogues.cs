/// <summary>
/// Names dialogues by enum value, one member per dialogue, such as Papan or Bartender.
/// </summary>
public enum DialoguerDialogues {
        Papan,
        Mlatalenta,
        Bartender,
        Pijanac,
        BartenderRising,
        PapanSweethearts,
        MlatalentaEnd
}

/// <summary>
/// Distinguishes plain text phases from branched text phases that offer choices.
/// </summary>
public enum DialoguerTextPhaseType {
    Text,
    BranchedText
}

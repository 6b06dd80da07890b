/// <summary>
/// Lists four phase states: Inactive, Start, Action and Complete, with Inactive as the default.
/// </summary>
public enum PhaseState {Inactive, Start, Action, Complete}

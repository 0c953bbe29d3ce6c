/// <summary>
/// Marks whether a match is idle (None, the default) or Running.
/// </summary>
public enum MatchState {
    None,
    Running
}

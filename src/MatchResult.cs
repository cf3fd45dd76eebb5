/// <summary>
/// Outcome of a match: none, win, lose or draw.
/// </summary>
public enum MatchResult
{
    NONE,
    WIN,
    LOSE,
    DRAW
}

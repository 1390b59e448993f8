/// <summary>
/// Run types; ChallengesRoot casts them to int for preference keys.
/// </summary>
public enum GameMode {
    ENDLESS,
    REDBALL,
    REVERSE,
    FASTER,
    SCORE,
    RANDOM,
    DODGE,
    TRANSFORM,
    SPEEDUP
}

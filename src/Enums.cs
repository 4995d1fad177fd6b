public enum GameMode
{
    ZEN,
    TIME
}

public enum GameplayState
{
    Playing,
    // The game sets Playing whenever it waits for the player's move; the input managers read it as
    // WaitingForMove.
    WaitingForMove = Playing,
    WaitingForMoveEnd,
    WaitingForBonusUsed,
    Paused,
    GameOver
}

public enum MoveDirection
{
    EMPTY,
    UP,
    DOWN,
    LEFT,
    RIGHT
}

public enum BonusType
{
    EMPTY,
    ChangeBonus,
    MulticolorBonus,
    RemoveBonus
}

/// <summary>
/// The save strings hold each name as one letter, so every name must stay a single letter.
/// </summary>
public enum TileSimpleType
{
    A,
    B,
    C,
    D,
    E,
    F,
    G,
    H
}

public enum TileComplexType
{
    EMPTY,
    SIMPLE,
    ONION,
    MULTICOLOR
}

public enum YesNoQuestion
{
    ClearScoreConfirm,
    QuitConfirm
}

public enum DebugColors
{
    lime
}

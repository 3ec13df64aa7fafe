/// <summary>
/// Phases of play; Ball records and reports contacts only while Playing.
/// </summary>
public enum GameplayState
{
    MainMenu,
    Ready,
    Playing,
    LevelFailed,
    LevelCompleted,
}

public class Level
{
    public int RequiredKickCount { get; private set; }
    public double RequiredStallDuration { get; private set; }

    public static Level Create(int level)
    {
        return new Level
        {
            RequiredKickCount = 4 + level,
            // A new stall stage every 10 levels, from level 11.
            RequiredStallDuration = 0.5 * ((level - 1) / 10),
        };
    }
}

/// <summary>
/// Direction of a level crossing, with Down stored as 0 and Up as 1.
/// </summary>
public enum LevelCrossingDirection { Down = 0, Up = 1 }

/// <summary>
/// Measured frame rates that UIFps shows (FrameRateService sets them each second): the average,
/// the highest and the lowest.
/// </summary>
public static class FrameRateCounter
{
    public static float AvgFps;
    public static float HighFps;
    public static float LowFps;
}

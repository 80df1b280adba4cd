/// <summary>
/// Watches the frame rate.
/// </summary>
public class FrameRateService
{
}

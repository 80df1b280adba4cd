/*
 * A frame rate is either normal or low; NORMAL is zero.
 */
namespace Syroren.MMMUtils
{
    public enum FrameRateStatus
    {
        NORMAL = 0,
        LOW
    }
}

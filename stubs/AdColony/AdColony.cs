// Stand-in for the AdColony SDK for Unity (2.x, class AdColony): every zone always has a rewarded
// video (V4VC); ShowV4VC reports a granted reward through OnV4VCResult one frame later.

public class AdColony
{
    public delegate void V4VCResultDelegate(bool success, string name, int amount);

    public static V4VCResultDelegate OnV4VCResult;

    public static void Configure(string app_version, string app_id, string zone_id)
    {
    }

    public static bool IsV4VCAvailable(string zone_id) => true;

    public static bool ShowV4VC(bool popup_result, string zone_id)
    {
        UniRx.FrameTicker.Schedule(2, () => OnV4VCResult?.Invoke(true, "reward", 1));
        return true;
    }
}

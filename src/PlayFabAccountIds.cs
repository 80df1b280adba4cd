namespace DorroRia.Common.Authentication
{
    /// <summary>
    /// The ids of a PlayFab account, read from its AccountInfo (given itself or in a login's
    /// payload): PlayFabId and the linked FacebookInfo.FacebookId; null when absent.
    /// </summary>
    public class PlayFabAccountIds
    {
        public string PlayFabId;
        public string FacebookId;

        public PlayFabAccountIds(JSONObject player)
        {
            var info = player != null && player.HasField("AccountInfo") ? player.GetField("AccountInfo") : player;
            PlayFabId = info.asString("PlayFabId", () => null);
            FacebookId = info.asJSONObject("FacebookInfo", JSONObject.Type.OBJECT).asString("FacebookId", () => null);
        }
    }
}

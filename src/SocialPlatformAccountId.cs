namespace DorroRia.Common.Authentication
{
    /// <summary>
    /// The player's id on a social platform.
    /// </summary>
    public class SocialPlatformAccountId
    {
        public SocialPlatformType platform;
        public string id;

        public SocialPlatformAccountId(SocialPlatformType platform, string id)
        {
            this.platform = platform;
            this.id = id;
        }
    }
}

/*
 * Kinds of social platform an account id can belong to.
 */
namespace DorroRia.Common.Authentication
{
    public enum SocialPlatformType
    {
        none = 0,
        facebook
    }
}

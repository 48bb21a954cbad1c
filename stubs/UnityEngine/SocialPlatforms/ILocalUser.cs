// Stand-in for Unity's ILocalUser: the player signed in to the social platform.
namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
    }
}

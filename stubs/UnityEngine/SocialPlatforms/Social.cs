// Stand-in for Unity's Social: the social platform's local user; no platform signs anyone in here, so the user is unauthenticated with an empty id.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser s_localUser = new LocalUser();

        public static ILocalUser localUser
        {
            get { return s_localUser; }
        }

        class LocalUser : ILocalUser
        {
            public string id
            {
                get { return string.Empty; }
            }
        }
    }
}

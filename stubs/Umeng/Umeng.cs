// Stand-in for the Umeng analytics SDK: sign-in and sign-off are printed, no analytics service here.
using UnityEngine;

namespace Umeng
{
    public static class GA
    {
        public static string SignedIn { get; private set; }

        public static void ProfileSignIn(string puid)
        {
            SignedIn = puid;
            Debug.Log("[analytics] sign in " + puid);
        }

        public static void ProfileSignOff()
        {
            Debug.Log("[analytics] sign off " + SignedIn);
            SignedIn = null;
        }
    }
}

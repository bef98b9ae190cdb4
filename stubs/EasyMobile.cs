// Stand-in for the EasyMobile ad service (not its code): no ad is fetched or shown; a loaded
// interstitial is ready until it is shown.
using UnityEngine;

namespace EasyMobile
{
    public static class Advertising
    {
        static bool loaded;

        public static void LoadInterstitialAd() => loaded = true;
        public static bool IsInterstitialAdReady() => loaded;
        public static void ShowInterstitialAd()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("[ad] interstitial shown");
        }
    }
}

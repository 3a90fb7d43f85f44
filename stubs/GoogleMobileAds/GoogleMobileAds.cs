// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): prints what it is asked; no ad network, no rewards.
using System;
using System.Collections.Generic;
using System.Linq;
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Console.WriteLine("[ads] initialize " + appId);
    }
    public class AdRequest
    {
        public readonly Dictionary<string, string> Extras = new Dictionary<string, string>();
        public class Builder
        {
            readonly AdRequest request = new AdRequest();
            public Builder AddExtra(string key, string value)
            {
                request.Extras[key] = value;
                return this;
            }
            public AdRequest Build() => request;
        }
    }
    public class InterstitialAd
    {
        public static int ShownCount;
        public readonly string AdUnitId;
        public AdRequest Request { get; private set; }
        public InterstitialAd(string adUnitId) { AdUnitId = adUnitId; }
        public void LoadAd(AdRequest request)
        {
            Request = request;
            Console.WriteLine("[ads] load interstitial" + string.Concat(request.Extras.Select(e => " " + e.Key + "=" + e.Value)));
        }
        /// <summary>
        /// Counts and prints even if no ad was loaded; the real SDK shows an interstitial only once
        /// it has loaded.
        /// </summary>
        public void Show()
        {
            ShownCount++;
            Console.WriteLine("[ads] show interstitial");
        }
    }
}

// Stand-in for the publishing SDK (TabTale): the ads service, which shows every ad at once and in full.
using TabTale.Publishing;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// Creating it (Injector.Get&lt;AdsService&gt;()) subscribes it to RequestInterstitialSignal.
    /// </summary>
    public class AdsService
    {
        private readonly LocationShownSignal m_LocationShownSignal = Injector.Get<LocationShownSignal>();
        private readonly LocationClosedSignal m_LocationClosedSignal = Injector.Get<LocationClosedSignal>();
        private readonly InterstitialDoneSignal m_InterstitialDoneSignal = Injector.Get<InterstitialDoneSignal>();
        private readonly RewardedAdResultSignal m_RewardedAdResultSignal = Injector.Get<RewardedAdResultSignal>();

        public AdsService()
        {
            Injector.Get<RequestInterstitialSignal>().AddListener(ShowInterstitial);
        }

        private void ShowInterstitial()
        {
            Debug.Log("Ads: interstitial");
            var location = new LocationResult { location = "interstitial" };
            m_LocationShownSignal.Dispatch(location);
            m_LocationClosedSignal.Dispatch(location);
            m_InterstitialDoneSignal.Dispatch();
        }

        /// <summary>
        /// The ad is watched to the end, so the reward is granted.
        /// </summary>
        public void ShowRewardedAd(string key, int value)
        {
            Debug.Log("Ads: rewarded ad " + key + " " + value);
            var location = new LocationResult { location = "rewardedAds" };
            m_LocationShownSignal.Dispatch(location);
            m_LocationClosedSignal.Dispatch(location);
            m_RewardedAdResultSignal.Dispatch(true, new GameElementData { key = key, value = value });
        }
    }
}

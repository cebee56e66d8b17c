/*
 * Shows Unity Ads placements through a static Instance set in Awake. ShowRewAd reports whether the
 * rewarded placement was ready and shown, and ShowAd does nothing when its placement is not ready.
 */
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine;
using UniRx;

public class Ads : MonoBehaviour
{
    public static Ads Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void ShowAd()
    {
        if (Advertisement.IsReady("video"))
        {
            Advertisement.Show("video");
        }
    }

    public bool ShowRewAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Advertisement.Show("rewardedVideo");
            return true;
        }
        return false;
    }
}

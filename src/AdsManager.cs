/*
 * Shows Google Mobile Ads interstitials and Unity Ads videos, and grants bonus gold for a finished
 * rewarded video. Awake loads the first interstitial and starts two coroutines by name. One polls
 * every 3 seconds to show the free-gold button only while a rewarded video is ready. The other
 * shows an interstitial every 300 seconds once the stored player level exceeds 1.
 */
using System.Collections;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour {

    public string interstitialId;

    private InterstitialAd interstitial;

    public GameObject freeGoldButton;

    private PlayerManager playerManager;

    private void Awake() {
        playerManager = GetComponent<PlayerManager>();
        RequestInterstitial();

        // The coroutines are started by string so that StopCoroutine("Show") can find and stop the
        // timer coroutine later.
        StartCoroutine("CheckFreeGold");
        StartCoroutine("Show");
    }

    IEnumerator CheckFreeGold() {
        while (true) {
            freeGoldButton.SetActive(Advertisement.IsReady("rewardedVideo"));
            yield return new WaitForSeconds(3);
        }
    }


    public void ShowRewardedAd() {
        if (Advertisement.IsReady("rewardedVideo")) {
            // Restarting the timer means no periodic interstitial appears within 300 seconds of a
            // rewarded video.
            StopCoroutine("Show");
            StartCoroutine("Show");

            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);

            freeGoldButton.SetActive(false);
        }
    }

    void HandleShowResult(ShowResult result) {
        if (result == ShowResult.Finished) {
            // Gold is granted only when the video plays to the end; skipped or failed results give
            // nothing.
            playerManager.AddBonusGold(1000);
        }
    }

    IEnumerator Show() {
        while (true) {
            yield return new WaitForSeconds(300);

            if (PlayerPrefs.GetInt("PlayerLevel") > 1)
                ShowInterstitial();
        }
    }

    void ShowInterstitial() {
        if (interstitial.IsLoaded()) {
            interstitial.Show();
            // A shown interstitial cannot be shown again, so a fresh one is requested 3 seconds
            // later.
            Invoke("RequestInterstitial", 3);
        }
        else {
            // If no interstitial is loaded, the Unity Ads default placement is shown instead, when
            // ready.
            if (Advertisement.IsReady())
                Advertisement.Show();
        }
    }

    public void ShowDeadAds() {
        if (PlayerPrefs.GetInt("PlayerLevel") > 1) {
            // This stops the periodic timer, and only ShowRewardedAd starts it again.
            StopCoroutine("Show");
            ShowInterstitial();
        }
    }

    void RequestInterstitial() {
        interstitial = new InterstitialAd(interstitialId);
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }
}

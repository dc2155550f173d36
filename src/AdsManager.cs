/*
 * Keeps one rewarded video loaded and, when a shown video rewards the player, acts on the reward
 * type picked at show time; skip continues the level. Awake takes the shared ad object and
 * subscribes, Start requests the first video, and each close requests the next, so a fresh video
 * is loaded after every viewing. The object outlives scene loads and unsubscribes when destroyed.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public static AdsManager Instance;
    public string rewardedVideoId;

    public enum rewardType
    {
        skip
    }

    private RewardBasedVideoAd rewardBasedVideo;
    private rewardType currentRewardType;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
    }

    private void Start()
    {
        RequestRewardBasedVideo();
    }

    private void RequestRewardBasedVideo()
    {
        rewardBasedVideo.LoadAd(new AdRequest.Builder().Build(), rewardedVideoId);
    }

    // The second parameter has no reader in the game's code
    public void ShowRewardBasedVideo(rewardType type, bool option)
    {
        currentRewardType = type;
        // With no video loaded the call shows nothing, yet the chosen type stays for a later
        // reward.
        if (rewardBasedVideo.IsLoaded())
            rewardBasedVideo.Show();
    }

    private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("Rewarded video failed to load: " + args.Message);
    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        switch (currentRewardType)
        {
            case rewardType.skip:
                LevelController.Instance.Continue();
                break;
        }
    }

    private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        RequestRewardBasedVideo();
    }

    private void OnDestroy()
    {
        rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
    }
}

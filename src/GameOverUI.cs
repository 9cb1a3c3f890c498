/*
 * End-of-level window. On show, it records the game and sets the header, gem labels and fade from
 * the win flag. It may also offer a rewarded-ad bonus, then shows either the VIP reminder or an
 * interstitial. A click anywhere on it goes to the next level after a win or restarts the level
 * after a loss.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;

public class GameOverUI : WindowUI, IPointerClickHandler
{
    [SerializeField] Animator fadeAnimator;
    [SerializeField] Button btnReward;
    [SerializeField] Text txtHeader;
    [SerializeField] Text diamondsValueText;
    [SerializeField] Text gemsLabel;

    [SerializeField] FlyingsGems flyingGems;
    [SerializeField] RectTransform flyingGemsTarget;

    public bool WinStatus;

    public static GameOverUI Instance { get; private set; }

    protected override void OnAwake() {
        Instance = this;

        btnReward.onClick.AddListener(OnRewardCollect);

        // Touching GameData.Instance here loads the save if nothing has loaded it yet.
        GameData.Instance.OnChangeGems += OnChangeGems;
    }

    void OnChangeGems(int gems)
    {
        diamondsValueText.text = GameData.Instance.Gems.ToString();
    }

    void OnRewardCollect() {
        AdsController.Instance.ShowRewarded(() =>
        {
            // Adding gems fires OnChangeGems, which refreshes the balance text before the fly
            // animation starts.
            GameData.Instance.AddGems(100); 
            
            HideRewardButton();
            
            flyingGems.Show();
        });
    }

    void CloseAndProceedToMainMenu() {
        Hide();
    }

    protected override void OnShowBegin()
    {
        flyingGems.Hide();
        
        WinStatus = UIManager.Instance.GamePlay.IsWon;
        // This increment also adds one to the saved GamesPlayed.
        GameManager.Instance.SessionGamesPlayed++;

        // Range(0, 4) returns 0 to 3, so the button appears on about one show in four, and only
        // when a rewarded ad is loaded.
        bool rewardAvailable = GameSettings.Instance.LevelOverRewardEnabled && UnityEngine.Random.Range(0, 4) == 0;
        btnReward.gameObject.SetActive(rewardAvailable && AdsController.Instance.IsRewardedLoaded);

        diamondsValueText.text = GameData.Instance.Gems.ToString();
        gemsLabel.gameObject.SetActive(WinStatus);
        gemsLabel.text = "+" + GameManager.Instance.GemsReward;

        if (WinStatus)
        {
            fadeAnimator.SetTrigger("Fade");

            txtHeader.text = "LEVEL COMPLETED!";
        }
        else
        {
            if (GameManager.Instance.NeedRevive)
            {
                // A loss with a revive available uses the Idle trigger instead of Fade.
                fadeAnimator.SetTrigger("Idle");
            }
            else
            {
                fadeAnimator.SetTrigger("Fade");
            }

            // The cast truncates, so progress 0.876 shows 87%.
            int percents = (int)(GamePlayControl.Instance.ProgressControl.CurrentProgressNormalized * 100);
            
            txtHeader.text = percents + "% COMPLETED";
        }

        // The reminder appears only on exactly the fifth game of a session, and it replaces the
        // interstitial for that show.
        if (GameSettings.Instance.VipReminderEnabled && 
            !GameManager.Instance.FirstBoot && 
            GameManager.Instance.SessionGamesPlayed == 5 && 
            !GameData.Instance.IsVip)
        {
            UIManager.ShowScreen(EScreenType.VipReminderScreen);
        }
        else
        {
            AdsController.Instance.ShowInterstitial();
        }
    }

    public void HideRewardButton() {
        btnReward.gameObject.SetActive(false);
    }

    void RequestStoreReview() {
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (WinStatus) {
            GameManager.Instance.LevelNext();
        } else {
            GameManager.Instance.LevelRestart();
        }

        RequestStoreReview();
    }
}

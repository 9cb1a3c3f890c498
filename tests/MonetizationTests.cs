using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class MonetizationTests : GameTest
{
    [Fact]
    public void SecondChanceRevivesAtTheSavePointOrEndsTheGame()
    {
        Land(5);
        DoubleTap();
        Assert.Equal("44%", Text("SecondChancePercent"));
        Assert.Null(Text("GameOverHeader"));
        Click("SecondChanceButton");
        Wait(0.5f);
        Assert.Equal(1, Count("rewarded"));
        Assert.Null(Text("SecondChancePercent"));
        // Crashed past the fifth shelf: the save point behind it is on the fourth, the loudspeaker.
        Assert.Equal(Find("Loudspeaker").transform.position.x, BottleControl.Instance.transform.position.x, 1);
        // One revive a level: a crash after five more landings ends the game.
        Kicks(5);
        DoubleTap();
        Assert.Null(Text("SecondChancePercent"));
        Assert.NotNull(Text("GameOverHeader"));

        Click("GameOverPanel");
        Land(5);
        DoubleTap();
        Wait(0.5f);
        Click("NoThanksButton");
        Assert.Equal("44% COMPLETED", Text("GameOverHeader"));
        Assert.Null(Text("SecondChancePercent"));

        Click("GameOverPanel");
        Land(5);
        DoubleTap();
        Assert.Null(Text("GameOverHeader"));
        Wait(2.5f);
        Assert.Equal("44% COMPLETED", Text("GameOverHeader"));
        Assert.Equal(1, Count("rewarded"));
    }

    [Fact]
    public void GameOverRewardAdAddsGems()
    {
        // The button shows on one game over in four (Random.Range(0, 4) == 0); a seed makes the run repeatable.
        typeof(Random).GetField("rng", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new System.Random(1));
        for (int i = 0; i < 40 && !OnScreen("RewardButton"); i++)
        {
            if (i > 0)
            {
                Click("GameOverPanel");
            }
            Crash();
        }
        // A video closed before its end rewards nothing.
        MoPubAndroid.ClosesRewardedEarly = true;
        Click("RewardButton");
        Wait(0.5f);
        Assert.Equal(0, GameData.Instance.Gems);
        MoPubAndroid.ClosesRewardedEarly = false;
        Click("RewardButton");
        Wait(0.5f);
        Assert.Equal(2, Count("rewarded"));
        Assert.Equal("100", Text("GameOverGems"));
        Assert.Equal(100, GameData.Instance.Gems);
        Assert.False(OnScreen("RewardButton"));
    }

    [Fact]
    public void AdsShowTheBannerAndPaceTheInterstitial()
    {
        Assert.Equal(new[] { "banner" }, MoPubAndroid.Shown);
        Assert.True(OnScreen("BannerBack"));
        // 50 dp at 420 dpi, and 1.
        Assert.Equal(132f, Find("BannerBack").GetComponent<RectTransform>().sizeDelta.y);
        // A phone with a notch of 90 px above and an inset of 60 px below: the banner covers the one below.
        Screen.safeArea = new Rect(0f, 60f, 1080f, 1770f);
        Restart();
        Screen.safeArea = new Rect(0f, 0f, Screen.width, Screen.height);
        Assert.Equal(192f, Find("BannerBack").GetComponent<RectTransform>().sizeDelta.y);
        // The first interstitial waits for 25 s of play (AdDelay).
        Crash();
        Assert.Equal(0, Count("interstitial"));
        Click("GameOverPanel");
        Crash(20f);
        Assert.Equal(1, Count("interstitial"));
        Click("GameOverPanel");
        Crash(21f);
        Assert.Equal(1, Count("interstitial"));

        // A later session: the first game over after 10 s shows one.
        Restart();
        Assert.Equal(new[] { "banner" }, MoPubAndroid.Shown);
        Wait(7f);
        Crash();
        Assert.Equal(1, Count("interstitial"));

        // Back from the background after 60 s.
        PlayerLoop.Pause();
        Wait(61f);
        PlayerLoop.Resume();
        Assert.Equal(2, Count("interstitial"));
    }

    [Fact]
    public void VipReminderPurchaseAndSubscriptionCheck()
    {
        // Not in the first session; in a later one on the fifth game over.
        Games(5);
        Assert.Null(Text("VipPrice"));
        Restart();
        Games(4);
        Assert.Null(Text("VipPrice"));
        Click("GameOverPanel");
        Crash();
        Assert.Equal("3 DAY FREE TRIAL, THEN $5.99 PER WEEK", Text("VipPrice"));
        int interstitials = Count("interstitial");

        Click("VipStartButton");
        Assert.Equal("PLEASE WAIT...", Text("WaitingScreenText"));
        Wait(0.1f);
        Assert.Null(Text("WaitingScreenText"));
        Assert.NotNull(Text("VipPrice"));
        Assert.False(GameData.Instance.IsVip);

        UnityPurchasing.ApprovePurchases = true;
        Click("VipStartButton");
        Wait(0.1f);
        Assert.Null(Text("WaitingScreenText"));
        Assert.Null(Text("VipPrice"));
        Assert.True(GameData.Instance.IsVip);
        Assert.True(GameData.Instance.IsBottleUnlocked(EBottleType.BottlePremium3));
        Assert.False(OnScreen("BannerBack"));

        // A win gives three times the 25 gems; over 25 s of play bring no interstitial.
        Click("GameOverPanel");
        Win(10f);
        Assert.Equal("+75", Text("GemsReward"));
        Assert.Equal(75, GameData.Instance.Gems);
        Assert.Equal(interstitials, Count("interstitial"));

        UnityPurchasing.ClearReceipts();
        PlayerLoop.Pause();
        PlayerLoop.Resume();
        Wait(0.1f);
        Assert.False(GameData.Instance.IsVip);
        Assert.False(GameData.Instance.IsBottleUnlocked(EBottleType.BottlePremium3));
        Assert.True(OnScreen("BannerBack"));
    }

    [Fact]
    public void DisableVipKeepsPaidBottlesAndRelocksUnpaid()
    {
        GameData data = GameData.Instance;
        data.EnableVip();
        data.VipModeEnabled = true;
        data.CurrentBottle = EBottleType.BottlePremium2;
        data.IsSubscriptionPaid = true;
        data.DisableVip();
        Assert.False(data.IsVip);
        Assert.False(data.VipModeEnabled);
        Assert.True(data.NoAds);
        Assert.True(data.IsBottleUnlocked(EBottleType.BottlePremium1) && data.IsBottleUnlocked(EBottleType.BottlePremium3));
        Assert.Equal(EBottleType.BottlePremium2, data.CurrentBottle);

        data.NoAds = false;
        data.IsSubscriptionPaid = false;
        data.EnableVip();
        data.DisableVip();
        Assert.False(data.NoAds);
        Assert.False(data.IsBottleUnlocked(EBottleType.BottlePremium1) || data.IsBottleUnlocked(EBottleType.BottlePremium3));
        Assert.Equal(EBottleType.BottleDefault, data.CurrentBottle);
        Assert.Equal(2, Count("banner"));
    }

    [Fact]
    public void InterstitialRules()
    {
        // Only play counts toward the 25 s: not the game over screen nor the menu; nor does a short return.
        Crash();
        Wait(30f);
        Click("GameOverPanel");
        Wait(30f);
        PlayerLoop.Pause();
        Wait(59f);
        PlayerLoop.Resume();
        Crash();
        Assert.Equal(0, Count("interstitial"));

        // A later session: no return shows one before its first, and the second crash shows one at once.
        Restart();
        Crash();
        PlayerLoop.Pause();
        Wait(61f);
        PlayerLoop.Resume();
        Assert.Equal(0, Count("interstitial"));
        Click("GameOverPanel");
        Crash();
        Assert.Equal(1, Count("interstitial"));

        // No ads: no banner, back panel or interstitial.
        GameData.Instance.NoAds = true;
        GameData.Instance.Save();
        Restart();
        Crash(25f);
        PlayerLoop.Pause();
        Wait(61f);
        PlayerLoop.Resume();
        Assert.Empty(MoPubAndroid.Shown);
        Assert.False(OnScreen("BannerBack"));
    }

    // From the main menu: the first kick, then one more per kick, each landed.
    void Land(int kicks)
    {
        Click("Backdrop");
        Wait(1.3f);
        Kicks(kicks - 1);
    }

    void Kicks(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Click("PlayBackdrop");
            Wait(1.3f);
        }
    }

    void DoubleTap()
    {
        Click("PlayBackdrop");
        Wait(0.3f);
        Click("PlayBackdrop");
        Wait(2f);
    }

    void Crash(float stand = 0f)
    {
        Land(1);
        Wait(stand);
        DoubleTap();
    }

    void Games(int count)
    {
        for (int i = 0; i < count; i++)
        {
            if (i > 0)
            {
                Click("GameOverPanel");
            }
            Crash();
        }
    }

    void Win(float stand)
    {
        Land(1);
        Wait(stand);
        for (int i = 0; i < 20 && Text("GameOverHeader") == null; i++)
        {
            Kicks(1);
        }
    }

    static int Count(string ad)
    {
        return MoPubAndroid.Shown.Count(s => s == ad);
    }

    static GameObject Find(string name)
    {
        return PlayerLoop.Objects.FirstOrDefault(g => g.activeInHierarchy && Commands.Name(g) == name);
    }

    static bool OnScreen(string name)
    {
        return Find(name) != null;
    }
}

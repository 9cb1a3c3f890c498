/*
 * Each xUnit test drives the game through the GameTest base: it clicks named UI objects, advances
 * game time with Wait, and asserts on screen text, on the GameData singleton, on the log and on
 * lists of sent analytics events. Restart reloads the game from the prefs file at prefsPath, so
 * tests that check persistence call Save or EditSave first. The static helpers at the end build
 * ranges of bottle types and find live objects. The instance helpers move a saved level, play to a
 * win or rewrite the stored save JSON.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using Facebook.Unity;
using GameAnalyticsSDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : GameTest
{
    [Fact]
    public void ShopUnlocksAndSelectsBottles()
    {
        Click("ShopButton");
        Wait(0.1f);
        Assert.Equal("BUY WITH GEMS", Text("ShopTitle"));
        Assert.False(GameTitle.Instance.gameObject.activeSelf);

        // The gift button adds 100 gems. That balance is then topped up to show the exact
        // random-unlock price: 100 + 899 = 999 leaves the button disabled, and one more gem makes
        // 1000, which the unlock spends down to 0.
        Click("GiftAdsButton");
        Wait(0.5f);
        Assert.Equal("100", Text("ShopGems"));
        GameData.Instance.AddGems(899);
        Assert.Equal("UnlockRandomButton is not interactable", Commands.Click("UnlockRandomButton"));
        GameData.Instance.AddGems(1);
        Click("UnlockRandomButton");
        Assert.Equal("0", Text("ShopGems"));
        // Single throws unless exactly one of bottles 1 to 8 is unlocked, so the test relies on
        // none of them being unlocked at the start.
        EBottleType won = Bottles(1, 8).Single(b => GameData.Instance.IsBottleUnlocked(b));
        Click(won.ToString());
        Wait(0.1f);
        Assert.Equal(won, GameData.Instance.CurrentBottle);
        Assert.Equal(won.ToString(), Model());

        Commands.Run("swipe 2");
        Wait(0.1f);
        // BottleAds1 stays locked before each of the four taps and is unlocked only after the
        // fourth.
        for (int i = 0; i < 4; i++)
        {
            Assert.False(GameData.Instance.IsBottleUnlocked(EBottleType.BottleAds1));
            Click("BottleAds1");
            Wait(0.5f);
        }
        Assert.True(GameData.Instance.IsBottleUnlocked(EBottleType.BottleAds1));

        // The unlock is asserted to land only after the player loop has been paused and resumed,
        // not right after the click.
        Click("Bottle17");
        Assert.False(GameData.Instance.IsBottleUnlocked(EBottleType.Bottle17));
        PlayerLoop.Pause();
        PlayerLoop.Resume();
        Assert.True(GameData.Instance.IsBottleUnlocked(EBottleType.Bottle17));

        Assert.Equal("no page 7", Commands.Run("swipe 7"));
        Commands.Run("swipe 3");
        Wait(0.1f);
        // A premium bottle opens the VIP screen instead of unlocking. Closing that screen returns
        // to the shop, and closing the shop returns to the title.
        Click("BottlePremium1");
        Assert.Equal("VIP ACCESS", Text("VipTitle"));
        Click("VipCloseButton");
        Assert.NotNull(Text("ShopTitle"));
        Click("ShopCloseButton");
        Assert.Null(Text("ShopTitle"));
        Assert.Equal("Bottle Game", Text("GameName"));
        Assert.True(GameTitle.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void SettingsOpenCloseAndRestore()
    {
        // The restore button is reachable only while settings are open. The second SettingsButton
        // click closes settings and hides it again.
        Assert.Equal("RestoreButton is hidden", Commands.Click("RestoreButton"));
        Click("SettingsButton");
        Wait(0.5f);
        Click("RestoreButton");
        Assert.True(Logged("RestorePurchases FAIL. Not supported on this platform. Current = Android"));
        Click("SettingsButton");
        Wait(0.5f);
        Assert.Equal("RestoreButton is hidden", Commands.Click("RestoreButton"));

        // The sound button mutes the game, and it stays muted after a restart until tapped again.
        Click("SettingsButton");
        Wait(0.5f);
        Click("SoundButton");
        // The log is cleared after muting, so the next assertion sees only sounds played while
        // muted.
        log.Clear();
        Click("Backdrop");
        Wait(1.3f);
        Assert.DoesNotContain(log, l => l.StartsWith("[MasterAudio] play"));
        // After Restart the mute is still in effect, which shows the sound setting is saved.
        Restart();
        Assert.False(GameData.Instance.SoundIsOn);
        Assert.Empty(MasterAudio.Playing);
        Click("SettingsButton");
        Wait(0.5f);
        Click("SoundButton");
        Click("Backdrop");
        Assert.Contains("bottle_jump", MasterAudio.Playing);
    }

    [Fact]
    public void ConsentDeclinedWarnsAcceptedStartsAnalytics()
    {
        Click("DeclineButton");
        Assert.NotNull(Text("GdprWarningText"));
        Click("WarningOkButton");
        Assert.Null(Text("GdprWarningText"));
        // Declining leaves both consents false and sends nothing to Tenjin.
        Assert.False(GameData.Instance.AnalyticsConsent || GameData.Instance.AdvertisingConsent);
        Assert.Empty(BaseTenjin.Sent);

        // Deleting the prefs file drops the declined answer, so the consent prompt appears again
        // after the restart.
        File.Delete(prefsPath);
        Restart();
        Click("AcceptButton");
        Assert.Null(Text("GdprText"));
        Assert.Null(Text("GdprWarningText"));
        Assert.Equal(new[] { "connect" }, BaseTenjin.Sent);
        Assert.True(Logged("Fabric: initialised"));
        Click("Backdrop");
        // Level events use the level index, so the first level reports as Level-0.
        Assert.Equal(new[] { "Start:Level-0" }, GameAnalytics.Sent);
        Restart();
        Assert.True(GameData.Instance.AnalyticsConsent && GameData.Instance.AdvertisingConsent);
    }

    [Fact]
    public void AnalyticsLevelEvents()
    {
        Click("AcceptButton");
        Click("Backdrop");
        Wait(1.3f);
        // Two taps 0.3 s apart crash the bottle, which produces the Fail event.
        Click("PlayBackdrop");
        Wait(0.3f);
        Click("PlayBackdrop");
        Wait(3f);
        Assert.Equal(new[] { "Start:Level-0", "Fail:Level-0" }, GameAnalytics.Sent);

        // The Facebook event is named for index + 1, so index 24 reports Level_25_Completed.
        // Winning index 25 adds none, and index 49 gives Level_50. The Equal checks show that the
        // sent lists start empty after each SetLevel restart.
        SetLevel(24);
        Win();
        Assert.Equal(new[] { "Start:Level-24", "Complete:Level-24" }, GameAnalytics.Sent);
        Assert.Equal(new[] { "Level_25_Completed" }, FB.Sent);
        Click("GameOverPanel");
        Win();
        Assert.Contains("Complete:Level-25", GameAnalytics.Sent);
        Assert.Single(FB.Sent);
        SetLevel(49);
        Win();
        Assert.Equal(new[] { "Level_50_Completed" }, FB.Sent);
    }

    [Fact]
    public void SavedGameSurvivesRestart()
    {
        // VIP bought for real, so the store holds its receipt.
        UnityPurchasing.ApprovePurchases = true;
        Click("ShopButton");
        Wait(0.1f);
        Click("BottlePremium1");
        Click("VipStartButton");
        Wait(0.5f);
        GameData data = GameData.Instance;
        Assert.True(data.IsVip);
        data.AddGems(250);
        // The stored index 2 is shown as "3" after the restart.
        data.CurrentLevel = 2;
        data.SetIsUnlockedBottle(EBottleType.Bottle3, true);
        data.CurrentBottle = EBottleType.Bottle3;
        data.IncreaseShowedAdsBottle(EBottleType.BottleAds2);
        data.VipModeEnabled = true;
        data.IsNeedShowShopVip = true;
        data.NoAds = true;
        // Save must come before Restart, or none of these values would survive.
        data.Save();

        Restart();
        data = GameData.Instance;
        Click("Backdrop");
        Wait(0.1f);
        Assert.Equal("250", Text("Gems"));
        Assert.Equal("3", Text("LevelCurrent"));
        Assert.Equal("Bottle3", Model());
        Assert.True(data.IsBottleUnlocked(EBottleType.Bottle3));
        Assert.Equal(1, data.GetBottleStateData(EBottleType.BottleAds2).adsShowed);
        Assert.True(data.NoAds && data.IsNeedShowShopVip);
        // BottlePremium2 is never unlocked here, yet after the restart it reads as unlocked
        // together with the VIP flags.
        Assert.True(data.IsVip && data.VipModeEnabled && data.IsBottleUnlocked(EBottleType.BottlePremium2));
    }

    [Fact]
    public void SaveMissingBottlesGetsThemLockedAndTheDefaultUnlocked()
    {
        GameData.Instance.SetIsUnlockedBottle(EBottleType.Bottle5, true);
        GameData.Instance.Save();
        // Drops every saved bottle entry whose enum value is at or below Bottle5's. After the
        // reload those bottles come back as entries that are present but locked, while the default
        // bottle is still unlocked.
        EditSave(save => ((JArray)save["bottlesStates"]).Where(b => (int)b["bottleType"] <= (int)EBottleType.Bottle5).ToList().ForEach(b => b.Remove()));
        Restart();
        Assert.True(GameData.Instance.IsBottleUnlocked(EBottleType.BottleDefault));
        Assert.False(GameData.Instance.IsBottleUnlocked(EBottleType.Bottle5));
        Assert.NotNull(GameData.Instance.GetBottleStateData(EBottleType.Bottle5));
        EditSave(save => save.Remove("bottlesStates"));
        Restart();
        Assert.True(GameData.Instance.IsBottleUnlocked(EBottleType.BottleDefault));
        // With the whole array removed, the reload builds one entry per enum value.
        Assert.Equal(System.Enum.GetValues(typeof(EBottleType)).Length, GameData.Instance.bottlesStates.Count);
    }

    [Fact]
    public void GemRules()
    {
        // Zero and negative additions are ignored and raise no event. A deduction larger than the
        // balance returns false and leaves the balance unchanged. So changes ends at 2: one for
        // adding 300 and one for deducting 300.
        GameData data = GameData.Instance;
        int changes = 0;
        data.OnChangeGems += gems => changes++;
        data.AddGems(0);
        data.AddGems(-5);
        Assert.Equal(0, data.Gems);
        Assert.Equal(0, changes);
        data.AddGems(300);
        Assert.False(data.DeductGems(301));
        Assert.Equal(300, data.Gems);
        Assert.True(data.DeductGems(300));
        Assert.Equal(0, data.Gems);
        Assert.Equal(2, changes);
    }

    [Fact]
    public void BottleRulesOnMissingEntries()
    {
        GameData data = GameData.Instance;
        // These entries are removed to test calls on absent bottles. Counting an ad view for an
        // absent bottle returns 0, and unlocking an absent bottle works. The first attempt to lock
        // the absent default bottle leaves it unlocked; only the second one locks it.
        data.bottlesStates.RemoveAll(b => b.bottleType == EBottleType.BottleDefault || b.bottleType == EBottleType.Bottle2 || b.bottleType == EBottleType.BottleAds3);
        Assert.Equal(0, data.IncreaseShowedAdsBottle(EBottleType.BottleAds3));
        data.SetIsUnlockedBottle(EBottleType.Bottle2, true);
        data.SetIsUnlockedBottle(EBottleType.BottleDefault, false);
        Assert.True(data.IsBottleUnlocked(EBottleType.Bottle2) && data.IsBottleUnlocked(EBottleType.BottleDefault));
        data.SetIsUnlockedBottle(EBottleType.BottleDefault, false);
        Assert.False(data.IsBottleUnlocked(EBottleType.BottleDefault));
    }

    [Fact]
    public void ScreenStack()
    {
        UIManager.ShowScreen(EScreenType.ShopScreen);
        UIManager.ShowScreen(EScreenType.VipReminderScreen);
        // GoBack removes the top screen and shows the one beneath it.
        UIManager.GoBack();
        Assert.Equal(EScreenType.ShopScreen, UIManager.Instance.TopScreen.ScreenType);
        Assert.NotNull(Text("ShopTitle"));
        Assert.Null(Text("VipTitle"));

        // The menu stands twice: back from the top one shows the shop below it.
        UIManager.ShowScreen(EScreenType.MainMenuScreen);
        UIManager.GoBack();
        Assert.NotNull(Text("ShopTitle"));
        Assert.Null(Text("GameName"));
        UIManager.GoBack();
        Assert.Equal("Bottle Game", Text("GameName"));

        UIManager.ShowScreen(EScreenType.ShopScreen);
        // HideAllScreens empties the stack, so TopScreen is null. A later GoBack brings back
        // nothing, not even the main menu.
        UIManager.HideAllScreens();
        Assert.Null(UIManager.Instance.TopScreen);
        Assert.Null(Text("ShopTitle"));
        UIManager.GoBack();
        Assert.Null(Text("GameName"));
    }

    [Fact]
    public void RandomUnlockWithNothingLeft()
    {
        Click("ShopButton");
        Wait(0.1f);
        foreach (EBottleType bottle in Bottles(1, 8))
        {
            GameData.Instance.SetIsUnlockedBottle(bottle, true);
        }
        GameData.Instance.AddGems(1000);
        // With bottles 1 to 8 already unlocked, even 1000 gems leave the button disabled.
        Assert.Equal("UnlockRandomButton is not interactable", Commands.Click("UnlockRandomButton"));
        Assert.Equal(EBottleType.NONE, Find<DynamicBuyItemsListPanel>().GetRandomBottleForUnlock());
        // Calling the handler directly, with nothing left to unlock, spends no gems and does not
        // unlock NONE.
        Find<ShopScreen>().OnUnlockRandomBtnClick();
        Assert.Equal(1000, GameData.Instance.Gems);
        Assert.False(GameData.Instance.IsBottleUnlocked(EBottleType.NONE));
    }

    static IEnumerable<EBottleType> Bottles(int first, int last)
    {
        // Inclusive range: for 1 and 8 the count is 8 - 1 + 1 = 8, giving enum values 1 through 8.
        return Enumerable.Range(first, last - first + 1).Select(i => (EBottleType)i);
    }

    static T Find<T>() where T : Component
    {
        // Returns the first component of type T on an active object. First throws if there is
        // none.
        return PlayerLoop.Objects.Select(o => o.GetComponent<T>()).First(c => c != null && c.gameObject.activeInHierarchy);
    }

    // The name of the model the bottle in the world carries.
    static string Model()
    {
        // Single requires BottleModel to hold exactly one child, and that child's name is
        // returned.
        return Commands.Name(PlayerLoop.Objects.First(o => o.name == "BottleModel").transform.Cast<Transform>().Single().gameObject);
    }

    /// <summary>
    /// The level is written to the save and then loaded by Restart, so the game starts at that
    /// index.
    /// </summary>
    void SetLevel(int level)
    {
        GameData.Instance.CurrentLevel = level;
        GameData.Instance.Save();
        Restart();
    }

    // Kicks from the main menu until the level is won.
    void Win()
    {
        Click("Backdrop");
        // Runs at most 40 rounds of 1.3 s, about 52 s of game time. It taps only while no
        // game-over header is shown, then stops on the win header.
        for (int i = 0; i < 40 && Text("GameOverHeader") != "LEVEL COMPLETED!"; i++)
        {
            Wait(1.3f);
            if (Text("GameOverHeader") == null)
            {
                Click("PlayBackdrop");
            }
        }
        Assert.Equal("LEVEL COMPLETED!", Text("GameOverHeader"));
    }

    /// <summary>
    /// Must follow a Save and come before Restart. The prefs file is a JSON map of strings, and
    /// exactly one key must start with "GameData". Its value is parsed as a JSON object, passed to
    /// edit, and written back as a string.
    /// </summary>
    void EditSave(System.Action<JObject> edit)
    {
        var prefs = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(prefsPath));
        string key = prefs.Keys.Single(k => k.StartsWith("GameData"));
        JObject save = JObject.Parse(prefs[key]);
        edit(save);
        prefs[key] = save.ToString();
        File.WriteAllText(prefsPath, JsonConvert.SerializeObject(prefs));
    }
}

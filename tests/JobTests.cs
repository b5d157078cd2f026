/*
 * Runs the game's scripts through Start.Launch and Start.Do, as the command-line start does, and
 * asserts on the objects, PlayerPrefs and console output that result. Each test begins with
 * Launch, which writes the saved-game file, puts the game's static fields back, clears the back
 * stack and points Console at a fresh writer, so no test sees another's state. That state, the
 * console and PlayerPrefs.txt are shared by the whole process, so the assembly attribute turns off
 * parallel runs. Objects are looked up by name among Engine.Objects, which holds the current scene
 * plus whatever persists across loads.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job, then the rules that the jobs rest on; each runs the scripts as the start joins them.
public class JobTests
{
    // The scripts' static state as a new process has it.
    private static readonly (FieldInfo, object)[] Initial = typeof(Constant).Assembly.GetTypes()
        .Where(t => t.Namespace == null && !t.IsNested)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();

    /// <summary>
    /// Replaced on each Launch; Printed searches everything written since then.
    /// </summary>
    private StringWriter output = new StringWriter();

    // A fresh app with the given saved game (key=value, space-separated); null keeps the saved file.
    private void Launch(string prefs = "", bool isNext = false)
    {
        // Spaces become line breaks, so "level=23 RemoveAds=1" becomes two key=value lines; an
        // empty string writes an empty file, which means no saved game.
        if (prefs != null) File.WriteAllText("PlayerPrefs.txt", prefs.Replace(' ', '\n'));
        // Puts back each static field's value from when this class was first loaded; a reference
        // field gets the same object back, so BackStack.stack would keep earlier tests' entries
        // without the Clear below.
        foreach (var (field, value) in Initial) field.SetValue(null, value);
        BackStack.stack.Clear();
        // Set after the reset and before Start.Launch so that the menu's first frame sees it.
        Constant.Isnext = isNext;
        output = new StringWriter();
        // Redirected before the launch so that prints from the first frame are caught.
        Console.SetOut(output);
        Start.Launch();
    }

    private static void Do(params string[] commands)
    {
        foreach (var c in commands) Start.Do(c);
    }

    /// <summary>
    /// Takes the last match, the newest object with that name; it throws when there is none.
    /// </summary>
    private static GameObject Obj(string name) { return Engine.Objects.Last(o => o.name == name); }

    private static bool Shown(string name) { return Obj(name).activeInHierarchy; }

    private static T Get<T>(string name) { return Obj(name).GetComponent<T>(); }

    private bool Printed(string line) { return output.ToString().Contains(line); }

    [Fact]
    public void MenuStart_LoadsSavedProgressAndShowsAdsAfterOneSecond()
    {
        Launch("level=23 RemoveAds=1 ChartBoastPart=1");
        Assert.Single(Engine.Objects, o => o.name == "MyTT");
        Assert.True(Printed("PString.ob"));
        Assert.True(Get<AudioSource>("MenuMusic").isPlaying);
        Assert.Equal(Obj("play"), BackStack.stack.Peek());
        Assert.Equal((23, 3), (Constant.currentLevel, Constant.NumberOfLevelUnlock));
        Assert.False(Shown("unlockAllEpisode"));
        Assert.False(Get<Button>("RemoveAds").interactable);
        Assert.True(Printed("Ad 1"));
        Assert.Equal(0, PlayerPrefs.GetInt("ChartBoastPart"));
        Assert.False(Printed("show_menu"));
        // wait:1 is 20 frames of 0.05 s; the banner and show_menu are expected only after them.
        Do("wait:1");
        Assert.True(Printed("Ad banner") && Printed("Utils.show_menu"));
    }

    [Fact]
    public void Navigation_OpensEpisodeAndLevelScreensAndGoesBack()
    {
        // level=11 is past 10, so episode 2 opens but episode 3 does not.
        Launch("level=11");
        Do("MainMenu.Play");
        Assert.True(Shown("Episode") && !Shown("play"));
        Assert.True(Get<Button>("Episode2").interactable);
        Assert.False(Get<Button>("Episode3").interactable);
        Do("MainMenu.OnEpisode2Click");
        Assert.True(Shown("EpisodeLevel2") && !Shown("Episode"));
        Do("MainMenu.OnBackPressed");
        Assert.True(Shown("Episode") && !Shown("EpisodeLevel2") && Shown("backButton"));
        Do("MainMenu.OnBackPressed");
        Assert.True(Shown("play") && !Shown("Episode") && !Shown("backButton"));
        Obj("LevelupDialog").SetActive(true);
        Do("MainMenu.CloseLevelUpDialog");
        Assert.False(Shown("LevelupDialog"));
    }

    [Theory]
    [InlineData(10, false, false)]
    [InlineData(21, true, true)]
    public void Episodes_OpenOnlyAboveLevels10And20(int level, bool second, bool third)
    {
        Launch("level=" + level);
        Do("MainMenu.Play");
        Assert.Equal((second, third), (Get<Button>("Episode2").interactable, Get<Button>("Episode3").interactable));
    }

    [Fact]
    public void Back_FromTheEpisodeOpenedByIsnext_ShowsAdsAndHidesBackAtTheRoot()
    {
        Launch("", isNext: true);
        Assert.True(Shown("Episode") && !Shown("play"));
        Do("MainMenu.OnBackPressed");
        Assert.False(Constant.Isnext);
        // Split gives one more part than there are matches, so two "Ad 1" lines split the output
        // into three parts.
        Assert.Equal(2, output.ToString().Split("Ad 1").Length - 1);
        Assert.True(Shown("play") && !Shown("Episode") && !Shown("backButton"));
    }

    [Fact]
    public void Settings_ToggleFromSavedStatusAndStaySaved()
    {
        // A status of 1 means muted, so both start muted; pressing sound once and music twice ends
        // with sound on and music muted, which must survive Quit and a relaunch.
        Launch("SoundStatus=1 MusicStatus=1");
        Assert.False(Get<AudioSource>("MenuMusic").isPlaying);
        Do("MainMenu.OnSettingPresssed");
        Assert.True(Shown("Setting") && Shown("SoundOff") && !Shown("SoundON") && Shown("MusicOFF") && !Shown("MusicON"));
        Assert.True(Shown("SettingBG") && Shown("SettingDown") && !Shown("SettingUp"));
        Assert.False(Get<SoundManager>("Sound").sounds[0].isPlaying);
        Do("MainMenu.OnSoundPressed", "MainMenu.OnMusicPressed");
        Assert.True(Shown("SoundON") && Shown("MusicON") && Get<AudioSource>("MenuMusic").isPlaying);
        Do("MainMenu.OnMusicPressed", "MainMenu.OnSettingDownPressed", "MainMenu.OnSettingBackPressed");
        Assert.False(Get<AudioSource>("MenuMusic").isPlaying);
        Assert.False(Shown("SettingBG") || Shown("Setting"));
        Engine.Quit();
        // null keeps the PlayerPrefs.txt that Quit has just written.
        Launch(null);
        Assert.Equal((false, true), (Constant.GetSoundStatus(), Constant.GetMusicStatus()));
    }

    [Fact]
    public void SoundOff_PlaysTheClickButNotTheSoundsAfterMuting()
    {
        Launch();
        // Sound starts unmuted, so the click, sound 0, is expected to play even though this press
        // mutes sound.
        Do("MainMenu.OnSoundPressed");
        var sounds = Get<SoundManager>("Sound").sounds;
        Assert.True(sounds[0].isPlaying);
        Assert.False(sounds[11].isPlaying || sounds[37].isPlaying);
        Assert.True(Constant.GetSoundStatus());
    }

    [Fact]
    public void RateUsAndMoreGames_OpenTheStore()
    {
        Launch();
        Do("MainMenu.RateUsPressed");
        Assert.True(Shown("rateUs") && !Shown("play"));
        Do("MainMenu.RateUsLater");
        Assert.True(!Shown("rateUs") && Shown("play"));
        Do("MainMenu.OnRateUSButtonPressed");
        Assert.True(Shown("rateUs"));
        Do("MainMenu.RateUs", "MainMenu.MoregamesPressed");
        Assert.True(!Shown("rateUs") && Shown("play"));
        Assert.True(Printed("OpenURL market://details?id=" + Constant.Package_Name));
        Assert.True(Printed("OpenURL " + Constant.More_App_URL));
    }

    [Fact]
    public void NextLevelLock_IsBoughtWithCoins()
    {
        // With 600 coins at level 3, unlocking level 4 costs 500 and leaves 100; Lock1_5 is not
        // the next level, so pressing it opens no dialog.
        Launch("level=3 PlayerCoins=600");
        Do("MainMenu.Play", "MainMenu.OnEpisode1Click");
        Assert.True(!Shown("Lock1_3") && Shown("Lock1_4"));
        Do("Lock1_5.OnLockedPressed");
        Assert.False(Shown("UnlockDialog"));
        Do("Lock1_4.OnLockedPressed");
        Assert.Equal("500", Get<Text>("UnlockLevelValue").text);
        Do("MainMenu.UnlockNextLevel");
        Assert.Equal((4, 100), (PlayerPrefs.GetInt(Constant.level), PlayerPrefs.GetInt(Constant.PlayerCoins)));
        Assert.False(Obj("Lock1_4").activeSelf || Shown("UnlockDialog"));
        Assert.Equal("100", Get<Text>("PlayerCoins").text);
    }

    [Theory]
    [InlineData(10, "2_1")]
    [InlineData(20, "3_1")]
    public void FirstLockOfTheNextEpisode_IsBoughtAtTheLastLevelBeforeIt(int level, string slot)
    {
        // 500 coins are exactly the cost, leaving 0: at level 10 the next lock is the first of
        // episode 2, and at 20 the first of episode 3.
        Launch("level=" + level + " PlayerCoins=500");
        Do("MainMenu.Play", "MainMenu.OnEpisode" + slot[0] + "Click", "Lock" + slot + ".OnLockedPressed", "MainMenu.UnlockNextLevel");
        Assert.Equal((level + 1, 0), (PlayerPrefs.GetInt(Constant.level), PlayerPrefs.GetInt(Constant.PlayerCoins)));
        Assert.False(Obj("Lock" + slot).activeSelf);
    }

    [Theory]
    [InlineData(14, "Lock2_4", false)]
    [InlineData(14, "Lock2_5", true)]
    [InlineData(20, "Lock2_10", false)]
    [InlineData(23, "Lock3_3", false)]
    [InlineData(23, "Lock3_4", true)]
    [InlineData(30, "Lock3_10", false)]
    public void Locks_FollowSavedProgress(int level, string name, bool shown)
    {
        Launch("level=" + level);
        // name[4] is the episode digit of "Lock<episode>_<slot>"; at level 14, Lock2_4 stands for
        // level 14 and is hidden, while Lock2_5, level 15, still shows.
        Do("MainMenu.Play", "MainMenu.OnEpisode" + name[4] + "Click");
        Assert.Equal(shown, Obj(name).activeSelf);
    }

    [Fact]
    public void MediumLock_ShiftsItsSlotOnce_AndTooFewCoinsOpenTheStore()
    {
        Launch("level=14 PlayerCoins=499");
        Do("MainMenu.Play", "MainMenu.OnEpisode2Click", "Lock2_5.OnLockedPressed");
        Assert.True(Shown("UnlockDialog"));
        // After two presses the lock's level reads 15, so the shift has happened only once.
        Do("MainMenu.OnEpisode2Click", "Lock2_5.OnLockedPressed");
        Assert.Equal(15, Get<LockedButtonController>("Lock2_5").level);
        // 499 coins fall one short of 500, so the store opens and the saved level and coins stay
        // as they were.
        Do("MainMenu.UnlockNextLevel");
        Assert.True(Shown("InAppsScreen") && Obj("Lock2_5").activeSelf);
        Assert.Equal((14, 499), (PlayerPrefs.GetInt(Constant.level), PlayerPrefs.GetInt(Constant.PlayerCoins)));
    }

    [Fact]
    public void Store_AsksBillingWhichAnswersUnpaid()
    {
        Launch();
        Do("MainMenu.OnInAppPressed");
        Assert.True(Shown("InAppsScreen"));
        // The billing stub answers buyItem unpaid, and Start.Do refuses the command-line
        // PurchaseSuccessful, so ads stay on.
        Do("MainMenu.buyItem:" + Constant.InApp_RemoveAds, "MainMenu.PurchaseSuccessful:" + Constant.Package_Name + "." + Constant.InApp_RemoveAds);
        Assert.True(Printed("Billing " + Constant.Package_Name + "." + Constant.InApp_RemoveAds + ": unpaid"));
        Assert.Equal(0, PlayerPrefs.GetInt("RemoveAds"));
        Assert.True(Get<Button>("RemoveAds").interactable);
        Do("MainMenu.OnRemoveAdsPressed", "MainMenu.OnInAppBackPressed");
        Assert.True(Printed("Remove Ads Selected") && !Shown("InAppsScreen"));
    }

    [Fact]
    public void PurchaseSuccessful_RemovesAdsOrUnlocksAllAndReloadsHome()
    {
        Launch();
        // Called directly, which gets past Start.Do's refusal; the Step after the call runs the
        // frame that follows the purchase.
        Get<MainMenuScript>("MainMenu").PurchaseSuccessful(Constant.Package_Name + "." + Constant.InApp_RemoveAds);
        Engine.Step();
        Assert.Equal(1, PlayerPrefs.GetInt("RemoveAds"));
        Assert.False(Get<Button>("RemoveAds").interactable);
        Get<MainMenuScript>("MainMenu").PurchaseSuccessful(Constant.Package_Name + "." + Constant.InApp_UnlockAllLevels);
        Engine.Step();
        Assert.Equal((10, 10), (PlayerPrefs.GetInt(Constant.level), Constant.currentLevel));
        Assert.False(Shown("unlockAllEpisode"));
    }

    [Fact]
    public void ChosenLevel_LoadsThroughLoadingAndPlacesThePlayer()
    {
        Launch("level=5");
        // OnLevelPressed:3 reaches the script as 3 through Engine.Call's conversion; the next
        // frame switches from loading to gameplay.
        Do("MainMenu.Play", "MainMenu.OnEpisode1Click", "MainMenu.OnLevelPressed:3");
        Assert.Equal(Constant.LoadingScreen, Engine.ActiveScene);
        Assert.True(Get<Image>("LoadingFiller").fillAmount < 1);
        Engine.Step();
        Assert.Equal(Constant.GameplayScreen, Engine.ActiveScene);
        // Selected_Level is 1-based, so level 3 uses the third template and the third player
        // start, (300, 0, 0).
        Assert.True(Shown("Level3(Clone)"));
        Assert.Equal("(300.0, 0.0, 0.0)", Obj("Player").transform.position.ToString());
        Assert.Single(Engine.Objects, o => o.name == "MyTT");
    }

    private void Gameplay()
    {
        Launch();
        // One frame of 0.05 s moves the game from the loading scene to gameplay.
        Do("MainMenu.OnLevelPressed:1", "wait:0.05");
    }

    [Fact]
    public void Drum_HurtsThePlayerOncePerTwoSecondsAndExplodes()
    {
        Gameplay();
        // Two crashes in a row cost 5 health only once, so 100 becomes 95; after wait:2, the next
        // crash takes it to 90.
        Do("crash:Drum,Player", "crash:Drum,Player");
        Assert.Equal(95f, Get<HealthScript>("Player").health);
        Assert.True(Shown("Explosion"));
        Do("wait:2", "crash:Drum,Player");
        Assert.Equal(90f, Get<HealthScript>("Player").health);
    }

    [Fact]
    public void OtherHazards_DoNotExplode_AndHurtOnlyThePlayer()
    {
        Gameplay();
        Obj("Drum").tag = "Hazard";
        // The crash with LevelLoader hurts nothing; only the crash with Player takes 100 to 95.
        Do("crash:Drum,LevelLoader", "crash:Drum,Player");
        Assert.Equal(95f, Get<HealthScript>("Player").health);
        Assert.False(Shown("Explosion"));
    }

    [Fact]
    public void FirstCrash_StopsTheCarThenTurnsCameraAndMenu()
    {
        Launch();
        Do("crash:Car,AnotherCar");
        Assert.False(Get<RCC_AICarController>("Car").enabled);
        Assert.Equal(0.35f, Get<RCC_CarControllerV3>("Car").minEngineSoundPitch);
        Assert.False(Get<Animator>("Menu").enabled);
        // wait:3 is 60 frames; the menu animator is expected to be on by then.
        Do("wait:3");
        Assert.True(Get<Animator>("Menu").enabled);
        var follow = Get<SmoothFollowMainMenu>("Main Camera");
        Assert.Equal(new[] { Obj("MenuView").transform, Obj("AnotherCar").transform }, follow.target);
    }

    [Fact]
    public void Isnext_ShowsTheMenuAtOnce()
    {
        Launch("", isNext: true);
        Assert.False(Get<RCC_AICarController>("Car").enabled || Shown("AnotherCar"));
        Assert.True(Get<Animator>("Menu").enabled);
        Assert.Equal(Obj("MenuView").transform, Get<SmoothFollowMainMenu>("Main Camera").target[0]);
    }

    [Fact]
    public void Camera_FollowsEachTargetInTurnAndPropTurns()
    {
        Launch();
        var camera = Obj("Main Camera").transform;
        // The camera sits 12 up and 20 behind the car at the origin; after wait:1 and wait:4.5 it
        // is at (10, 12, 10), the same offset from AnotherCar at (10, 0, 30), and 5 s later it is
        // back with the car.
        Assert.Equal("(0.0, 12.0, -20.0)", camera.position.ToString());
        float angle = Obj("Prop").transform.eulerAngles.y;
        Do("wait:1");
        // 20 degrees in 1 s of 20 frames, compared to 2 decimal places.
        Assert.Equal(angle + 20, Obj("Prop").transform.eulerAngles.y, 2);
        Do("wait:4.5");
        Assert.Equal("(10.0, 12.0, 10.0)", camera.position.ToString());
        Do("wait:5");
        Assert.Equal("(0.0, 12.0, -20.0)", camera.position.ToString());
    }

    [Fact]
    public void ExitOverlay_ShowsOnSseAndTapCallsAndroid()
    {
        Launch();
        Do("MyTT.sse");
        // Drawn is still empty after the frame that follows sse; the lines show one frame later.
        Assert.Empty(Engine.Drawn);
        Do("wait:0.05");
        Assert.Equal(new[] { "button (x:70, y:586, width:131.33, height:46) \"\"", "label (x:136.67, y:400, width:264.67, height:46) \"客服邮箱：support@mail.example\"" }, Engine.Drawn);
        // The tap at (100, 600) lies inside the button, whose x runs from 70 to 201.33 and whose y
        // runs from 586 to 632.
        Do("tap:100,600", "MyTT.addC:12");
        Assert.True(Printed("PString.ee"));
        Do("MyTT.hhe");
        Assert.Empty(Engine.Drawn);
        Assert.False(Printed("Exception"));
    }

    [Fact]
    public void EscapeShowsExitAd_AndQuitLogsExit()
    {
        Launch();
        // key:Escape holds the key down for one frame only.
        Do("key:Escape");
        Assert.True(Printed("Ad exit"));
        // Quit calls each live script's OnApplicationQuit, where the exit analytics line is
        // expected.
        Engine.Quit();
        Assert.True(Printed("Analytics Exit Game"));
    }
}

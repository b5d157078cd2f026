/*
 * Controls the main menu screens, settings, level unlocking and in-app purchases. Screens are
 * GameObjects on BackStack.stack: Start pushes the play screen as the base, Play and the episode
 * handlers push and show the next screen, and OnBackPressed hides the top one and reshows the one
 * beneath. Progress is stored in PlayerPrefs and mirrored into Constant statics that the lock
 * buttons, LevelLoader and Loading read. A lock button hands its UnlockLevel callback to
 * ShowNextLevelUnlockDialog, and UnlockNextLevel later spends coins and runs it. Purchases are
 * reported back through the IGSSInAppPurchases methods.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuScript : MonoBehaviour, IGSSInAppPurchases
{
    public GameObject InAppsScreen;

    public GameObject UnlockDialog;

    public Text UnlockLevelValue;

    public Transform unlockAllEpisode;

    public Transform unlockAllLevelEpisode01;

    public Transform unlockAllLevelEpisode02;

    public Transform unlockAllLevelEpisode03;

    public Image Episode1;

    public Image Episode2;

    public Image Episode3;

    public Image XpFiller;

    public Text PlayerLevel;

    public Text XpShowText;

    public Text Levelvalue;

    public Text PlayerCoins;

    private int Playerlevel;

    private float currentXp;

    private float MaxXp;

    /// <summary>
    /// Found by the Sound tag in Start. Most handlers call GetComponent on it without a null check,
    /// so the tagged object must exist in the scene.
    /// </summary>
    private GameObject SoundManager;

    public GameObject Episode;

    public GameObject play;

    public GameObject LevelupDialog;

    public GameObject rateUs;

    public GameObject EpisodeLevel1;

    public GameObject EpisodeLevel2;

    public GameObject EpisodeLevel3;

    public GameObject backButton;

    public GameObject MenuMusic;

    public GameObject SettingUp;

    public GameObject SettingDown;

    public GameObject RemoveAds;

    public GameObject SettingBG;

    public GameObject SoundON;

    public GameObject SoundOff;

    public GameObject MusicON;

    public GameObject MusicOFF;


    public GameObject Setting;
    /// <summary>
    /// Holds the callback from the pressed lock button, set in ShowNextLevelUnlockDialog and
    /// invoked by UnlockNextLevel.
    /// </summary>
    private Action LevelUnlock;


    private void Start() {

        UnityEngine.Debug.Log("Start");
        mydebug();
        this.SoundManager = GameObject.FindGameObjectWithTag("Sound");
        ConsoliPELDERIXUtills.logScreen("Main Menu");

        // A music status of true means music is off, as OnMusicPressed shows, so false starts the
        // menu track.
        if (!Constant.GetMusicStatus())
        {
            this.MenuMusic.GetComponent<AudioSource>().Play();
        }
        else {
            this.MenuMusic.GetComponent<AudioSource>().Stop();
        }

        // Invoke finds the method by its name string, so renaming showAds would silently stop this
        // call.
        Invoke("showAds", 1);

        if (Constant.Isnext)
        {
            BackStack.stack.Push(this.play);
            // Play runs here before the saved level is read below, so its episode checks see the
            // Constant.currentLevel value already in memory.
            this.Play();
        }
        else
        {
            showAdsOnSomeEvent();
            // The play screen is always the bottom of the stack, which OnBackPressed relies on to
            // know when the root is reached.
            BackStack.stack.Push(this.play);
        }

        // Only a saved level above 1 overwrites the statics. NumberOfLevelUnlock keeps the last
        // digit, so saved level 23 gives 3.
        if (PlayerPrefs.GetInt(Constant.level) > 1)
        {
            Constant.currentLevel = PlayerPrefs.GetInt(Constant.level);
            Constant.NumberOfLevelUnlock = (PlayerPrefs.GetInt(Constant.level) % 10);
        }
        // From level 10 the offer to unlock every episode is hidden.
        if (Constant.currentLevel >= 10 ) { 
            this.unlockAllEpisode.gameObject.SetActive(false);
        }
        if (PlayerPrefs.GetInt("RemoveAds", 0) == 1)
        {
            this.RemoveAds.GetComponent<Button>().interactable = false;
        }

    }

    void UpdateCoins()
    {
        // Reads the coin balance from PlayerPrefs, so it reflects a deduction only if it is called
        // after the write.
        PlayerCoins.text =  PlayerPrefs.GetInt(Constant.PlayerCoins).ToString();
    }

    void showAds()
    {
        ConsoliPELDERIXUtills.showBanner();
        show_menu();
    }

    private void OnApplicationQuit()
    {
        ConsoliPELDERIXUtills.logScreen("Exit Game");
    }

    private void LevelUp()
    {
        UnityEngine.Debug.Log("LevelUp");
        Constant.CurrentXP = 0f;
        // The XP cap grows by 150 on each level-up, for example from 300 to 450, and XP restarts
        // at zero.
        Constant.MaxXp += 150f;
        this.Levelvalue.text = Constant.Playerlevel.ToString();
        this.UpdateHud();
    }

    private void UpdateHud()
    {
        this.PlayerLevel.text = Constant.Playerlevel.ToString();
        this.XpShowText.text = Constant.CurrentXP.ToString() + " / " + Constant.MaxXp.ToString();
        this.FillerXP(this.XpFiller, Constant.CurrentXP, Constant.MaxXp);
    }

    private void FillerXP(Image Filler, float currentvalue, float Maxvalue)
    {
        // The ratio gives the bar's fill, for example 75 of 150 gives 0.5. A Maxvalue of 0 yields
        // infinity or NaN from float division rather than an exception.
        Filler.fillAmount = currentvalue / Maxvalue;
    }

    private void Update()
    {
        // Escape, which is the Android back key, shows the exit ad instead of navigating the
        // stack.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ConsoliPELDERIXUtills.showExitAd ();
        }
    }

    public void Play()
    {
        // A Java object is built just to call its static show_banner. AndroidJavaObject works only
        // on the Android player, and the same block repeats in the handlers below.
        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        UnityEngine.Debug.Log("Play");

        if (this.SoundManager != null)
        {
            this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        }

        // Pushing Episode makes it the top of the stack, so a back press hides it and reshows the
        // play screen.
        BackStack.stack.Push(this.Episode);
        if (this.Episode != null)
        {
            this.Episode.SetActive(true);
        }

        if (this.play != null)
        {
            this.play.SetActive(false);
        }

        // The checks are strict, so episode 2 opens from level 11 and episode 3 from level 21.
        if (Constant.currentLevel > 10 && this.Episode2.gameObject != null)
        {
            UnityEngine.Debug.Log("currentLevel10");
            this.Episode2.gameObject.GetComponent<Button>().interactable = true;
        }

        if (Constant.currentLevel > 20 && this.Episode3.gameObject != null)
        {
            UnityEngine.Debug.Log("currentLevel20");
            this.Episode3.gameObject.GetComponent<Button>().interactable = true;
        }

    }

    public void CloseLevelUpDialog()
    {
        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        UnityEngine.Debug.Log("CloseLevelUpDialog");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        this.LevelupDialog.SetActive(false);
    }

    public void OnEpisode1Click()
    {
        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        // Each episode click pushes its level list, so a back press returns to the episode screen.
        BackStack.stack.Push(this.EpisodeLevel1);
        this.Episode.SetActive(false);
        this.EpisodeLevel1.SetActive(true);
    }

    public void OnEpisode2Click()
    {
        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        BackStack.stack.Push(this.EpisodeLevel2);
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        this.Episode.SetActive(false);
        this.EpisodeLevel2.SetActive(true);
    }

    public void OnEpisode3Click()
    {
        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        BackStack.stack.Push(this.EpisodeLevel3);
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        this.Episode.SetActive(false);
        this.EpisodeLevel3.SetActive(true);
    }

    public void loadGameplayScene()
    {

        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        UnityEngine.Debug.Log("loadGameplayScene");
        // The scene is about to change, so the stack is emptied and the next menu's Start builds
        // it again.
        BackStack.stack.Clear();
        Constant.Isnext = false;
        Constant.LevelBaseCoins = 0;
        // The loading scene's Loading component reads CurrentScene and loads that scene
        // asynchronously.
        Constant.CurrentScene = Constant.GameplayScreen;
        Application.LoadLevel(Constant.LoadingScreen);

    }

    public void OnLevelPressed(int level)
    {
        // The button's level becomes Selected_Level, which LevelLoader treats as 1-based.
        Constant.Selected_Level = level;
        loadGameplayScene();
    }

    /// <summary>
    /// Needs at least two entries on the stack. Pop on an empty stack, or Peek after the last pop,
    /// throws InvalidOperationException.
    /// </summary>
    public void OnBackPressed()
    {
        UnityEngine.Debug.Log("OnBackPressed");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        if (Constant.Isnext)
        {
            Constant.Isnext = false;
            ConsoliPELDERIXUtills.showAd(1);
        }
        GameObject a = BackStack.stack.Pop();

        // When only the base screen remains, the back button is hidden and an ad is shown.
        if (BackStack.stack.Count == 1)
        {
            backButton.SetActive(false);
            ConsoliPELDERIXUtills.showAd(1);

        }
        a.SetActive(false);
        BackStack.stack.Peek().SetActive(true);
    }

    public void OnSoundPressed()
    {
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        // A sound status of false means sound is currently on, so this branch mutes it, shows the
        // off icon and returns before the unmute branch below.
        if (!Constant.GetSoundStatus())
        {
            ConsoliPELDERIXUtills.logScreen("Setting:Sounds:OFF");
            SoundOff.SetActive(true);
            SoundON.SetActive(false);
            Constant.SetSoundStatus(true);
            this.SoundManager.GetComponent<SoundManager>().PlaySound(11);
            this.SoundManager.GetComponent<SoundManager>().PlaySound(37);
            return;
        }
        ConsoliPELDERIXUtills.logScreen("Setting:Sounds:ON");
        SoundOff.SetActive(false);
        SoundON.SetActive(true);
        Constant.SetSoundStatus(false);

    }

    public void OnMusicPressed()
    {
        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        if (!Constant.GetMusicStatus())
        {
            ConsoliPELDERIXUtills.logScreen("Setting:Music:OFF");
            MusicOFF.SetActive(true);
            MusicON.SetActive(false);
            Constant.SetMusicStatus(true);
            this.MenuMusic.GetComponent<AudioSource>().Stop();
            return;
        }
        ConsoliPELDERIXUtills.logScreen("Setting:Music:ON");
        MusicOFF.SetActive(false);
        MusicON.SetActive(true);
        Constant.SetMusicStatus(false);
        this.MenuMusic.GetComponent<AudioSource>().Play();
    }

    public void RateUs()
    {
        ConsoliPELDERIXUtills.logScreen("Rate US MENU:YES");
        this.rateUs.SetActive(false);
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        this.play.SetActive(true);
        Application.OpenURL("market://details?id=" + Constant.Package_Name);
    }

    public void RateUsLater()
    {
        ConsoliPELDERIXUtills.logScreen("Rate US MENU:NO");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        this.play.SetActive(true);
        this.rateUs.SetActive(false);
    }

    public void OnRateUSButtonPressed()
    {
        this.rateUs.SetActive(true);
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
    }

    public void OnSettingUpPressed()
    {
        UnityEngine.Debug.Log("OnSettingUpPressed");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        this.SettingBG.SetActive(true);
        this.SettingUp.SetActive(false);
        this.SettingDown.SetActive(true);
    }

    public void OnSettingDownPressed() {
        UnityEngine.Debug.Log("OnSettingDownPressed");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        this.SettingBG.SetActive(false);
        this.SettingUp.SetActive(true);
        this.SettingDown.SetActive(false);
    }

    public void OnRemoveAdsPressed() {
        ConsoliPELDERIXUtills.logScreen("Remove Ads Selected");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
    }

    public void OnSettingPresssed()
    {
        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        UnityEngine.Debug.Log("OnSettingPresssed");
        ConsoliPELDERIXUtills.logScreen("Setting:Sounds/Music");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        this.Setting.SetActive(true);

        // When settings open, the sound and music icons are set to match the stored flags, since
        // true means muted for both.
        if (!Constant.GetSoundStatus())
        {
            if (SoundOff != null)
            {
                SoundOff.SetActive(false);
            }
            else
            {
                UnityEngine.Debug.Log("SoundOFF null");
            }
            if (SoundON != null)
            {
                SoundON.SetActive(true);
            }
            else
            {
                UnityEngine.Debug.Log("SoundON null");
            }
        }
        else
        {
            if (SoundOff != null)
            {
                SoundOff.SetActive(true);
            }
            else
            {
                UnityEngine.Debug.Log("SoundOFF null");
            }
            if (SoundON != null)
            {
                SoundON.SetActive(false);
            }
            else
            {
                UnityEngine.Debug.Log("SoundON null");
            }
        }

        if (!Constant.GetMusicStatus())
        {
            MusicOFF.SetActive(false);
            MusicON.SetActive(true);
        }
        else
        {
            MusicOFF.SetActive(true);
            MusicON.SetActive(false);
        }
        // Opening settings also expands the settings dropdown.
        OnSettingUpPressed();
    }

    public void RateUsPressed()
    {
        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        ConsoliPELDERIXUtills.logScreen("Rate US Button");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        if (this.rateUs != null)
        {
            this.rateUs.SetActive(true);
        }
        else
        {
            UnityEngine.Debug.Log("rateUs null");
        }
        // The rate dialog takes the play screen's place until RateUs or RateUsLater shows play
        // again.
        this.play.SetActive(false);
        OnSettingUpPressed();

    }

    public void MoregamesPressed() {

        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        ConsoliPELDERIXUtills.logScreen("More Games");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);

        Application.OpenURL(Constant.More_App_URL);
        UnityEngine.Debug.Log("MoregamesPressed");
    }

    public void OnSettingBackPressed()
    {
        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        UnityEngine.Debug.Log("OnSettingBackPressed");
        ConsoliPELDERIXUtills.logScreen("Setting Close");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        this.Setting.SetActive(false);
    }


    private void showAdsOnSomeEvent()
    {
        // The flag allows one ad per Start and is then cleared, so later Starts show none unless
        // it is set to 1 again. Both branches show the same ad and only toggle MM_Ad_Call between
        // 0 and 1.
        if (PlayerPrefs.GetInt("ChartBoastPart")==1) {
            if (PlayerPrefs.GetInt("MM_Ad_Call") == 0)
            {
                ConsoliPELDERIXUtills.showAd(1);
                UnityEngine.Debug.Log("MM AD HZ");
                PlayerPrefs.SetInt("MM_Ad_Call",1);
            }
            else {
                ConsoliPELDERIXUtills.showAd(1);
                UnityEngine.Debug.Log("MM AD Unity");
                PlayerPrefs.SetInt("MM_Ad_Call", 0);
            }
            PlayerPrefs.SetInt("ChartBoastPart",0);
        }
    }


    public void ShowNextLevelUnlockDialog(Action UnlockLevel) {

        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        UnityEngine.Debug.Log("ShowNextLevelUnlockDialog");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        UnlockDialog.SetActive(true);
        // NextLevelUnlockValue is the coin price shown in the dialog and checked in
        // UnlockNextLevel.
        UnlockLevelValue.text = Constant.NextLevelUnlockValue + "";
        // Closes the current level list by popping it from the stack, which returns to the episode
        // screen behind the dialog.
        this.OnBackPressed();
        LevelUnlock = UnlockLevel;

    }

    public void OnInAppBackPressed()
    {
        UnityEngine.Debug.Log("OnInAppBackPressed");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        this.InAppsScreen.SetActive(false);
    }
    public void OnInAppPressed()
    {
        UnityEngine.Debug.Log("OnInAppPressed");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        this.InAppsScreen.SetActive(true);
    }


    public void UnlockNextLevel() {
        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        UnityEngine.Debug.Log("UnlockNextLevel");
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        UnlockDialog.SetActive(false);
        // UnlockNextLevel must follow ShowNextLevelUnlockDialog, or LevelUnlock is null when
        // invoked. For example, at price 500 and 650 coins, the saved level goes up by one, 150
        // coins remain, and the lock hides.
        if (Constant.NextLevelUnlockValue <= PlayerPrefs.GetInt(Constant.PlayerCoins))
        {
            PlayerPrefs.SetInt(Constant.level, Constant.currentLevel + 1);
            Constant.currentLevel = Constant.currentLevel + 1;
            PlayerPrefs.SetInt(Constant.PlayerCoins, PlayerPrefs.GetInt(Constant.PlayerCoins) - Constant.NextLevelUnlockValue);
            LevelUnlock();
            Constant.IsNextLevelUnlock = true;
            UpdateCoins();
        }
        else {
            // With too few coins the dialog closes and the in-app store opens instead.
            InAppsScreen.SetActive(true);
        }
    }

    public void buyItem(string inappID)
    {
        this.SoundManager.GetComponent<SoundManager>().PlaySound(0);
        ConsoliPELDERIXUtills.logScreen("InApp:Selected:" + inappID);
        // The store product id is the package name, a dot and inappID, and PurchaseSuccessful
        // matches on the same form.
        PELDERIXInAppPurchases.PurchaseItem(Constant.Package_Name + "." + inappID, this);
    }

    public void PurchaseSuccessful(string sku)
    {
        UnityEngine.Debug.Log("PurchaseSuccessful");
        // Removing ads disables the button and reloads the home scene.
        if (sku.Equals(Constant.Package_Name + "." + Constant.InApp_RemoveAds))
        {
            ConsoliPELDERIXUtills.removeAds();
            ConsoliPELDERIXUtills.logScreen("InApp: Ads Removed successfully:");
            this.RemoveAds.GetComponent<Button>().interactable = false;
            Application.LoadLevel(Constant.HomeScreen);

        }
        else if (sku.Equals(Constant.Package_Name + "." + Constant.InApp_UnlockAllLevels))
        {
            // The saved level becomes 10, so the reloaded menu's Start sets currentLevel 10 and
            // NumberOfLevelUnlock 0 and hides the unlock-all offer. The stack is cleared so that
            // Start can rebuild it.
            this.unlockAllEpisode.gameObject.SetActive(false);
            PlayerPrefs.SetInt(Constant.level, 10);
            PlayerPrefs.Save();
            BackStack.stack.Clear();
            ConsoliPELDERIXUtills.logScreen("InApp:Unlock All Levels successfully");
            Application.LoadLevel(Constant.HomeScreen);
        }
    }

    private void SaveCoins(int coins)
    {
        // Adds to the stored balance and saves at once. Negative coins lower it.
        PlayerPrefs.SetInt(Constant.PlayerCoins, PlayerPrefs.GetInt(Constant.PlayerCoins) + coins);
        PlayerPrefs.Save();
    }

    public void PurchaseCanceled(string sku)
    {
    }

    public void mydebug()
    {
        MyTween.get_tw();
        AndroidJavaObject aClass = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.PString");
        aClass.CallStatic("ob");
    }

    public void show_menu()
    {
        UnityEngine.Debug.Log("show_menu");
        AndroidJavaObject aClass = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        // Called from showAds right after the banner request, one second after Start.
        aClass.CallStatic("show_menu");
    }

}

/*
 * Lock overlay for one level button. refreshLevel hides the lock once the player's progress
 * reaches its level and shows it otherwise. Small, medium and high locks use different progress
 * counters. Pressing a lock first turns a medium or high slot number into an absolute level. If
 * that level is the next one, the menu's unlock dialog opens with UnlockLevel as its callback, and
 * the callback hides the lock once the coins are spent.
 */
using System;
using UnityEngine;

public class LockedButtonController : MonoBehaviour
{
    public int LevelNumber;

    public bool IsSmallLevel = false;

    public bool IsMediumLevel = false;

    public bool IsHighLevel = false;

    public int level = 1;

    public MainMenuScript menu;

    public Action LevelUnlock;

    private void Start() {
        // LevelNumber keeps the value level had at Start, so OnLockedPressed can tell whether
        // level has already been shifted.
        this.LevelNumber = level;
        refreshLevel();
    }
    private void Update()
    {
    }

    public void refreshLevel() {
        if (this.IsSmallLevel) {
            // Small locks compare the absolute saved level against level directly.
            if (Constant.currentLevel >= level) {
                this.gameObject.SetActive(false);
            }
            else {
                this.gameObject.SetActive(true);
            }
        }
        
        if (this.IsMediumLevel) {
            // Below level 20 the medium locks compare against NumberOfLevelUnlock, which Start sets
            // to the saved level mod 10, so level is a 1-10 slot here; for example saved level 14
            // gives 4.
            if (Constant.currentLevel < 20) {
                if (Constant.NumberOfLevelUnlock >= level) {
                    this.gameObject.SetActive(false);
                }
                else {
                    this.gameObject.SetActive(true);
                }

            } else if (Constant.currentLevel >= level) {
                this.gameObject.SetActive(false);
            } else {
                this.gameObject.SetActive(true);
            }
         }

        if (this.IsHighLevel)
        {
            // High locks use the same mod-10 slot scheme below level 30 and the absolute level
            // from 30 on.
            if (Constant.currentLevel < 30)
            {
                if (Constant.NumberOfLevelUnlock >= level)
                {
                    this.gameObject.SetActive(false);
                }
                else
                {
                    this.gameObject.SetActive(true);
                }

            }
            else if (Constant.currentLevel >= level)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);
            }
        }
    }

    public void OnLockedPressed()
    {
        UnityEngine.Debug.Log("OnLockedPressed");
        if (IsMediumLevel) {
            // From level 10 a medium lock's slot number becomes an absolute level (slot + 10). The
            // LevelNumber check makes this happen only on the first press.
            if (Constant.currentLevel >= 10) {
                if (LevelNumber == level) {
                    level = level + 10;
                }
            }
        }
        if (IsHighLevel)
        {
            if (Constant.currentLevel >= 20)
            {
                if (LevelNumber == level)
                {
                    level = level + 20;
                }
            }
        }
        // Only the lock for exactly the next level opens the dialog. For example, at level 14 a
        // medium slot 5 becomes 15, which matches 14 + 1.
        if (Constant.currentLevel + 1 == level) { 
            // The stored callback is passed to the menu, whose UnlockNextLevel calls it after
            // deducting the coins.
            LevelUnlock = UnlockLevel;
            menu.ShowNextLevelUnlockDialog(LevelUnlock);
        }

    }
    public void UnlockLevel() {
        this.gameObject.SetActive(false);
    }

}

/*
 * Runs the game screen through a level's life cycle and the power-up actions on the grid, as part
 * of the CIGameScreen MonoBehaviour. Level begin either resumes a saved half-finished game or
 * starts a fresh level. Completion, failure, pre-failure and pause first pause the player, then
 * pass a callback to CIScreenshotGrab.addBlurBackground, and that callback swaps the game panel
 * for the matching dialog. Grid actions change CIGameManager cell data, call refreshAllCells, and
 * schedule follow-up steps with Invoke by method name, so the delays set the order of steps. State
 * is shared through the CIGamePlayer and CIGameManager singletons, and the word finder builds its
 * input on a worker thread while a coroutine polls a flag until the thread is done.
 */
#region Legacy support

using System;

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Zalretra.Utilities;
using Zalretra.GameEngine;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.DictionaryAPI;
using Zalretra.LocalizationManager;

#endregion

public partial class CIGameScreen : MonoBehaviour, AlertBackgroundSpriteProvider
{
    #region Private Methods

    /// <summary>
    /// Restores a half-finished game: loads the saved player state, reads the level number from the
    /// saved game dictionary, runs initLevel and the player's resumeGame, then reapplies the saved
    /// hint provider and hint count to the power-up manager. mCurrentLevel is assigned after
    /// loadGame and before initLevel. postResumeGame runs 0.5 s later.
    /// </summary>
    private void resumeGame()
    {
        mGameScreen.SetActive(true);
        CIGamePlayer.Instance().loadGame();
        // Convert.ToInt16 throws OverflowException for a stored value outside -32768..32767.
        CIGamePlayer.Instance().mCurrentLevel =
            System.Convert.ToInt16(CIGamePlayer.Instance().mCurrentGame["mCurrentLevel"]);
        CIGameManager.Instance().initLevel();
        CIGamePlayer.Instance().resumeGame();

        // The hint friend id is only pushed when one was saved; with null the manager keeps its
        // current friend id.
        if (CIGamePlayer.Instance().mCurrentHintProviderId != null)
        {
            PowerupManager.SharedInstance().SetHintFriendId(CIGamePlayer.Instance().mCurrentHintProviderId);
        }

        // A saved hint count only overrides the refill (hint) power-up value when it is positive; with
        // zero or less the manager keeps whatever value it already had.
        if (CIGamePlayer.Instance().mCurrentHintCount > 0)
        {
            PowerupManager.SharedInstance().SetPowerupValue(PowerupType.kPowerupTypeStratergizer,
                (int) PowerupStratergizerType.kPowerupStratergizerTypeRefill, PowerupParam.kPowerupParamValue,
                CIGamePlayer.Instance().mCurrentHintCount);
        }

        // The grid is made fully transparent here; nothing in this method restores its alpha.
        UIWidget pWidget = mGridWidget.GetComponent<UIWidget>();
        pWidget.alpha = 0.0f;

        // OnEnable is called directly, after the saved hint values above are applied, instead of
        // waiting for Unity to call it on activation.
        mGameScreen.GetComponent<PowerupButtonController>().OnEnable();
        Invoke("postResumeGame", 0.5f);
    }

    /// <summary>
    /// Entry point for starting a level. A half-finished save always takes priority. Otherwise the
    /// "isFirstPlay" preference picks the path: while it is 0 the level starts at once and the
    /// level-begin screen is skipped; once it is 1 the level-begin dialog is shown with the game
    /// paused.
    /// </summary>
    public void levelBegin()
    {
        hideStarAndProgressBar();
        if (CIGamePlayer.Instance().hasHalfCompleteGame())
        {
            resumeGame();
        }
        else
        {
            if (PlayerPrefs.GetInt("isFirstPlay", 0) == 0)
            {
                // The flag is only set to 1 when the current level is 2 or higher or more than two
                // levels are complete. For example, on level 1 with two levels done it stays 0, so
                // the next begin takes this same direct path again.
                if (CIGamePlayer.Instance().mCurrentLevel >= 2 ||
                    CIGameManager.Instance().getNumberOfLevelsCompleted() > 2)
                {
                    PlayerPrefs.SetInt("isFirstPlay", 1);
                }

                // Each direct start grants the default hint count with an empty friend id.
                PowerupManager.SharedInstance().TookHintFromFriend(string.Empty, PowerupManager.SharedInstance().getDefaultHintCount());
                mLevelBegin.SetActive(false);
                mGameScreen.SetActive(true);
                initLevel();
                // refreshAllCells is deferred 0.1 s so it runs after initLevel has rebuilt the
                // level.
                Invoke("refreshAllCells", 0.1f);
                // The racing-friend prefab is created only when the container has no child, so
                // later begins reuse the existing one; in that case mRacingFriend must still refer
                // to it from an earlier call. The iPhone prefab is placed at (-100, 220), the
                // other at the container's origin.
                if (mRacingFriendContainer.transform.childCount <= 0)
                {
                    if (isIphone)
                    {
                        mRacingFriend =
                            GameObject.Instantiate(Resources.Load("Prefabs/RacingFriendIPhone")) as GameObject;
                        mRacingFriend.transform.parent = mRacingFriendContainer.transform;
                        mRacingFriend.transform.localPosition = new Vector3(-100f, 220f, 0.0f);
                        mRacingFriend.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        mRacingFriend.GetComponent<CompetitiveFriend>().setLeaderBoardForCell(mLevelBeginLeaderBoard);
                    }
                    else
                    {
                        mRacingFriend =
                            GameObject.Instantiate(Resources.Load("Prefabs/RacingFriend")) as GameObject;
                        mRacingFriend.transform.parent = mRacingFriendContainer.transform;
                        mRacingFriend.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                        mRacingFriend.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        mRacingFriend.GetComponent<CompetitiveFriend>().setLeaderBoardForCell(mLevelBeginLeaderBoard);
                    }
                }

                // The competitive friend is reset to cell 0 on every direct start, whether the
                // prefab was just created or reused.
                mRacingFriend.GetComponent<CompetitiveFriend>().setCompetitiveFriendCell(0, false);
            }
            else
            {
                // The game is held paused, and not over, while the level-begin dialog is up;
                // starting play is left to CILevelBeginController.levelBeginAction.
                CIGamePlayer.Instance().mGamePaused = true;
                CIGamePlayer.Instance().mGameOver = false;

                mGameScreen.SetActive(false);
                mCombopackObject.SetActive(false);
                mLevelBegin.SetActive(true);

                CILevelBeginController pLevelBeginController = mLevelBegin.GetComponent<CILevelBeginController>();
                pLevelBeginController.levelBeginAction();
            }
        }
    }

    /// <summary>
    /// Handles a won level: ends any power-up tutorial, clears the animating flag and deletes the
    /// saved game. Quest levels go straight to the map, with the next-level animation flag set and
    /// the quest state at eQuestEnd. Other levels show the complete dialog through the blur
    /// callback, but only when the level-begin panel is not active; when it is active, this method
    /// shows no dialog.
    /// </summary>
    private void levelComplete()
    {
        #region GOTYEHACK

        if (CIPowerupTutorial.Instance().isShowingTutorial())
        {
            CIPowerupTutorial.Instance().endTutorial();
        }

        #endregion

        CIGamePlayer.Instance().setAnimating(false);
        CIGamePlayer.Instance().deleteGame();

        CIUtilities.PlaySound(mDialogSound);

        CIGamePlayer.Instance().mGamePaused = true;
        updateBackground(255);

        if (CIGamePlayer.Instance().mQuestState != CIQuestState.eQuestNone)
        {
            CIGamePlayer.Instance().mShowNextLevelAnim = LevelMapState.eJustShowNextLevelAnim;

            CIGamePlayer.Instance().mQuestState = CIQuestState.eQuestEnd;
            switchToMap();
        }
        else
        {
            if (!mLevelBegin.activeSelf)
            {
                CIScreenshotGrab.SharedInstance()
                    .addBlurBackground(new CIScreenshotGrab.ScreenCaptureDelegate(this.postLevelComplete),
                        -1);
            }
        }
    }

    /// <summary>
    /// Blur callback for a won level; it hides the game panel and the combo pack before starting
    /// the level-complete controller.
    /// </summary>
    private void postLevelComplete()
    {
        mGameScreen.SetActive(false);
        mCombopackObject.SetActive(false);
        CILevelCompleteController pLevelCompleteController =
            mLevelComplete.GetComponent<CILevelCompleteController>();
        pLevelCompleteController.levelCompleteAction();
    }

    /// <summary>
    /// A failed level deletes the saved game before the blurred fail dialog appears.
    /// </summary>
    private void levelFail()
    {
        CIUtilities.PlaySound(mDialogSound);
        CIGamePlayer.Instance().deleteGame();
        CIGamePlayer.Instance().mGamePaused = true;
        CIScreenshotGrab.SharedInstance()
            .addBlurBackground(new CIScreenshotGrab.ScreenCaptureDelegate(this.postLevelFail),
                20);
    }

    private void postLevelFail()
    {
        mGameScreen.SetActive(false);
        mCombopackObject.SetActive(false);
        mLevelFail.SetActive(true);
        CILevelFailController pLevelFailController = mLevelFail.GetComponent<CILevelFailController>();
        pLevelFailController.levelFailAction();
    }

    /// <summary>
    /// Unlike levelFail, this neither deletes the saved game nor plays the dialog sound; it only
    /// pauses and shows the pre-failure dialog through the blur callback.
    /// </summary>
    private void levelPreFail()
    {
        CIGamePlayer.Instance().mGamePaused = true;
        CIScreenshotGrab.SharedInstance()
            .addBlurBackground(new CIScreenshotGrab.ScreenCaptureDelegate(this.postLevelPreFail),
                20);
    }

    private void postLevelPreFail()
    {
        mGameScreen.SetActive(false);
        mCombopackObject.SetActive(false);
        mLevelPreFail.SetActive(true);
        CILevelPreFailureController pLevelPreFailureController =
            mLevelPreFail.GetComponent<CILevelPreFailureController>();
        pLevelPreFailureController.levelFailAction();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Only clears the animating flag.
    /// </summary>
    private void postPauseGame()
    {
        CIGamePlayer.Instance().setAnimating(false);
    }

    /// <summary>
    /// Toggles pause. The animating flag is raised first, and the completion callback of each
    /// branch (animatePausMenu or pauseAnimationOver) clears it. When the level is already won,
    /// nothing else runs.
    /// </summary>
    public void levelPause()
    {
        CIGamePlayer.Instance().setAnimating(true);

        if (!CIGamePlayer.Instance().hasLevelWon())
        {
            // Already paused: the pause dialog is animated closed, and iTween then calls
            // animatePausMenu on this gameObject by name to bring the game back.
            if (IsGamePaused())
            {
                endWeatherUpdate();
                CIGameManager.Instance().animateCloseDialog(mPauseScreen,
                    iTween.Hash("oncomplete", "animatePausMenu", "oncompletetarget", gameObject));
            }
            else
            {
                // Any weather effect that is playing is stopped before the screenshot is taken for
                // the blur.
                CIWeatherEffectsManager pWeatherManager = gameObject.GetComponent<CIWeatherEffectsManager>();
                if (pWeatherManager.mIsShowingEffect != CIWeatherEffectsManager.CIWeatherEffects.eNone)
                {
                    pWeatherManager.stopEffect(pWeatherManager.mIsShowingEffect);
                }

                // Quest levels show no level number; other levels show "Level N", for example
                // "Level 7".
                if (CIGamePlayer.Instance().mQuestState != CIQuestState.eQuestNone)
                {
                    mLeveNumberLabel.text = string.Empty;
                }
                else
                {
                    mLeveNumberLabel.text = "Level " + CIGamePlayer.Instance().mCurrentLevel;
                }

                updateGraphics();
                CIScreenshotGrab.SharedInstance()
                    .addBlurBackground(new CIScreenshotGrab.ScreenCaptureDelegate(this.levelPaused),
                    -1);
            }
        }
    }

    /// <summary>
    /// Called by iTween through the string "animatePausMenu", so renaming it breaks the resume
    /// without a compile error. It shows a hidden tutorial again, swaps the pause screen for the
    /// game, unpauses, clears the animating flag and reports the resume.
    /// </summary>
    private void animatePausMenu()
    {
        if (CITutorialController.Instance().isShowingTutorial())
        {
            CITutorialController.Instance().unHideTutorial();
        }
        mGameScreen.SetActive(true);
        mPauseScreen.SetActive(false);
        CIGamePlayer.Instance().mGamePaused = false;
        CIGamePlayer.Instance().setAnimating(false);
        OnFlurryTimeGameResumed();
    }

    /// <summary>
    /// Blur callback for pausing: it swaps to the pause screen and slides the dialog in over 0.8 s,
    /// with pauseAnimationOver as the iTween completion callback.
    /// </summary>
    public void levelPaused()
    {
        mGameScreen.SetActive(false);
        mPauseScreen.SetActive(true);
        CIGamePlayer.Instance().mGamePaused = true;
        CIGameManager.Instance().animateDialog(mPauseScreen,
            iTween.Hash("x", -1, "time", 0.8, "oncomplete", "pauseAnimationOver", "oncompletetarget", gameObject));
        OnFlurryTimeGamePaused();
    }

    public void endWeatherUpdate()
    {
    }

    /// <summary>
    /// Clears the animating flag, and calls pauseGame only when IsGamePaused returns false.
    /// </summary>
    void pauseAnimationOver()
    {
        CIGamePlayer.Instance().setAnimating(false);
        if (!IsGamePaused())
        {
            pauseGame();
        }
    }

    /// <summary>
    /// Turns each hint counter into three dots (children 1 to 3 of the hint object). A cached word
    /// count of 0 to 3 lights that many dots in order, so 2 gives enabled, enabled, disabled. Any
    /// other count leaves the sprites as they were. Both tile types are refreshed on every call.
    /// </summary>
    void postUpdateHints()
    {
        UISprite pHint1;
        UISprite pHint2;
        UISprite pHint3;

        if (CIGameManager.Instance().hasGreenTile())
        {
            pHint1 = mGreenHint.transform.GetChild(1).GetComponent<UISprite>();
            pHint2 = mGreenHint.transform.GetChild(2).GetComponent<UISprite>();
            pHint3 = mGreenHint.transform.GetChild(3).GetComponent<UISprite>();

            switch (CIGamePlayer.Instance().mWordHistory.mCachedGreenTileWords)
            {
                case 0:
                    pHint1.spriteName = "disable_dote";
                    pHint2.spriteName = "disable_dote";
                    pHint3.spriteName = "disable_dote";
                    break;

                case 1:
                    pHint1.spriteName = "enable_dote";
                    pHint2.spriteName = "disable_dote";
                    pHint3.spriteName = "disable_dote";
                    break;

                case 2:
                    pHint1.spriteName = "enable_dote";
                    pHint2.spriteName = "enable_dote";
                    pHint3.spriteName = "disable_dote";
                    break;

                case 3:
                    pHint1.spriteName = "enable_dote";
                    pHint2.spriteName = "enable_dote";
                    pHint3.spriteName = "enable_dote";
                    break;
            }
        }

        if (CIGameManager.Instance().hasGoldTile())
        {
            pHint1 = mGoldHint.transform.GetChild(1).GetComponent<UISprite>();
            pHint2 = mGoldHint.transform.GetChild(2).GetComponent<UISprite>();
            pHint3 = mGoldHint.transform.GetChild(3).GetComponent<UISprite>();

            switch (CIGamePlayer.Instance().mWordHistory.mCachedGoldTileWords)
            {
                case 0:
                    pHint1.spriteName = "disable_dote";
                    pHint2.spriteName = "disable_dote";
                    pHint3.spriteName = "disable_dote";
                    break;

                case 1:
                    pHint1.spriteName = "enable_dote";
                    pHint2.spriteName = "disable_dote";
                    pHint3.spriteName = "disable_dote";
                    break;

                case 2:
                    pHint1.spriteName = "enable_dote";
                    pHint2.spriteName = "enable_dote";
                    pHint3.spriteName = "disable_dote";
                    break;

                case 3:
                    pHint1.spriteName = "enable_dote";
                    pHint2.spriteName = "enable_dote";
                    pHint3.spriteName = "enable_dote";
                    break;
            }
        }
    }

    /// <summary>
    /// Shows a hint panel for each special tile type on the board and writes the cached word count
    /// into its label (child 0). The panel only gets a punch-scale pulse when the label text
    /// differs from the new count, so "1" to "2" pulses and an unchanged count does not.
    /// </summary>
    void updateHints()
    {
        UILabel pLabel = null;
        if (CIGameManager.Instance().hasGreenTile())
        {
            mGreenHint.SetActive(true);
            pLabel = mGreenHint.transform.GetChild(0).GetComponent<UILabel>();

            if (string.Compare(pLabel.text,
                    CIGamePlayer.Instance().mWordHistory.mCachedGreenTileWords.ToString()) != 0)
            {
                iTween.PunchScale(mGreenHint, iTween.Hash("x", 0.6, "y", 0.6, "time", 0.8));
            }

            // postUpdateHints refreshes the dots for both tile types, so when green and gold are
            // both present it runs twice per call.
            postUpdateHints();
            pLabel.text = CIGamePlayer.Instance().mWordHistory.mCachedGreenTileWords.ToString();

            // A green panel on its own is centred at x = 0; when gold is also present, green sits
            // at -24 and gold at +24.
            if (!CIGameManager.Instance().hasGoldTile())
            {
                Vector3 pTemp = mGreenHint.transform.localPosition;
                pTemp.x = 0;
                mGreenHint.transform.localPosition = pTemp;
            }
            else
            {
                Vector3 pTemp = new Vector3(0.0f, 0.0f, 0.0f);
                pTemp = mGreenHint.transform.localPosition;
                pTemp.x = -24f;
                mGreenHint.transform.localPosition = pTemp;
            }
        }
        else
        {
            mGreenHint.SetActive(false);
        }

        if (CIGameManager.Instance().hasGoldTile())
        {
            mGoldHint.SetActive(true);
            pLabel = mGoldHint.transform.GetChild(0).GetComponent<UILabel>();

            if (string.Compare(pLabel.text,
                    CIGamePlayer.Instance().mWordHistory.mCachedGoldTileWords.ToString()) != 0)
            {
                iTween.PunchScale(mGoldHint, iTween.Hash("x", 0.6, "y", 0.6, "time", 0.8));
            }

            postUpdateHints();
            pLabel.text = CIGamePlayer.Instance().mWordHistory.mCachedGoldTileWords.ToString();

            // Green is set to -24 again here so the pair layout holds whatever its branch wrote.
            Vector3 pTemp = mGreenHint.transform.localPosition;
            pTemp.x = -24f;
            mGreenHint.transform.localPosition = pTemp;

            pTemp = mGoldHint.transform.localPosition;
            pTemp.x = 24f;
            mGoldHint.transform.localPosition = pTemp;
        }
        else
        {
            mGoldHint.SetActive(false);
        }

        // The moves display is refreshed after every hint update.
        updateMoves();
    }

    /// <summary>
    /// Plays the entrance animation for the top and bottom bars. When the player has bonus moves
    /// (non-timed mode) or bonus time (timed mode), the counter is first shown without the bonus
    /// and animateGiftMovesToDisplay is scheduled at 0.4 s. Boosters follow at 0.4 s and the hint
    /// panel at 0.8 s.
    /// </summary>
    void loadAnimForTopBar()
    {
        if ((CIGamePlayer.Instance().mAddedMoves > 0 &&
             CIGameManager.Instance().mGameMode != CIGameMode.eTimed) ||
            (CIGameManager.Instance().mGameMode == CIGameMode.eTimed &&
             CIGamePlayer.Instance().mAddedTime > 0))
        {
            if (CIGameManager.Instance().mGameMode != CIGameMode.eTimed)
            {
                // The label text is parsed with Convert.ToInt32, so it must hold a number. For
                // example, "20" with 5 added moves becomes "15".
                mMoveObject.GetComponent<UILabel>().text = (System.Convert.ToInt32(
                    mMoveObject.GetComponent<UILabel>().text) - CIGamePlayer.Instance().mAddedMoves).ToString();
            }
            else
            {
                Dictionary<string, object> pLevelSetting = ((Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel]);
                // Remaining time is target_duration minus the elapsed mDuration, clamped at 0 and
                // shown as mm:ss. For example, 125 seconds gives "02:05".
                int nTempDuration = (int) (System.Convert.ToInt16(pLevelSetting["target_duration"]) - CIGamePlayer.Instance().mDuration);

                if (nTempDuration < 0)
                {
                    nTempDuration = 0;
                }

                System.TimeSpan pSpan = new System.TimeSpan(0, 0, nTempDuration);
                UILabel pLabel = mTimeObject.GetComponent<UILabel>();
                mTimeObject.transform.parent.gameObject.SetActive(true);
                pLabel.text = System.String.Format("{0:00}:{1:00}", pSpan.Minutes, pSpan.Seconds);
            }
        }

        mTopBarItems.GetComponent<UIWidget>().alpha = 1.0f;
        // Subtracting -0.15 raises the bar by 0.15 world units. The target is that point minus
        // 0.15, which is the original spot, converted to parent-local coordinates, so the bar
        // bounces down from above into place. The bottom bar does the same from 0.15 below.
        Vector3 pTemp = mTopBarItems.transform.position;
        pTemp.y -= -0.15f;
        mTopBarItems.transform.position = pTemp;
        pTemp = mTopBarItems.transform.position;
        pTemp.y += -0.15f;
        pTemp = mTopBarItems.transform.parent.InverseTransformPoint(pTemp);
        TweenPosition.Begin(mTopBarItems, 0.5f, pTemp).method = UITweener.Method.BounceIn;

        mBottomBarItems.GetComponent<UIWidget>().alpha = 1.0f;
        // The hints container stays hidden until hintPanelAnim shows and pulses it 0.8 s later.
        mHintsContainer.SetActive(false);


        pTemp = mBottomBarItems.transform.position;
        pTemp.y -= 0.15f;
        mBottomBarItems.transform.position = pTemp;
        pTemp = mBottomBarItems.transform.position;
        pTemp.y += 0.15f;

        pTemp = mBottomBarItems.transform.parent.InverseTransformPoint(pTemp);
        TweenPosition.Begin(mBottomBarItems, 0.5f, pTemp).method = UITweener.Method.BounceIn;

        if ((CIGamePlayer.Instance().mAddedMoves > 0 &&
             CIGameManager.Instance().mGameMode != CIGameMode.eTimed) ||
            (CIGameManager.Instance().mGameMode == CIGameMode.eTimed &&
             CIGamePlayer.Instance().mAddedTime > 0))
        {
            Invoke("animateGiftMovesToDisplay", 0.4f);
        }

        Invoke("animateBoosters", 0.4f);
        Invoke("hintPanelAnim", 0.8f);
    }

    /// <summary>
    /// All four power-up buttons animate only when mIsBoosterUnlockAnimate is set. The flag is
    /// cleared on every call, so one setting plays the animation at most once.
    /// </summary>
    void animateBoosters()
    {
        if (mIsBoosterUnlockAnimate)
        {
            mPowerUp1Object.GetComponent<PowerupButton>().animateBooster();
            mPowerUp2Object.GetComponent<PowerupButton>().animateBooster();
            mPowerUp3Object.GetComponent<PowerupButton>().animateBooster();
            mPowerUp4Object.GetComponent<PowerupButton>().animateBooster();
        }

        mIsBoosterUnlockAnimate = false;
    }

    /// <summary>
    /// Reveals the hint container with a punch-scale pulse, then refreshes the on-screen values.
    /// </summary>
    private void hintPanelAnim()
    {
        mHintsContainer.SetActive(true);
        iTween.PunchScale(mHintsContainer, iTween.Hash("x", 0.4, "y", 0.4, "time", 0.8));
        updateScreenValues();
    }

    #region FinderSolver

    /// <summary>
    /// Runs on a worker thread started by finderAction. It builds a row-major string of gridSize²
    /// characters, with '#' for each cell that shouldDrawLetter rejects and the cell's letter
    /// otherwise; a 3×3 grid gives 9 characters.
    /// </summary>
    private void finderActionThread()
    {
        string inputWord = string.Empty;
        for (int index = 0; index < CIGameManager.Instance().mGridSize*CIGameManager.Instance().mGridSize; index++)
        {
            if (!CIGameManager.Instance().shouldDrawLetter(index))
            {
                inputWord += '#';
            }
            else
            {
                inputWord += CIGameManager.Instance().mCellData[index].mChar;
            }
        }

        Dictionary<string, object> pLevelSetting = ((Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel]);
        // Moves left is target_moves plus added moves minus moves used. It is then mapped to -1
        // when above 2 and to 7 otherwise: 20 + 0 - 18 = 2 passes 7, while 20 + 0 - 10 = 10 passes
        // -1.
        int nMovesLeft = (System.Convert.ToInt16(pLevelSetting["target_moves"]) + CIGamePlayer.Instance().mAddedMoves - CIGamePlayer.Instance().mMoveCount);
        nMovesLeft = (nMovesLeft > 2 ? -1 : 7);

        List<int> pTempWordIndex = CIValidWordGenerator.Instance().generateValidWords(inputWord.ToLowerInvariant(), nMovesLeft, false);
        // A null result leaves the list as finderAction cleared it, which leads to the no-words
        // branch.
        if (pTempWordIndex != null)
        {
            mFinderWordIndex = pTempWordIndex;
        }

        // The flag is set last, after the list is assigned, because the coroutine reads the list
        // as soon as it sees the flag.
        mFinderActionComplete = true;
    }

    /// <summary>
    /// Coroutine for the finder power-up. It stops any earlier hint thread, clears old results and
    /// the partial word, raises the animating flag, starts the worker thread and polls its flag
    /// every 0.1 s. Found cells are then replayed one per 0.25 s as if tapped, and the resulting
    /// word is checked.
    /// </summary>
    private IEnumerator finderAction()
    {
        CIHintFinderController.Instance().stopEarlierThread();
        mFinderWordIndex.Clear();
        postInvalidWordSubmitAction();
        CIGamePlayer.Instance().setAnimating(true);
        mFinderActionComplete = false;

        var finderThread = new Thread(finderActionThread);
        finderThread.Start();


        while (!mFinderActionComplete)
        {
            yield return new WaitForSeconds(0.1f);
        }

        mIsFinderWord = true;
        if (mFinderWordIndex.Count > 0)
        {
            for (var i = 0; i < mFinderWordIndex.Count; i++)
            {
                // Each found cell is pushed onto the path stack as a copy that carries its grid
                // index. The button's normal and pressed sprites are swapped so it looks selected.
                // The sound is picked by path length minus one, so mLetterSelectSFX needs at least
                // as many entries as the longest found path.
                int index = mFinderWordIndex[i];

                CICellData pCell = new CICellData();
                pCell.copyCell(CIGameManager.Instance().mCellData[index]);
                pCell.mPos = index;
                CIGameManager.Instance().mPathStack.Add(pCell);

                CIGameManager.Instance().mLastClickedCell = index;
                var cell = mGridObject.transform.GetChild(index).GetChild(0).gameObject.GetComponent<UIButton>();
                cell.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(index);
                cell.pressedSprite = CIGameManager.Instance().getGraphicsForCell(index);
                if (CIGameManager.Instance().mPathStack.Count > 0)
                {
                    CIUtilities.PlaySound(mLetterSelectSFX[CIGameManager.Instance().mPathStack.Count - 1]);
                }

                mCellClickTime = -100f;
                iTween.PunchScale(mGridObject.transform.GetChild(index).gameObject,
                    iTween.Hash("x", 0.4, "y", 0.4, "time", 0.8));
                yield return new WaitForSeconds(0.25f);
            }

            CIGameManager.Instance().updateCurrentWord();

            string pWord = CIGameManager.Instance().mCurrentWord;

            var pWordLabel = mWordObject.GetComponent<UILabel>();
            pWordLabel.text = pWord;

            var pScoreObject = mWordScoreObject.GetComponent<UILabel>();
            pScoreObject.text = string.Empty;

            // Only words longer than two letters are checked against the dictionary; shorter ones
            // are shown without a score.
            if (pWord.Length > 2)
            {
                CIGameManager.Instance().mIsLegal =
                    CIDictionaryAPI.Instance().isWordLegal(pWord.ToLowerInvariant());

                if (CIGameManager.Instance().mIsLegal)
                {
                    // A legal word containing '*' is displayed as the dictionary's mLastValidWord
                    // from the legality check just made.
                    if (pWord.Contains("*"))
                    {
                        pWord = CIDictionaryAPI.Instance().mLastValidWord;
                    }

                    pWordLabel.text = pWord;

                    CIGameManager.Instance().updateCurrentScore();
                    showCurrentWordScore();
                    iTween.PunchScale(mWordObject,
                        iTween.Hash("x", 0.4, "y", 0.5, "time", 2.5, "looptype", "pingPong"));
                }
            }

            refreshAllCells();
            // After 0.8 s, postFindAction resumes time, ends the tutorial, and clears the
            // animating flag and the selection state.
            Invoke("postFindAction", 0.8f);
        }
        else
        {
            #region GOTYEHACK

            CIPowerupTutorial.Instance().endTutorial();

            #endregion

            // The animating flag stays raised through the message; noWordOnShuffle clears it.
            CIGamePlayer.Instance().setAnimating(true);
            string message = CILocalizationManager.Instance().Get("nowords");
            showPanelAnimationWithText(message);
            CIUtilities.PlaySound(mClickSound);
            // When no word is found, one refill (hint) power-up is given back and the grid is shuffled
            // after the 2.6 s message.
            Invoke("noWordOnShuffle", 2.6f);
        }
    }

    /// <summary>
    /// Clears the animating flag and any pending power-up selection.
    /// </summary>
    public void postDismissPowerupTutorial()
    {
        CIGamePlayer.Instance().setAnimating(false);
        mPowerUpSelectionState = PowerupStratergizerType.eNone;
    }

    /// <summary>
    /// Clears the flag and selection, refunds one refill power-up, then calls shuffleGrid, which
    /// raises the animating flag again.
    /// </summary>
    void noWordOnShuffle()
    {
        CIGamePlayer.Instance().setAnimating(false);
        mPowerUpSelectionState = PowerupStratergizerType.eNone;
        PowerupManager.SharedInstance().AddPowerup(PowerupType.kPowerupTypeStratergizer,
            (int) PowerupStratergizerType.kPowerupStratergizerTypeRefill, 1);
        shuffleGrid();
    }

    private void postFindAction()
    {
        resumeTime();
        #region GOTYEHACK

        CIPowerupTutorial.Instance().endTutorial();

        #endregion

        CIGamePlayer.Instance().setAnimating(false);
        mPowerUpSelectionState = PowerupStratergizerType.eNone;
    }

    /// <summary>
    /// Rerolls every normal tile after lowering letter difficulty and resetting the letter
    /// distribution matrix; tiles of other types keep their letters. Each rerolled tile shakes.
    /// postTileConversionAction runs at 0.8 s and resetBoardTrans at 1.0 s.
    /// </summary>
    public void shuffleGrid()
    {
        mPowerUpSelectionState = PowerupStratergizerType.eNone;
        CIGameManager.Instance().decreaseLetterDifficulty();
        postInvalidWordSubmitAction();
        CIGamePlayer.Instance().setAnimating(true);
        CIGameManager.Instance().resetLetterDistributionMatrix();
        for (int i = 0; i < CIGameManager.Instance().mGridSize*CIGameManager.Instance().mGridSize; i++)
        {
            if (CIGameManager.Instance().mCellData[i].mType == CICellType.eNormalTile)
            {
                CIGameManager.Instance().setRandValToCell(i);
                iTween.ShakePosition(mGridObject.transform.GetChild(i).gameObject,
                    iTween.Hash("x", -0.1, "y", -0.1, "time", 0.3));
            }
        }

        refreshAllCells();
        Invoke("postTileConversionAction", 0.8f);
        Invoke("resetBoardTrans", 1.0f);
    }

    /// <summary>
    /// Clears the cluster at the last clicked cell and applies the super-cell rules. Timing: with
    /// no blocker conversions, postTileConversionAction runs at 0.8 s; with some,
    /// processBlockerTiles runs at 0.8 s and postTileConversionAction at 0.8 + 1.4 = 2.2 s.
    /// </summary>
    public void clearACluster()
    {
        CIGamePlayer.Instance().setAnimating(true);
        CIGameManager.Instance().clearAClusterAtIndex(CIGameManager.Instance().mLastClickedCell);
        CIGameManager.Instance().processSuperCellClearingRules(true);
        refreshAllCells();
        float pTime = 0.8f;
        if (CIGameManager.Instance().mBlockerTileConversions.Count > 0)
        {
            Invoke("processBlockerTiles", pTime);
            pTime += 1.4f;
        }

        Invoke("postTileConversionAction", pTime);
    }

    public void clearAllTileWithLetter()
    {
        CIGamePlayer.Instance().setAnimating(true);
        // The letter comes from mLastClickedCell, which must already hold a valid grid index from
        // an earlier tap.
        CIGameManager.Instance()
            .clearAllTileWithLetter(CIGameManager.Instance().mCellData[CIGameManager.Instance().mLastClickedCell].mChar);
        refreshAllCells();
        Invoke("postTileConversionAction", 0.8f);
    }

    public void replaceAllTileWithLetter()
    {
        CIGamePlayer.Instance().setAnimating(true);
        // Every tile carrying the last clicked cell's letter is changed to 'I'.
        CIGameManager.Instance()
            .replaceAllTileWithLetter(
                CIGameManager.Instance().mCellData[CIGameManager.Instance().mLastClickedCell].mChar, 'I');
        refreshAllCells();
        Invoke("postTileConversionAction", 0.8f);
    }

    /// <summary>
    /// Pushes a copy of one cell onto the path stack, then applies the same super-cell rules and
    /// the same 0.8 s or 2.2 s follow-up timing as clearACluster.
    /// </summary>
    private void shrinkATileAt(int inIndex)
    {
        CIGamePlayer.Instance().setAnimating(true);
        CICellData pCell = new CICellData();
        pCell.copyCell(CIGameManager.Instance().mCellData[inIndex]);
        pCell.mPos = inIndex;
        CIGameManager.Instance().mPathStack.Add(pCell);
        CIGameManager.Instance().processSuperCellClearingRules(true);
        refreshAllCells();
        float pTime = 0.8f;
        if (CIGameManager.Instance().mBlockerTileConversions.Count > 0)
        {
            Invoke("processBlockerTiles", pTime);
            pTime += 1.4f;
        }

        Invoke("postTileConversionAction", pTime);
    }

    /// <summary>
    /// Needs two grid indices in mSwapTiles. It swaps the cell data, clears the path stack and
    /// redraws; postInvalidWordSubmitAction runs 1.0 s later.
    /// </summary>
    public void swapTiles()
    {
        CIGamePlayer.Instance().setAnimating(true);
        CIGameManager.Instance().switchTile(mSwapTiles[0], mSwapTiles[1]);
        CIGameManager.Instance().mPathStack.Clear();
        refreshAllCells();

        Invoke("postInvalidWordSubmitAction", 1.0f);
        Transform pT1 = mGridObject.transform.GetChild(mSwapTiles[0]);
        Transform pT2 = mGridObject.transform.GetChild(mSwapTiles[1]);
        // pT1's position is saved first because the first MoveFrom puts pT1 at pT2's position
        // straight away. Each tile then slides from the other's old spot back to its own.
        Vector3 pTemp = pT1.position;
        iTween.MoveFrom(pT1.gameObject, iTween.Hash("position", pT2.position, "time", 0.8));
        iTween.MoveFrom(pT2.gameObject, iTween.Hash("position", pTemp, "time", 0.8));

        // The animating flag and the swap list are cleared at once, while the 0.8 s tweens are
        // still running.
        CIGamePlayer.Instance().setAnimating(false);
        mSwapTiles.Clear();
    }

    /// <summary>
    /// Every move tile (mMove of 1 or more) gains nValue - 1, where nValue is 5 unless the game
    /// settings hold "move_per_reset". For example, mMove 2 with the default becomes 6. Tiles at 0
    /// are left alone.
    /// </summary>
    public void resetAllMoveTiles()
    {
        int nValue = 5;
        if (CIGameEngine.Instance().mGameSettings.ContainsKey("move_per_reset"))
        {
            nValue = System.Convert.ToInt16(CIGameEngine.Instance().mGameSettings["move_per_reset"]);
        }

        for (int i = 0; i < CIGameManager.Instance().mGridSize*CIGameManager.Instance().mGridSize; i++)
        {
            if (CIGameManager.Instance().mCellData[i].mMove >= 1)
            {
                CIGameManager.Instance().mCellData[i].mMove += (nValue - 1);
            }
        }

        CIGamePlayer.Instance().mMoveTileBlast = false;
        refreshAllCells();
    }

    /// <summary>
    /// Zeroes mTime on every timed tile, then iTween counts from 100 to 0 over 1.2 s and calls
    /// updateTimedTileProgress by name on each update.
    /// </summary>
    public void resetAllTimedTiles()
    {
        for (int i = 0; i < CIGameManager.Instance().mGridSize*CIGameManager.Instance().mGridSize; i++)
        {
            if (CIGameManager.Instance().mCellData[i].mType == CICellType.eTimedTile)
            {
                CIGameManager.Instance().mCellData[i].mTime = 0;
            }
        }

        CIGamePlayer.Instance().mTimedTileBlast = false;
        iTween.ValueTo(gameObject,
            iTween.Hash("from", 100, "to", 0, "time", 1.2, "onUpdate", "updateTimedTileProgress"));
    }

    /// <summary>
    /// Each timed tile's progress sprite (child 3) is only ever lowered: a value is applied only
    /// when it is below the current fill. A tile at 0.6 fill therefore ignores the values down to
    /// about 60 and then follows the count, with mTime set to the same value.
    /// </summary>
    private void updateTimedTileProgress(int inValue)
    {
        float nValue = inValue / 100.0f;
        for (int i = 0; i < CIGameManager.Instance().mGridSize*CIGameManager.Instance().mGridSize; i++)
        {
            if (CIGameManager.Instance().mCellData[i].mType == CICellType.eTimedTile)
            {
                var pProgress = mGridObject.transform.GetChild(i).GetChild(3).gameObject.GetComponent<UISprite>();
                if (nValue < pProgress.fillAmount)
                {
                    CIGameManager.Instance().mCellData[i].mTime = inValue;
                    pProgress.fillAmount = nValue;
                    pProgress.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Scans from the end for the top row or from the start otherwise, and returns the first of
    /// two rows: the last non-empty row and the one above it, or the first non-empty row and the
    /// one below it. i counts cells from 1. An all-empty grid returns 0.
    /// </summary>
    private int getNonEmptyRow(bool isTop = true)
    {
        int nRow = 0;
        if (isTop)
        {
            for (int i = CIGameManager.Instance().mGridSize*CIGameManager.Instance().mGridSize; i > 0; i--)
            {
                if (CIGameManager.Instance().isEmptyTile(CIGameManager.Instance().mCellData[i - 1].mType))
                {
                    continue;
                }

                // With gridSize 5, a last non-empty cell at index 17 (i = 18) gives 17 / 5 = 3,
                // minus 1 = 2. A last non-empty cell in row 0 gives -1.
                nRow = (i - 1)/CIGameManager.Instance().mGridSize - 1;
                break;
            }
        }
        else
        {
            for (int i = 1; i <= CIGameManager.Instance().mGridSize*CIGameManager.Instance().mGridSize; i++)
            {
                if (CIGameManager.Instance().isEmptyTile(CIGameManager.Instance().mCellData[i - 1].mType))
                {
                    continue;
                }

                // With gridSize 5, a first non-empty cell at index 7 gives row 7 / 5 = 1.
                nRow = (i - 1)/CIGameManager.Instance().mGridSize;
                break;
            }
        }

        return nRow;
    }

    #endregion

    #endregion

}

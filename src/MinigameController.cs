/*
 * Runs one minigame session at a time. Show loads a minigame prefab by index, parents it under the
 * panel and starts a READY countdown. Update then steps READY to PLAY to CLEAR, with PAUSE reached
 * through Escape or an app pause. GetReward or a give-up exit ends the session by closing the
 * panel and destroying the instance. The loaded MinigameCommon holds the score, timer, level and
 * reward that this controller shows and acts on, and Tick is called on it once per play frame. A
 * session counts as live only while the minigame panel is active.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class MinigameController : MonoBehaviour
{
    private static MinigameController _instance;
    /// <summary>
    /// Looked up in the scene on first use and then cached. It is looked up again if the cached
    /// object has been destroyed.
    /// </summary>
    public static MinigameController instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<MinigameController>();
            }
            return _instance;
        }
    }

    public enum STATE
    {
        READY,
        PLAY,
        PAUSE,
        CLEAR
    }
    /// <summary>
    /// Changed only through SetState, which also shows the matching panel and tells the minigame to
    /// pause or resume.
    /// </summary>
    STATE state;

    public MinigameCommon minigame;
    public GameObject minigamePanel;

    public GameObject playPanel;
    public Slider playScoreSlider;
    public Text playTimeText;
    public Text playTipText;

    public GameObject readyPanel;
    public Text readyCountText;
    /// <summary>
    /// In READY this counts down the four-second start. In CLEAR it is reused to count up the
    /// elapsed time before the result panel fades in.
    /// </summary>
    float readyTimer;

    public GameObject pausePanel;

    public GameObject clearPanel;
    public CanvasGroup clearCanvas;
    public Text clearRewardText;
    public Text clearDescText;
    public Button clearTwiceBtn;

    /// <summary>
    /// Counts the sessions shown; GetReward shows an interstitial once the count reaches three,
    /// then resets it.
    /// </summary>
    int adCount;

    public void Show(int idx)
    {
        MasterAudio.TriggerPlaylistClip("minigame_bgm");
        minigamePanel.SetActive(true);

        // For example, idx 3 loads "minigame/Minigame_03"; the prefab needs a MinigameCommon
        // component for the lookup below.
        GameObject minigameObject = (GameObject)Instantiate(Resources.Load(string.Format("minigame/Minigame_{0:D2}", idx)));
        minigameObject.transform.SetParent(minigamePanel.transform, false);
        minigameObject.transform.localScale = Vector3.one;

        minigame = minigameObject.GetComponent<MinigameCommon>();

        ResetLevel();

        adCount++;
        // Each new session offers the twice-reward option again, and GetTwiceReward hides it once
        // used.
        clearTwiceBtn.gameObject.SetActive(true);
    }

    public void Hide()
    {
        MasterAudio.TriggerPlaylistClip("main");
        minigamePanel.SetActive(false);

        Destroy(minigame.gameObject);
        minigame = null;
    }

    void SetState(STATE _state)
    {
        state = _state;

        // The play panel stays visible in every state, and the ready, pause and clear panels are
        // laid over it.
        playPanel.SetActive(true);

        readyPanel.SetActive(state == STATE.READY);
        pausePanel.SetActive(state == STATE.PAUSE);
        clearPanel.SetActive(state == STATE.CLEAR);

        switch (state)
        {
            case STATE.READY:
            case STATE.PLAY:
            case STATE.PAUSE:
                playScoreSlider.value = (float)minigame.score / (float)minigame.goal;
                playTimeText.text = Mathf.CeilToInt(minigame.timer).ToString("n0");
                playTipText.text = I2.Loc.ScriptLocalization.Get(string.Format("pub_minigame_{0:D2}_tip", minigame.index));

                if (state == STATE.READY)
                {
                    readyTimer = 4.0f;
                }
                else if (state == STATE.PLAY)
                {
                    minigame.Resume();
                }
                else if (state == STATE.PAUSE)
                {
                    minigame.Pause();
                }
                break;

            case STATE.CLEAR:
                minigame.Over();
                playScoreSlider.value = (float)minigame.score / (float)minigame.goal;
                playTimeText.text = Mathf.CeilToInt(minigame.timer).ToString("n0");

                // Restarts the timer from zero, so the result panel stays transparent and
                // non-interactive for the first two seconds.
                readyTimer = 0.0f;
                clearCanvas.alpha = 0.0f;
                clearCanvas.interactable = false;

                clearRewardText.text = string.Format(I2.Loc.ScriptLocalization.Get("pub_minigame_lvclear_reward"), minigame.reward);
                // A level above 1 counts as a clear; a minigame still at level 1 gets the fail
                // text.
                if (minigame.level > 1)
                {
                    MasterAudio.PlaySoundAndForget("adven_result");
                    clearDescText.text = I2.Loc.ScriptLocalization.Get("pub_minigame_clear_desc");
                }
                else
                {
                    clearDescText.text = I2.Loc.ScriptLocalization.Get("pub_minigame_fail_desc");
                }
                break;
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus is not read, so any pause callback that arrives during PLAY switches to
        // PAUSE.
        if (isPlay() && state == STATE.PLAY)
        {
            Pause();
        }
    }

    void Update()
    {
        if (!isPlay())
        {
            return;
        }

        switch (state)
        {
            case STATE.READY:
                readyTimer -= Time.deltaTime;
                if (readyTimer > 0.0f)
                {
                    if (readyTimer >= 1.0f)
                    {
                        // Shows whole seconds left, so 3.4 shows "3". In the last second the
                        // count-end term is shown, and PLAY starts at zero.
                        readyCountText.text = Mathf.FloorToInt(readyTimer).ToString();
                    }
                    else
                    {
                        readyCountText.text = I2.Loc.ScriptLocalization.Get("pub_minigame_countend");
                    }
                }
                else
                {
                    SetState(STATE.PLAY);
                }

                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    Pause();
                }
                break;

            case STATE.PLAY:
                playScoreSlider.value = (float)minigame.score / (float)minigame.goal;
                playTimeText.text = Mathf.CeilToInt(minigame.timer).ToString("n0");

                minigame.Tick();

                // The session ends when the time runs out or the minigame passes level 3.
                if (minigame.timer <= 0.0f || minigame.level > 3)
                {
                    SetState(STATE.CLEAR);
                }

                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    Pause();
                }
                break;

            case STATE.PAUSE:
                break;

            case STATE.CLEAR:
                clearRewardText.text = string.Format(I2.Loc.ScriptLocalization.Get("pub_minigame_lvclear_reward"), minigame.reward);
                
                readyTimer += Time.deltaTime;
                if (readyTimer > 2.0f)
                {
                    if (!clearCanvas.interactable)
                    {
                        clearCanvas.interactable = true;
                    }

                    if (clearCanvas.alpha < 1.0f)
                    {
                        // Alpha rises by two per second, so full opacity comes half a second after
                        // the two-second wait.
                        clearCanvas.alpha += Time.deltaTime * 2.0f;
                    }
                }
                break;
        }
    }

    public void Pause()
    {
        SetState(STATE.PAUSE);
    }

    public void Resume()
    {
        // Resuming goes through READY, so play restarts only after a fresh four-second countdown.
        SetState(STATE.READY);
    }

    public void GetReward()
    {
        // The fourth argument is "N" while the twice button is still showing and "Y" once the
        // reward was doubled.
        TapjoyUnity.Tapjoy.TrackEvent(string.Format("pub_minigame_{0:D2}", minigame.index), "minigame_clear", minigame.reward.ToString(), ((clearTwiceBtn.isActiveAndEnabled) ? "N" : "Y"), 0);

        SeedManager.instance.RewardCoin(minigame.reward);

        Hide();

        // Hide runs first, so the ad comes after the minigame panel has closed.
        if (adCount >= 3)
        {
            adCount = 0;
            AdController.instance.ShowInterstitial();
        }
    }

    public void ResetLevel()
    {
        minigame.Reset();
        SetState(STATE.READY);
    }

    public bool isPlay()
    {
        return minigamePanel != null && minigamePanel.activeSelf;
    }

    public void Exit(bool isClear)
    {
        if (isClear)
        {
            PopupManager.instance.popupMinigameGiveup.ShowGetReward(GetReward);
        }
        else
        {
            PopupManager.instance.popupMinigameGiveup.ShowGiveUp(Hide);
        }
    }

    public void UseTwiceReward()
    {
        // Nothing happens when the reward is zero. Otherwise the gem balance is checked first, and
        // a short balance opens the more-gems popup instead of spending gems.
        if (minigame.reward > 0)
        {
            if(SeedManager.instance.GetGemAmount() < Const.Minigame_Reward)
            {
                PopupManager.instance.popupGem.MoreGem(Const.Minigame_Reward);
            }
            else
            {
                PopupManager.instance.popupGem.ConsumeGem(Const.Minigame_Reward, GetTwiceReward);
            }
        }
    }

    void GetTwiceReward()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("cheer_loud");
        clearTwiceBtn.gameObject.SetActive(false);
        // GetReward later pays and reports this doubled value.
        minigame.reward *= 2;
    }
}

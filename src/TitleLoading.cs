/*
 * Runs the title screen: sets language and frame rate, plays the title animation, adds scene 1 and
 * steps a progress bar while logging timings. It then calls each manager's LoadData in order. On
 * success it shows the intro tutorial, unloads scene 0 and activates the game controller. A stored
 * start time later than the current clock stops loading behind the abuse popup, whose timer Update
 * refreshes. A failed load is reported to a server, and the returned id is kept in PlayerPrefs so
 * later launches can ask whether it was solved and restore data from the reply.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;
using DarkTonic.MasterAudio;
using System.Text;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using MiniJSON;

public class TitleLoading : MonoBehaviour
{
    public Text loadingLabel = null;
    public Text logLabel = null;
    public SkeletonAnimation titleSpine = null;

    public Slider loadingSlider = null;
    public Transform chzIcon = null;
    public RawImage sliderBack = null;

    public GameObject abusePopup = null;
    public Text loadErrorText = null;
    public Text timeText = null;
    /// <summary>
    /// Start time read from secure prefs; ValidateTime shows how far it lies ahead of the clock.
    /// </summary>
    private long initTicks;
    private long nowTicks;

    /// <summary>
    /// When true, the load throws after all managers have loaded, which forces the error path.
    /// </summary>
    private bool _debugHook;
    public bool DebugHook
    {
        get
        {
            return _debugHook;
        }
        set
        {
            _debugHook = value;
        }
    }

    void Awake()
    {
        // Uses the enum name of the system language, such as "English", as the localization
        // language.
        if (Application.systemLanguage.ToString() != LocalizationManager.CurrentLanguage)
        {
            LocalizationManager.CurrentLanguage = Application.systemLanguage.ToString();
        }

        Application.targetFrameRate = 30;
    }

    void Start()
    {
        // appear plays once, then loop is queued to repeat after it.
        titleSpine.state.SetAnimation(0, "appear", false);
        titleSpine.state.AddAnimation(0, "loop", true, 0);
        StartCoroutine(LoadDataWithCoroutine());
    }
    
    void Update()
    {
        // The icon turns 90 degrees per second clockwise, and the slider background's uv x offset
        // falls by 0.3 per second.
        chzIcon.Rotate(0, 0, -Time.deltaTime * 90f);

        Rect uv = sliderBack.uvRect;
        uv.x -= Time.deltaTime * 0.3f;
        sliderBack.uvRect = uv;

        if(abusePopup.activeSelf)
        {
            ValidateTime();
        }
    }

    /// <summary>
    /// dTicks is how far initTicks lies ahead of now, shown as hh:mm:ss. For example, a start time
    /// 90 minutes ahead shows 01:30:00. Hours do not wrap at 24.
    /// </summary>
    private void ValidateTime()
    {
        nowTicks = DateTime.UtcNow.Ticks;
        long dTicks = -(nowTicks - initTicks) ;

        long second = dTicks % (TimeSpan.TicksPerMinute) / TimeSpan.TicksPerSecond;
        long minute = dTicks % (TimeSpan.TicksPerHour) / TimeSpan.TicksPerMinute;
        long hour = dTicks / (TimeSpan.TicksPerHour);
        timeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hour, minute, second);
    }

    IEnumerator LoadDataWithCoroutine()
    {
        StringBuilder sb = new StringBuilder();
        long sT = 0, fT = 0;
        AsyncOperation oper = null;

        // FIRST FRAME
        yield return new WaitForEndOfFrame();

        loadingSlider.value = 0;
        loadingLabel.text = "Loading...";
        sT = DateTime.UtcNow.Ticks;
        fT = DateTime.UtcNow.Ticks;

        // Adds the scene with build index 1 beside this one and waits a frame at a time until it
        // is fully loaded.
        oper = SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
        do
        {
            yield return new WaitForEndOfFrame();
        }
        while (!oper.isDone);
        loadingSlider.value = 0.1f;

        // Missing keys default to 1, so music and effects start unmuted.
        MasterAudio.PlaylistsMuted = PlayerPrefs.GetInt("bgmOn", 1) == 0;
        MasterAudio.MixerMuted = PlayerPrefs.GetInt("fxOn", 1) == 0;


        // If the current clock is earlier than the saved initTicks, loading stops for good: the
        // popup stays up and the coroutine ends without loading data.
        if (SecurePlayerPrefs.HasKey("initTicks"))
        {
            nowTicks = DateTime.UtcNow.Ticks;
            initTicks = SecurePlayerPrefs.GetLong("initTicks", nowTicks);

            long dTicks = nowTicks - initTicks;
            if (dTicks < 0)
            {
                abusePopup.SetActive(true);
                ValidateTime();
                loadingLabel.text = "Error";
                loadingSlider.value = 1f;
                yield break;
            }
        }

        // A tick is 100 ns, so dividing by 10,000,000 gives seconds.
        sb.AppendLine(string.Format ("Scene : {0:F1}", (DateTime.UtcNow.Ticks - sT) / 10000000f));
        logLabel.text = sb.ToString();
        sT = DateTime.UtcNow.Ticks;

        // Each labelled stage only advances the bar by 0.1 and waits one frame, so the logged
        // times are frame times. The bar reaches 1.0 after the ninth stage (0.1 after the scene
        // plus 9 × 0.1). The managers load further below.
        loadingLabel.text = "Basket";
        loadingSlider.value += 0.1f;
        yield return new WaitForEndOfFrame();
        sb.AppendLine(string.Format("Basket : {0:F1}", (DateTime.UtcNow.Ticks - sT) / 10000000f));
        logLabel.text = sb.ToString();
        sT = DateTime.UtcNow.Ticks;

        loadingLabel.text = "Cheeze";
        loadingSlider.value += 0.1f;
        yield return new WaitForEndOfFrame();
        sb.AppendLine(string.Format("Cheeze : {0:F1}", (DateTime.UtcNow.Ticks - sT) / 10000000f));
        logLabel.text = sb.ToString();
        sT = DateTime.UtcNow.Ticks;

        loadingLabel.text = "Area";
        loadingSlider.value += 0.1f;
        yield return new WaitForEndOfFrame();
        sb.AppendLine(string.Format("Area : {0:F1}", (DateTime.UtcNow.Ticks - sT) / 10000000f));
        logLabel.text = sb.ToString();
        sT = DateTime.UtcNow.Ticks;

        loadingLabel.text = "Adventure";
        loadingSlider.value += 0.1f;
        yield return new WaitForEndOfFrame();
        sb.AppendLine(string.Format("Adventure : {0:F1}", (DateTime.UtcNow.Ticks - sT) / 10000000f));
        logLabel.text = sb.ToString();
        sT = DateTime.UtcNow.Ticks;

        loadingLabel.text = "Quest";
        loadingSlider.value += 0.1f;
        yield return new WaitForEndOfFrame();
        sb.AppendLine(string.Format("Quest : {0:F1}", (DateTime.UtcNow.Ticks - sT) / 10000000f));
        logLabel.text = sb.ToString();
        sT = DateTime.UtcNow.Ticks;

        loadingLabel.text = "Bonus";
        loadingSlider.value += 0.1f;
        yield return new WaitForEndOfFrame();
        sb.AppendLine(string.Format("Bonus : {0:F1}", (DateTime.UtcNow.Ticks - sT) / 10000000f));
        logLabel.text = sb.ToString();
        sT = DateTime.UtcNow.Ticks;

        loadingLabel.text = "Artifact";
        loadingSlider.value += 0.1f;
        yield return new WaitForEndOfFrame();
        sb.AppendLine(string.Format("Artifact : {0:F1}", (DateTime.UtcNow.Ticks - sT) / 10000000f));
        logLabel.text = sb.ToString();
        sT = DateTime.UtcNow.Ticks;

        loadingLabel.text = "Achievement";
        loadingSlider.value += 0.1f;
        yield return new WaitForEndOfFrame();
        sb.AppendLine(string.Format("Achievement : {0:F1}", (DateTime.UtcNow.Ticks - sT) / 10000000f));
        logLabel.text = sb.ToString();
        sT = DateTime.UtcNow.Ticks;

        loadingLabel.text = "Item";
        loadingSlider.value += 0.1f;
        yield return new WaitForEndOfFrame();
        sb.AppendLine(string.Format("Item : {0:F1}", (DateTime.UtcNow.Ticks - sT) / 10000000f));
        sT = DateTime.UtcNow.Ticks;
        
        // The last stage goes only to the console log, and the label shows the total since the
        // first frame.
        loadingLabel.text = string.Format("Total : {0:F1}sec", (DateTime.UtcNow.Ticks - fT) / 10000000f);
        Debug.Log(sb.ToString());

        yield return new WaitForSeconds(0.5f);

        try
        {
            // Any exception from these loads skips the scene switch and lands in the catch below.
            SeedManager.instance.LoadData();
            CheezeManager.instance.LoadData();
            AreaManager.instance.LoadData();
            AdventureManager.instance.LoadData();
            QuestManager.instance.LoadData();
            BonusManager.instance.LoadData();
            ArtifactManager.instance.LoadData();
            AchievementManager.instance.LoadData();
            ItemManager.instance.LoadData();

            // 강제 로드 에러 발생
            if ((DebugHook) || (!DebugHook && PlayerPrefs.HasKey("LoadError")))
            {
                throw new Exception();
            }

            TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.INTRO);
            
            // Scene 0 is unloaded only after loading succeeds, leaving the added scene as the
            // game.
            SceneManager.UnloadScene(0);

            UIController.instance.gameController.gameObject.SetActive(true);

            yield break;
        }
        catch (Exception e)
        {
            loadingLabel.text = "Loading Error";

            // An id saved by an earlier failure is shown and checked with the server. A new
            // failure without one is sent to the server, and its id is saved.
            if (PlayerPrefs.HasKey("LoadError"))
            {
                loadErrorText.transform.parent.gameObject.SetActive(true);

                loadErrorText.text = "Load Error\r\n" + PlayerPrefs.GetString("LoadError");

                ParseHelper.instance.CheckLoadError(PlayerPrefs.GetString("LoadError"), (WWW result) => {
                    if (result.error == null)
                    {
                        Dictionary<string, object> msg = (Dictionary<string, object>)Json.Deserialize(result.text);

                        // 새 데이터 있음
                        if (bool.Parse(msg["isSolved"].ToString()))
                        {
                            // The server record is deleted first; only when that succeeds are all
                            // prefs wiped and data restored from the reply's data field.
                            ParseHelper.instance.DeleteLoadError(msg["objectId"].ToString(), (WWW result1) =>
                            {
                                if (result1.error == null)
                                {
                                    // The ID keys the secure prefs that Restore writes, so it is kept.
                                    string id = GameController.GetUniqueID();
                                    PlayerPrefs.DeleteAll();
                                    PlayerPrefs.SetString("ID", id);
                                    CloudManager.instance.Restore((Dictionary<string, object>)Json.Deserialize(msg["data"].ToString()));
                                }
                            });
                        }
                    }
                });
            }
            else
            {
                // The returned objectId is saved and flushed at once, so the next launch takes the
                // branch above.
                ParseHelper.instance.SendLoadError(e.Message, (WWW result) => {
                    if (result.error == null)
                    {
                        Dictionary<string, object> msg = (Dictionary<string, object>)Json.Deserialize(result.text);
                        PlayerPrefs.SetString("LoadError", msg["objectId"].ToString());
                        PlayerPrefs.Save();
                        
                        loadErrorText.transform.parent.gameObject.SetActive(true);

                        loadErrorText.text = "Load Error\r\n" + msg["objectId"].ToString();
                    }
                });
            }
        }
    }
}

/*
 * Runs the game's main loop and camera for three UI modes: a scrolling field, a zoomed-in view of
 * one pet, and a sideways pub carousel. Start loads every manager's saved state, then each frame
 * Update ticks the managers and does the mode-specific camera and input work. Mouse and touch
 * input are turned into touch phases and passed to TouchEvent, which shares startPoint,
 * lastPosition, scrollVec, isTouch and isDrag with Update's drag code. zoomOrigin is the field
 * camera's resting position, which Move shifts; zoomFocus is the pet-mode target. Pausing saves
 * with a UTC tick stamp, and resuming hands the seconds since that stamp to the managers' Skip
 * methods.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TapjoyUnity;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;
using System;
using System.Collections;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can only use it after this object has woken; a second
    /// instance would replace the first.
    /// </summary>
    public static GameController instance;

    /// <summary>
    /// Highest camera y that field scrolling may reach; CheckScrollLimit recomputes it from the
    /// number of open rows.
    /// </summary>
    float _scrollLimit = 6.4f;
    /// <summary>
    /// Field-mode camera position. Move changes its y, and Update's zoom-out branch and TransMain
    /// put the camera here.
    /// </summary>
    Vector3 zoomOrigin;
    /// <summary>
    /// Pet-mode camera target; ZoomIn, NextArea and PrevArea set it to an area's x/y and keep the
    /// camera's z.
    /// </summary>
    Vector3 zoomFocus;
    [HideInInspector]
    public bool isLoad = false;
    /// <summary>
    /// World point where the current touch began; Move and the pub drag code rebase it during a
    /// drag.
    /// </summary>
    Vector3 startPoint;
    /// <summary>
    /// Latest pointer position in screen space; after release Update moves it forward itself to
    /// make the scroll coast.
    /// </summary>
    Vector3 lastPosition;
    /// <summary>
    /// Scroll velocity in world units per second, built up by Move and added to zoomOrigin.y each
    /// frame.
    /// </summary>
    Vector3 scrollVec;
    /// <summary>
    /// True from a Began phase until Ended or Canceled, in field and pub modes.
    /// </summary>
    bool isTouch;
    bool isDrag;
    /// <summary>
    /// Set by Navigate; while it is true, Update keeps calling Move toward naviPoint until the
    /// camera is close enough.
    /// </summary>
    bool isNavi;
    Vector3 naviPoint;
    public SkeletonAnimation heartSpine;
    public Transform pubAreaList;
    /// <summary>
    /// Index of the pet centred in the pub carousel. Update derives it from the list's x offset,
    /// and TransPub uses it to raise that pet.
    /// </summary>
    public int pubAreaIndex;
    [HideInInspector]
    public Transform cameraTransform;

    /// <summary>
    /// Slerp start and progress (0 to 1) of a pan between pets in pet mode. NextArea and PrevArea
    /// reset moveDelta to 0. While zooming in, Update sets it to 1 so that no pan follows the zoom.
    /// </summary>
    Vector3 moveOrigin;
    float moveDelta;

    public float scrollLimit
    {
        get { return _scrollLimit; }
        set { _scrollLimit = value; }
    }

    void Awake()
    {
        instance = this;

        // The target is 30 frames per second, so Time.deltaTime is about 0.033 in the per-frame
        // easing below.
        Application.targetFrameRate = 30;
        // Caches the main camera's transform; the zoom origin and focus both start at the camera's
        // scene position.
        cameraTransform = Camera.main.GetComponent<Transform>();
        zoomOrigin = cameraTransform.position;
        zoomFocus = zoomOrigin;

        startPoint = lastPosition = Vector3.zero;
        isTouch = isDrag = isNavi = false;
    }

    void Start()
    {
        // LoadData loads each manager and sets isLoad, which SaveData and OnApplicationPause check
        // before doing anything.
        LoadData();

        if (isLoad)
        {
            AdController.instance.ShowBanner();
            // Runs the resume path by hand, so time spent away since the last save is applied at
            // launch as well as on unpause.
            OnApplicationPause(false);

            // check scroll limit
            CheckScrollLimit();

            // check periodic loop
            StartCoroutine(CheckLoop());

            // cloud connect
            CloudManager.instance.IsConnected();
        }
        else
        {
            SceneManager.UnloadScene(1);
            SceneManager.LoadScene(0);
        }

        // ad remove
        if (SeedManager.instance.removeAd)
        {
            AdController.instance.HideBanner();
        }
    }

    /// <summary>
    /// Pause saves state with a timestamp; resume uses the gap since that timestamp to catch up
    /// progress made while away. Both paths do nothing until data is loaded.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!isLoad)
            return;

        if (pauseStatus)
        {
            // audio pause
            MasterAudio.PauseEverything();

            // recent open area
            Area[] areas = AreaManager.instance.GetList();
            // Walks areas from index 0 and stops at the first empty one, so only that leading run
            // counts. Example: levels 3, 5, then an empty area, then 7 give areaLevel 8.
            int areaCount = 0;
            int areaLevel = 0;
            for (int i = 0; i < areas.Length; i++)
            {
                if (areas[i].IsEmpty())
                    break;

                areaCount++;
                areaLevel += areas[i].cheeze.level;
            }
            // tapjoy
            Tapjoy.SetUserLevel(areaLevel);
            // Reports the open row count as Tapjoy's friend count and the open area count as
            // cohort variable 1, and sends both as OneSignal tags.
            Tapjoy.SetUserFriendCount(AreaManager.instance.openHeight);
            Tapjoy.SetUserCohortVariable(1, AreaManager.instance.openArea.ToString());
            OneSignal.SendTag("LineOpen", AreaManager.instance.openHeight.ToString());
            OneSignal.SendTag("AreaOpen", AreaManager.instance.openArea.ToString());

            // local notification
            AreaManager.instance.SetNotification();

            // save
            SaveData();
        }
        else
        {
            // audio resume
            MasterAudio.UnpauseEverything();

            // local notification
            UM_NotificationController.Instance.CancelAllLocalNotifications();

            // all skip
            long nowTicks = DateTime.UtcNow.Ticks;
            // initTicks is written by SaveData. If it is missing, the default of nowTicks makes
            // the skip 0 seconds.
            long prevTicks = SecurePlayerPrefs.GetLong("initTicks", nowTicks);
            // Converts ticks to seconds at 10,000,000 ticks per second; a gap of 1,200,000,000
            // ticks gives 120 seconds.
            double skipSec = (nowTicks - prevTicks) / (double)TimeSpan.TicksPerSecond;

            // hack check
            if (skipSec < 0)
            {
                Application.Quit();
                return;
            }

            // Each system advances by the whole time away. The CheckLoop calls that follow then
            // act on the results at once, without waiting for the 0.1 s coroutine.
            AreaManager.instance.Skip((float)skipSec);                  // area skip
            AdventureManager.instance.Skip((float)skipSec);             // adventure skip
            SeedManager.instance.Skip((float)skipSec);                  // mineral skip
            BonusManager.instance.Skip((float)skipSec);                 // bonus skip
            AreaManager.instance.CheckLoop();
            QuestManager.instance.CheckLoop();
            BonusManager.instance.CheckLoop();
        }
    }

    /// <summary>
    /// Runs the managers' periodic checks and the UI validation every 0.1 s for the life of this
    /// object. Only Start launches it, after a successful load.
    /// </summary>
    IEnumerator CheckLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            AreaManager.instance.CheckLoop();
            QuestManager.instance.CheckLoop();
            BonusManager.instance.CheckLoop();

            UIController.instance.Validate();
        }
    }

    void Update()
    {
        // Every manager is ticked each frame, whatever the UI mode, before the mode-specific
        // camera and input work.
        AreaManager.instance.Tick();
        AdventureManager.instance.Tick();
        SeedManager.instance.Tick();
        QuestManager.instance.Tick();
        BonusManager.instance.Tick();
        AdController.instance.Tick();
        UIController.instance.Tick();

        switch (UIController.instance.uiMode)
        {
            case UIController.UI_MODE.FIELD:

                // zoom out
                float end = 6.4f / Const.zoomScale;
                float zoom = Camera.main.orthographicSize + Time.deltaTime * (6.4f - end) * Const.zoomSpeed;
                if (zoom < 6.4f)
                {
                    Camera.main.orthographicSize = zoom;

                    // Maps the size onto 0..1: at end the camera sits at zoomFocus, and at 6.4 it
                    // sits at zoomOrigin. Example: size 4.8 with end 3.2 gives t = 0.5.
                    float t = (zoom - end) / (6.4f - end);
                    cameraTransform.position = Vector3.Slerp(zoomFocus, zoomOrigin, t);
                }
                else if (cameraTransform.position.y != zoomOrigin.y)
                {
                    Camera.main.orthographicSize = 6.4f;
                    cameraTransform.position = zoomOrigin;
                }

                // touch event
                if (Application.isMobilePlatform)
                {
                    // Only the first touch is read. A Began over a UI element is ignored, but
                    // later phases are passed on anyway, and TouchEvent drops them when isTouch
                    // was never set.
                    if (Input.touchCount > 0)
                    {
                        Touch touch = Input.touches[0];

                        if (touch.phase == TouchPhase.Began)
                        {
                            if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                                TouchEvent(touch.phase, touch.position);
                        }
                        else
                            TouchEvent(touch.phase, touch.position);
                    }
                }
                else
                {
                    // On the press frame GetMouseButtonDown and GetMouseButton are both true; the
                    // else-if makes that frame count only as Began.
                    if (Input.GetMouseButtonDown(0))
                    {
                        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                            TouchEvent(TouchPhase.Began, Input.mousePosition);
                    }
                    else if (Input.GetMouseButton(0))
                        TouchEvent(TouchPhase.Moved, Input.mousePosition);
                    else if (Input.GetMouseButtonUp(0))
                        TouchEvent(TouchPhase.Ended, Input.mousePosition);
                }

                // check drag
                if (isDrag)
                {
                    if (isTouch)
                        Move((startPoint - Camera.main.ScreenToWorldPoint(new Vector3(lastPosition.x, lastPosition.y, 0))), 1f);
                    else
                    {
                        Move((startPoint - Camera.main.ScreenToWorldPoint(new Vector3(lastPosition.x, lastPosition.y, 0))), 10f);

                        lastPosition = Camera.main.WorldToScreenPoint(startPoint) + scrollVec * Time.deltaTime;
                    }
                }

                if (isNavi)
                {
                    // Each frame asks Move for half of the remaining offset and stops once the
                    // squared distance is 0.1 or less (about 0.32 units).
                    if ((naviPoint - zoomOrigin).sqrMagnitude > 0.1)
                        Move((naviPoint - zoomOrigin) * 0.5f, 1f);
                    else
                        isNavi = false;
                }

                break;

            case UIController.UI_MODE.PET:

                // zoom in
                end = 6.4f / Const.zoomScale;
                // Mirrors the zoom-out: the size shrinks toward end and t runs from 0 to 1 along
                // the slerp from zoomOrigin to zoomFocus. t is capped at 1.
                zoom = Camera.main.orthographicSize - Time.deltaTime * (6.4f - end) * Const.zoomSpeed;
                if (zoom > end)
                {
                    Camera.main.orthographicSize = zoom;

                    float t = 1 - ((zoom - end) / (6.4f - end));
                    t = t > 1 ? 1 : t;
                    cameraTransform.position = Vector3.Slerp(zoomOrigin, zoomFocus, t);

                    // While zooming, the pan origin follows the camera, and moveDelta is held at 1
                    // so that no pet-to-pet pan runs once the zoom ends.
                    moveOrigin = cameraTransform.position;
                    moveDelta = 1f;
                }
                else
                {
                    Camera.main.orthographicSize = end;

                    // After NextArea or PrevArea resets moveDelta to 0, the camera slerps to the
                    // new focus at 5 per second, taking 0.2 s (about 6 frames at 30 fps).
                    if (moveDelta < 1f)
                    {
                        moveDelta += Time.deltaTime * 5f;
                        cameraTransform.position = Vector3.Slerp(moveOrigin, zoomFocus, moveDelta);
                    }
                    else
                        cameraTransform.position = zoomFocus;
                }

                // touch event
                if (Application.isMobilePlatform)
                {
                    if (Input.touchCount > 0)
                    {
                        Touch touch = Input.touches[0];

                        if (touch.phase == TouchPhase.Began)
                        {
                            if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                                TouchEvent(touch.phase, touch.position);
                        }
                        else
                            TouchEvent(touch.phase, touch.position);
                    }
                }
                else
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                            TouchEvent(TouchPhase.Began, Input.mousePosition);
                    }
                    else if (Input.GetMouseButton(0))
                        TouchEvent(TouchPhase.Moved, Input.mousePosition);
                    else if (Input.GetMouseButtonUp(0))
                        TouchEvent(TouchPhase.Ended, Input.mousePosition);
                }

                break;

            case UIController.UI_MODE.PUB:

                // While sharing, the carousel is pinned at x 0 (the first pet) and input is not
                // read.
                if (ShareScript.instance.isSharing)
                {
                    pubAreaList.localPosition = new Vector2(0, pubAreaList.localPosition.y);
                }
                else
                {
                    // touch event
                    if (Application.isMobilePlatform)
                    {
                        if (Input.touchCount > 0)
                        {
                            Touch touch = Input.touches[0];

                            if (touch.phase == TouchPhase.Began)
                            {
                                if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                                    TouchEvent(touch.phase, touch.position);
                            }
                            else
                                TouchEvent(touch.phase, touch.position);
                        }
                    }
                    else
                    {
                        if (Input.GetMouseButtonDown(0))
                        {
                            if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                                TouchEvent(TouchPhase.Began, Input.mousePosition);
                        }
                        else if (Input.GetMouseButton(0))
                            TouchEvent(TouchPhase.Moved, Input.mousePosition);
                        else if (Input.GetMouseButtonUp(0))
                            TouchEvent(TouchPhase.Ended, Input.mousePosition);
                    }

                    // Pets sit 2 units apart (see TransPub), and the list slides left, so the
                    // centred index is round(-x / 2), clamped to the open areas. Example: x = -4.6
                    // gives 2.3, so the index is 2.
                    pubAreaIndex = Mathf.RoundToInt(-pubAreaList.localPosition.x / 2);
                    if (pubAreaIndex < 0)
                        pubAreaIndex = 0;
                    else if (pubAreaIndex > AreaManager.instance.openArea - 1)
                        pubAreaIndex = AreaManager.instance.openArea - 1;

                    if (isTouch && isDrag)
                    {
                        // Moves the list by the pointer's horizontal change since the last frame.
                        // startPoint is reset each frame so the changes do not add up.
                        Vector3 point = Camera.main.ScreenToWorldPoint(lastPosition);
                        float dx = startPoint.x - point.x;

                        startPoint = point;
                        pubAreaList.localPosition -= new Vector3(dx, 0);
                    }
                    else
                    {
                        // When not dragging, the list eases toward slot -index * 2 by closing 10 ×
                        // deltaTime of the gap each frame. A gap of 0.5 at deltaTime 0.033 closes
                        // about 0.165.
                        float newx = -pubAreaIndex * 2 - pubAreaList.localPosition.x;
                        pubAreaList.localPosition += new Vector3(newx * Time.deltaTime * 10f, 0);
                    }
                }

                break;
        }

        // The back key does nothing while the tutorial touch guard is up, or while a popup,
        // tutorial, minigame or share is active. Otherwise it is checked in this order: zoom out
        // of pet mode, step back a menu (or leave the pick panel), then show the exit ad unless
        // the quit popup is already open.
        if (!TutorialManager.instance.touchGuard.activeSelf)
        {
            // back key system
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (!PopupManager.instance.isPopup() && !TutorialManager.instance.isShow && !MinigameController.instance.isPlay() && !ShareScript.instance.isSharing)
                {
                    if (UIController.instance.uiMode == UIController.UI_MODE.PET)
                        UIController.instance.ZoomOut();
                    else if (UIController.instance.IsMenu() || AdventureManager.instance.menuAdventure.pickPanel.isActiveAndEnabled)
                        UIController.instance.menuController.ChangeMenu(-1);
                    else if (!PopupManager.instance.popupQuitGame.isActiveAndEnabled)
                        AdController.instance.ShowExitAd();
                }
            }
        }
    }

    /// <summary>
    /// Handles one touch phase for the current mode. Every phase, Ended included, is dropped while
    /// a popup or menu is open.
    /// </summary>
    void TouchEvent(TouchPhase phase, Vector3 position)
    {
        if (PopupManager.instance.isPopup() || UIController.instance.IsMenu())
            return;

        switch (UIController.instance.uiMode)
        {
            case UIController.UI_MODE.FIELD:
                // A new touch cancels navigation and zeroes the velocity, so touching the screen
                // stops any coasting scroll.
                if (phase == TouchPhase.Began)
                {
                    isTouch = true;
                    isDrag = false;
                    isNavi = false;

                    scrollVec = Vector3.zero;
                    startPoint = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, 0));
                }
                else if (phase == TouchPhase.Moved || phase == TouchPhase.Stationary)
                {
                    if (!isTouch)
                        return;

                    lastPosition = position;

                    Vector3 nowPoint = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, 0));
                    // A move counts as a drag once the squared world distance from the start
                    // exceeds 0.05 (about 0.22 units); anything less stays a tap.
                    if ((nowPoint - startPoint).sqrMagnitude > 0.05f)
                        isDrag = true;
                }
                else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                {
                    if (!isTouch)
                        return;

                    isTouch = false;

                    // raycast
                    if (!isDrag)
                    {
                        // Only a tap without a drag reaches here. It casts a 2D ray at the release
                        // point and reacts only to colliders on the "Area" layer.
                        Ray ray = Camera.main.ScreenPointToRay(position);
                        RaycastHit2D click = Physics2D.GetRayIntersection(ray, Mathf.Infinity);
                        if (click.collider != null && click.collider.gameObject.layer == LayerMask.NameToLayer("Area"))
                        {
                            Area area = click.collider.GetComponent<Area>();
                            if (area != null)
                            {
                                // adventure pick
                                if (AdventureManager.instance.menuAdventure.pickPanel.isActiveAndEnabled)
                                {
                                    // Only the pets the pick view offers (advGroup shown) can be picked.
                                    if(area.advGroup.gameObject.activeSelf)
                                        AdventureManager.instance.menuAdventure.pickPanel.PickArea(area);
                                }
                                // field
                                else
                                {
                                    if (area.IsEmpty())
                                    {
                                        if (ShareScript.instance.isSharing)
                                            return;

                                        // Areas form rows of three, so areaIndex 7 is row 2. A
                                        // slot opens only off the current open row, only when the
                                        // previous area is filled (or it is area 0), and only
                                        // while the slot key shows "slot_open".
                                        int line = area.areaIndex / 3;
                                        if (line != AreaManager.instance.openHeight)
                                        {
                                            int index = area.areaIndex;
                                            if (index == 0 || !AreaManager.instance.GetArea(index - 1).IsEmpty())
                                            {
                                                // open slot
                                                if (AreaManager.instance.slotKey.AnimationName != null && AreaManager.instance.slotKey.AnimationName.Equals("slot_open"))
                                                    PopupManager.instance.popupGetCheeze.ShowOpenArea();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A hatching or cared-for pet with a quest shows the first
                                        // NOTICE quest and the first NOTICE bonus tied to this
                                        // area; both can appear from one tap. A pet without a
                                        // quest is zoomed in on instead.
                                        if (area.cheeze.status == Cheeze.STATUS_TYPE.FIELD || area.cheeze.status == Cheeze.STATUS_TYPE.CARE)
                                        {
                                            // hatching / care
                                            if (area.cheeze.haveQuest)
                                            {
                                                // quest event
                                                QuestManager.Quest[] list = QuestManager.instance.GetList();
                                                for (int i = 0; i < list.Length; i++)
                                                {
                                                    // Quests and bonuses store an area index; the area
                                                    // it resolves to is matched against the tapped one
                                                    // by instance ID.
                                                    if (list[i].status == QuestManager.STATUS.NOTICE && AreaManager.instance.GetArea(list[i].areaIndex).GetInstanceID() == area.GetInstanceID())
                                                    {
                                                        PopupManager.instance.popupQuest.ShowInform(i);
                                                        break;
                                                    }
                                                }

                                                // bonus event
                                                BonusManager.Bonus[] bonusList = BonusManager.instance.GetList();
                                                for (int i = 0; i < bonusList.Length; i++)
                                                {
                                                    if (bonusList[i].status == BonusManager.STATUS.NOTICE && AreaManager.instance.GetArea(bonusList[i].areaIndex).GetInstanceID() == area.GetInstanceID())
                                                    {
                                                        PopupManager.instance.popupBonus.ShowResult(bonusList[i]);
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                                ZoomIn(area);
                                        }
                                        else
                                        {
                                            // adventure / skip
                                            if (ShareScript.instance.isSharing)
                                                return;

                                            // Any other status opens menu 1 if an adventure holds
                                            // this area. Otherwise the pet is put back to FIELD
                                            // and its animation refreshed.
                                            AdventureManager.Adventure adv = AdventureManager.instance.FindArea(area);
                                            if (adv != null)
                                                UIController.instance.menuController.ChangeMenu(1);
                                            else
                                            {
                                                area.cheeze.status = Cheeze.STATUS_TYPE.FIELD;
                                                area.cheeze.SetAnimation();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                break;

            case UIController.UI_MODE.PET:

                // Pet mode reacts only to Began. A tap counts when it lands within 0.6 units of a
                // point 0.5 above the pet. The checks run in order: quest first, then adventure,
                // then the field reaction.
                if (phase == TouchPhase.Began)
                {
                    lastPosition = position;

                    Vector3 point = Camera.main.ScreenToWorldPoint(lastPosition);
                    float magn = Vector2.Distance(point, UIController.instance.focusArea.cheeze.localTransform.position + new Vector3(0, 0.5f));
                    if (magn < 0.6f && UIController.instance.focusArea.cheeze.haveQuest)
                    {
                        // hatching / care
                        // quest event
                        QuestManager.Quest[] list = QuestManager.instance.GetList();
                        for (int i = 0; i < list.Length; i++)
                        {
                            if (list[i].status == QuestManager.STATUS.NOTICE && AreaManager.instance.GetArea(list[i].areaIndex).GetInstanceID() == UIController.instance.focusArea.GetInstanceID())
                            {
                                PopupManager.instance.popupQuest.ShowInform(i);
                                break;
                            }
                        }

                        // bonus event
                        BonusManager.Bonus[] bonusList = BonusManager.instance.GetList();
                        for (int i = 0; i < bonusList.Length; i++)
                        {
                            if (bonusList[i].status == BonusManager.STATUS.NOTICE && AreaManager.instance.GetArea(bonusList[i].areaIndex).GetInstanceID() == UIController.instance.focusArea.GetInstanceID())
                            {
                                PopupManager.instance.popupBonus.ShowResult(bonusList[i]);
                                break;
                            }
                        }
                    }
                    else if (magn < 0.6f && UIController.instance.focusArea.cheeze.status == Cheeze.STATUS_TYPE.ADVENTURE)
                    {
                        // adventure / skip
                        AdventureManager.Adventure adv = AdventureManager.instance.FindArea(UIController.instance.focusArea);
                        if (adv != null)
                        {
                            UIController.instance.ZoomOut();
                            UIController.instance.menuController.ChangeMenu(1);
                        }
                        else
                        {
                            UIController.instance.focusArea.cheeze.status = Cheeze.STATUS_TYPE.FIELD;
                            UIController.instance.focusArea.cheeze.SetAnimation();
                        }
                    }
                    else if (magn < 0.6f && UIController.instance.focusArea.cheeze.status == Cheeze.STATUS_TYPE.FIELD)
                    {
                        MasterAudio.PlaySoundAndForget("reaction");

                        // z is zeroed so the heart plays on the 2D plane. Clearing the tracks
                        // restarts the animation even if it is still playing.
                        point.z = 0;
                        heartSpine.transform.position = point;
                        heartSpine.state.ClearTracks();
                        heartSpine.state.SetAnimation(0, "heart_fill", false);

                        UIController.instance.focusArea.Touch();
                    }
                }

                break;
            case UIController.UI_MODE.PUB:
                // Pub mode only records touch and drag state here; Update's PUB branch moves the
                // carousel.
                if (phase == TouchPhase.Began)
                {
                    isTouch = true;
                    isDrag = false;
                    scrollVec = Vector3.zero;
                    startPoint = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, 0));
                }
                else if (phase == TouchPhase.Moved || phase == TouchPhase.Stationary)
                {
                    if (!isTouch)
                        return;

                    lastPosition = position;

                    Vector3 nowPoint = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, 0));
                    if ((nowPoint - startPoint).sqrMagnitude > 0.05f)
                        isDrag = true;
                }
                else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                {
                    if (!isTouch)
                        return;

                    isTouch = false;
                }
                
                break;
        }
    }

    /// <summary>
    /// Sets the target and switches mode. Update's PET branch then animates the zoom from the
    /// current camera position.
    /// </summary>
    public void ZoomIn(Area area)
    {
        MasterAudio.PlaySoundAndForget("petmode_inout");

        zoomFocus = new Vector3(area.transform.position.x, area.transform.position.y, cameraTransform.position.z);
        UIController.instance.focusArea = area;
        UIController.instance.SetUIMode(UIController.UI_MODE.PET);
    }

    /// <summary>
    /// Moves focus to the next area, unless it is empty. Resetting moveDelta makes Update pan from
    /// the current camera position. The previous pet's animation is refreshed after the focus has
    /// moved.
    /// </summary>
    public void NextArea()
    {
        Area prevArea = UIController.instance.focusArea;

        if (AreaManager.instance.GetArea(UIController.instance.focusArea.areaIndex + 1).IsEmpty())
            return;

        Area nextArea = AreaManager.instance.GetArea(UIController.instance.focusArea.areaIndex + 1);
        if (nextArea.IsEmpty())
            return;

        MasterAudio.PlaySoundAndForget("petmode_inout");
        moveDelta = 0f;
        moveOrigin = cameraTransform.position;
        UIController.instance.focusArea = nextArea;
        zoomFocus = new Vector3(nextArea.transform.position.x, nextArea.transform.position.y, cameraTransform.position.z);
        UIController.instance.SetUIMode(UIController.UI_MODE.PET);

        prevArea.cheeze.SetAnimation();
    }

    /// <summary>
    /// Same as NextArea but steps back. It stops at index 0 and at empty areas.
    /// </summary>
    public void PrevArea()
    {
        Area prevArea = UIController.instance.focusArea;

        if (UIController.instance.focusArea.areaIndex <= 0)
            return;

        Area preArea = AreaManager.instance.GetArea(UIController.instance.focusArea.areaIndex - 1);
        if (preArea.IsEmpty())
            return;

        MasterAudio.PlaySoundAndForget("petmode_inout");
        moveDelta = 0f;
        moveOrigin = cameraTransform.position;
        UIController.instance.focusArea = preArea;
        zoomFocus = new Vector3(preArea.transform.position.x, preArea.transform.position.y, cameraTransform.position.z);
        UIController.instance.SetUIMode(UIController.UI_MODE.PET);

        prevArea.cheeze.SetAnimation();
    }

    /// <summary>
    /// Vertical spring for the camera: x is dropped, the target velocity is vec × 20, and the step
    /// toward it is capped at 20 and divided by mass. Example: scrollVec.y 0 and vec.y 0.5 give a
    /// target of 10; mass 1 sets the velocity to 10, mass 10 to 1.
    /// </summary>
    void Move(Vector3 vec, float mass)
    {
        float delta = 20f;
        float minheight = 3.2f;
        // The normal floor is 3.2. While sharing it is 9.6 with more than one open row, otherwise
        // 6.4.
        if (ShareScript.instance.isSharing)
            minheight = AreaManager.instance.openHeight > 1 ? 9.6f : 6.4f;
        float maxheight = scrollLimit;

        vec.x = 0;
        Vector3 target = vec * delta;
        Vector3 dist = (target - scrollVec);
        dist = Vector2.ClampMagnitude(dist, delta);
        scrollVec += (dist / mass);

        // If the next step would cross a bound while moving toward it, the velocity is zeroed and
        // y pinned. startPoint is rebased to the pointer so the drag offset starts again from 0
        // instead of pushing past the bound.
        if (zoomOrigin.y + scrollVec.y * Time.deltaTime < minheight && scrollVec.y < 0)
        {
            scrollVec.y = 0;
            zoomOrigin.y = minheight;
            startPoint = Camera.main.ScreenToWorldPoint(new Vector3(lastPosition.x, lastPosition.y, 0));
        }
        else if (zoomOrigin.y + scrollVec.y * Time.deltaTime > maxheight && scrollVec.y > 0)
        {
            scrollVec.y = 0;
            zoomOrigin.y = maxheight;
            startPoint = Camera.main.ScreenToWorldPoint(new Vector3(lastPosition.x, lastPosition.y, 0));
        }

        zoomOrigin += scrollVec * Time.deltaTime;
    }

    public void LineOpen()
    {
        // A row is full when openArea equals openHeight × 3; otherwise the popup shows how many
        // areas are missing. Example: openHeight 2 with openArea 4 shows 2.
        if(AreaManager.instance.openHeight * 3 == AreaManager.instance.openArea)
            PopupManager.instance.popupLineOpen.ShowOpen(AreaManager.instance.OpenLine);
        else
            PopupManager.instance.popupLineOpen.ShowMore(AreaManager.instance.openHeight * 3 - AreaManager.instance.openArea);
    }

    /// <summary>
    /// Clamps the target to the same vertical bounds Move uses and forces x to 0. Update moves the
    /// camera there over later frames.
    /// </summary>
    public void Navigate(Vector2 position)
    {
        isNavi = true;

        float minheight = 3.2f;
        if (ShareScript.instance.isSharing)
            minheight = AreaManager.instance.openHeight > 1 ? 9.6f : 6.4f;
        float maxheight = scrollLimit;

        if (position.y < minheight)
            position.y = minheight;
        if (position.y > maxheight)
            position.y = maxheight;
        position.x = 0;
        naviPoint = position;
    }

    /// <summary>
    /// Switches to the pub view. Each occupied area's pet is reparented into the carousel at x = i
    /// × 2, with the selected index raised 0.25 and each pet scaled to 0.9. Touch state is cleared
    /// so no drag or coasting carries over.
    /// </summary>
    public void TransPub()
    {
        UIController.instance.SetUIMode(UIController.UI_MODE.PUB);

        UIController.instance.pubArea.area = null;
        cameraTransform.position = new Vector3(10, 6.4f, cameraTransform.position.z);

        Area[] areas = AreaManager.instance.GetList();
        for (int i = 0; i < areas.Length; i++)
        {
            if (areas[i].IsEmpty())
                continue;

            areas[i].cheeze.transform.SetParent(pubAreaList);
            areas[i].cheeze.transform.localPosition = new Vector2(i * 2, i == pubAreaIndex ? 0.25f : 0);
            areas[i].cheeze.transform.localScale = new Vector3(0.9f, 0.9f, 1);
            areas[i].cheeze.GetComponent<Renderer>().sortingOrder = 1;
            areas[i].cheeze.SetAnimation();
        }

        startPoint = lastPosition = Vector3.zero;
        isTouch = isDrag = isNavi = false;

        // tutorial
        TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.PUB_INTRO);

        // tapjoy
        Tapjoy.TrackEvent("pub", "entrance_pub", 1);
    }

    /// <summary>
    /// Returns to the field at the saved scroll position. Area.LoadData is called on each occupied
    /// area, and its pet renderer is put back on the Cheeze sorting layer. Touch and drag state are
    /// cleared.
    /// </summary>
    public void TransMain()
    {
        UIController.instance.SetUIMode(UIController.UI_MODE.FIELD);

        cameraTransform.position = zoomOrigin;

        Area[] areas = AreaManager.instance.GetList();
        for (int i = 0; i < areas.Length; i++)
        {
            if (areas[i].IsEmpty())
                continue;

            areas[i].LoadData();
            areas[i].cheeze.GetComponent<Renderer>().sortingLayerName = "Cheeze";
            areas[i].cheeze.GetComponent<Renderer>().sortingOrder = 1;
        }

        startPoint = lastPosition = Vector3.zero;
        isTouch = isDrag = isNavi = false;
    }

    public void CheckScrollLimit()
    {
        int line = AreaManager.instance.openHeight;
        // One open row allows y up to 6.4; each extra row adds 3.2, so 3 rows give 12.8.
        scrollLimit = 6.4f + 3.2f * (line - 1);
    }

    /// <summary>
    /// Does nothing until loaded. The tick stamp is written first, because the resume path measures
    /// time away from it. Each manager then saves, SecurePlayerPrefs is flushed, and a cloud backup
    /// may follow.
    /// </summary>
    public void SaveData()
    {
        if (!isLoad)
            return;

        // now time
        DateTime now = DateTime.UtcNow;
        SecurePlayerPrefs.SetLong("initTicks", now.Ticks);

        // save
        SeedManager.instance.SaveData();
        CheezeManager.instance.SaveData();
        AreaManager.instance.SaveData();
        AdventureManager.instance.SaveData();
        QuestManager.instance.SaveData();
        BonusManager.instance.SaveData();
        ArtifactManager.instance.SaveData();
        AchievementManager.instance.SaveData();
        ItemManager.instance.SaveData();

        SecurePlayerPrefs.Save();

        AutoSave();
    }

    /// <summary>
    /// Loads each manager once. isLoad is set before the SaveData call because SaveData returns
    /// early otherwise; on a first run with no initTicks, that call writes the starting stamp.
    /// </summary>
    public void LoadData()
    {
        if (isLoad)
            return;

        SeedManager.instance.LoadData();
        CheezeManager.instance.LoadData();
        AreaManager.instance.LoadData();
        AdventureManager.instance.LoadData();
        QuestManager.instance.LoadData();
        BonusManager.instance.LoadData();
        ArtifactManager.instance.LoadData();
        AchievementManager.instance.LoadData();
        ItemManager.instance.LoadData();

        isLoad = true;

        if (!SecurePlayerPrefs.HasKey("initTicks"))
            SaveData();

        // The pub tutorial is offered once 9 or more areas are open.
        if (isLoad && AreaManager.instance.openArea >= 9)
            TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.PUB_OPEN);
    }

    /// <summary>
    /// The first call only stores the current ticks and returns. Later calls back up to the cloud
    /// when 5 or more whole minutes have passed since the stored time and the cloud is connected.
    /// An unparsable value leaves 0, which makes the gap very large.
    /// </summary>
    public void AutoSave()
    {
        if (!PlayerPrefs.HasKey("AutoSave"))
        {
            PlayerPrefs.SetString("AutoSave", DateTime.UtcNow.Ticks.ToString());
            return;
        }

        long lastTimeTicks = 0;
        long.TryParse(PlayerPrefs.GetString("AutoSave"), out lastTimeTicks);
        // Example: 7 minutes is 4,200,000,000 ticks, which divided by 600,000,000 ticks per minute
        // gives 7.
        long diffMins = (DateTime.UtcNow.Ticks - lastTimeTicks) / TimeSpan.TicksPerMinute;
        if (diffMins >= 5 && CloudManager.instance.IsConnected())
            CloudManager.instance.Backup();
    }

    /// <summary>
    /// Returns the ID stored under "ID". The first call stores a new GUID string there and saves
    /// it.
    /// </summary>
    public static string GetUniqueID()
    {
        string key = "ID";
        string id = string.Empty + Guid.NewGuid();
        if (PlayerPrefs.HasKey(key))
        {
            id = PlayerPrefs.GetString(key);
        }
        else
        {
            PlayerPrefs.SetString(key, id);
            PlayerPrefs.Save();
        }
        return id;
    }
}

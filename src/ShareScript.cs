/*
 * Puts the game into a share mode for one of three screens (field, pet, pub), captures part of the
 * screen, hands the image to a social sharing wrapper and then advances quests, pays a gem reward
 * or tracks the share. SetShareMode(true) records the current UI mode, hides the main panels and
 * shows the matching share overlay. Update keeps that overlay in step while the player zooms or
 * flips pets, and Capture starts CaptureForShare, whose share callback is ShareResult. The
 * platform chosen in Capture is kept in a field so ShareResult can read it later. The capture
 * rectangle and the reward code both check two card popups before the UI mode, so those popups can
 * be shared outside share mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using Facebook.Unity;
using TapjoyUnity;

public class ShareScript : MonoBehaviour
{
    /// <summary>
    /// Cached singleton. The getter searches the scene again whenever the cache is empty or refers
    /// to a destroyed object, since Unity's bool conversion treats destroyed objects as false.
    /// </summary>
    private static ShareScript _instance;
    public static ShareScript instance {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<ShareScript>();
            }

            return _instance;
        }

    }

    /// <summary>
    /// Main HUD groups that are hidden while sharing and restored afterwards. basketPanel only
    /// loses interaction and raycasts; its alpha is never changed here.
    /// </summary>
    public CanvasGroup upperBar;
    public CanvasGroup mainPanel;
    public CanvasGroup basketPanel;
    public CanvasGroup pubPanel;

    // Field Share
    public GameObject fieldShare;
    public GameObject fieldShareUI;
    public GameObject fieldShareShot;

    // Pet Share
    public GameObject petShare;
    public GameObject petShareUI;
    public Text petShareEmote;
    public GameObject petSharePrev;
    public GameObject petShareNext;
    public GameObject petShareShot;
    public GameObject petShareBG;
    public GameObject petSharePet;
    public GameObject petShareField;

    // Pub Share
    public GameObject pubShare;
    public GameObject pubShareUI;
    public GameObject pubShareShot;
    public GameObject pubShareLogoS;
    public GameObject pubShareLogoL;

    /// <summary>
    /// Overlay shown at full alpha after each capture and faded out like a camera flash.
    /// </summary>
    public CanvasGroup flash;
    
    /// <summary>
    /// Last clip index shown in the pet emote counter. Its starting value of -1 matches no clip, so
    /// the first pet-mode Update always writes the label.
    /// </summary>
    private int currentAnim = -1;
    public bool isSharing = false;
    /// <summary>
    /// UI mode captured on entering share mode. Update compares it with the live mode to tell a
    /// zoom into a pet during a field share apart from a real pet share.
    /// </summary>
    private UIController.UI_MODE shareMode;

    /// <summary>
    /// Value 1, 2 or 3 as passed to Capture. It is kept until ShareResult runs after the
    /// asynchronous share.
    /// </summary>
    private int platform;

    /// <summary>
    /// true enters share mode for the current UI mode and false leaves it. Each overlay is
    /// activated only if its mode matches, so at most one of the three is shown.
    /// </summary>
    public void SetShareMode(bool mode)
    {
        if(mode)
        {
            isSharing = true;

            shareMode = UIController.instance.uiMode;

            upperBar.interactable = false;
            upperBar.alpha = 0f;

            mainPanel.interactable = false;
            mainPanel.alpha = 0f;
            mainPanel.blocksRaycasts = false;

            basketPanel.interactable = false;
            basketPanel.blocksRaycasts = false;

            pubPanel.interactable = false;
            pubPanel.alpha = 0f;
            pubPanel.blocksRaycasts = false;
            
            fieldShare.SetActive(shareMode == UIController.UI_MODE.FIELD);
            if (fieldShare.activeSelf)
            {
                TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.SHARE_FIELD);
                // A camera at or below y 6.4 is moved to (0, 6.4) before the field shot; higher
                // positions are left as they are.
                if (GameController.instance.cameraTransform.position.y <= 6.4f)
                {
                    GameController.instance.Navigate(new Vector2(0f, 6.4f));
                }

                fieldShareUI.SetActive(true);
                fieldShareShot.SetActive(false);
            }

            petShare.SetActive(shareMode == UIController.UI_MODE.PET);
            if (petShare.activeSelf)
            {
                TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.SHARE_PET);
                petShareUI.SetActive(true);
                petShareShot.SetActive(false);

                petShareBG.SetActive(true);
                // Random.Range with int arguments excludes the upper bound, so index 0 to 3 is
                // picked. The loop then shows only the child at that index and hides every other
                // child.
                int petBgIndex = Random.Range(0, 4);
                for (int i = 0; i < petShareBG.transform.childCount; i++)
                {
                    Transform bg = petShareBG.transform.GetChild(i);
                    bg.gameObject.SetActive(i == petBgIndex);
                }

                petSharePet.SetActive(true);
                petShareField.SetActive(false);
            }

            pubShare.SetActive(shareMode == UIController.UI_MODE.PUB);
            if(pubShare.activeSelf)
            {
                pubShareUI.SetActive(true);
                pubShareShot.SetActive(false);

                SetPubCheeze(true);
            }
        }
        else
        {
            isSharing = false;

            // The cheeze animations are restored according to which overlay is still active, so
            // this has to run before the overlays are deactivated below.
            if (fieldShare.activeSelf)
            {
                for (int i = 0; i < AreaManager.instance.openArea; i++)
                {
                    AreaManager.instance.GetArea(i).cheeze.SetAnimation();
                }
            }
            else if (petShare.activeSelf)
            {
                UIController.instance.focusArea.cheeze.SetAnimation();
            }
            else if (pubShare.activeSelf)
            {
                SetPubCheeze(false);
            }

            upperBar.interactable = true;
            upperBar.alpha = 1f;

            mainPanel.interactable = true;
            mainPanel.alpha = 1f;
            mainPanel.blocksRaycasts = true;

            basketPanel.interactable = true;
            basketPanel.blocksRaycasts = true;

            pubPanel.interactable = true;
            pubPanel.alpha = 1f;
            pubPanel.blocksRaycasts = true;

            fieldShare.SetActive(false);

            petShare.SetActive(false);
            petShareBG.SetActive(false);

            pubShare.SetActive(false);
        }
    }

    /// <summary>
    /// true stacks the pub's cheezes into a tower for the shot; false puts them back into a single
    /// row.
    /// </summary>
    private void SetPubCheeze(bool isTower)
    {
        if(isTower)
        {
            int k = 0;
            float kx = 0f;
            float ky = -0.01999998f;

            // Odd rows hold 7 slots and even rows 6, so 26 cheezes fill exactly four rows. The
            // loop ends once k passes the last open area, which leaves k equal to openArea.
            for(int i=1; k < AreaManager.instance.openArea; i++)
            {
                kx = i % 2 == 0 ? 0.60f : 0f;

                for (int j = 0; j < (i % 2 == 0 ? 6 : 7); j++)
                {
                    // Skips cheezes whose status is ADVENTURE; they take no slot. If only such
                    // cheezes remain, k reaches openArea and the slot stays empty.
                    for (; k < AreaManager.instance.openArea && AreaManager.instance.GetArea(k).cheeze.status == Cheeze.STATUS_TYPE.ADVENTURE; k++)
                    {
                    }

                    if (k < AreaManager.instance.openArea)
                    {
                        AreaManager.instance.GetArea(k).cheeze.localTransform.localPosition = new Vector2(kx, ky);
                        // A sorting order of minus the index makes later cheezes, which sit higher
                        // in the tower, draw behind earlier ones.
                        AreaManager.instance.GetArea(k).cheeze.GetComponent<Renderer>().sortingOrder = -k;
                        AreaManager.instance.GetArea(k).cheeze.GetComponent<Renderer>().sortingLayerName = "Cheeze";
                        AreaManager.instance.GetArea(k).cheeze.spine.state.SetAnimation(0, "idle_01", true);
                        AreaManager.instance.GetArea(k).cheeze.notify.gameObject.SetActive(false);

                        // kx only moves after a cheeze is placed. Odd rows give x = 0, -1.1, 1.1,
                        // -2.2, 2.2, -3.3, 3.3, and even rows, starting at 0.6, give 0.6, -0.6,
                        // 1.8, -1.8, 3.0, -3.0.
                        if (i % 2 == 0)
                        {
                            kx *= -1;
                            if (j % 2 == 1)
                            {
                                kx += 1.2f;
                            }
                        }
                        else
                        {
                            if (j % 2 == 0)
                            {
                                kx += 1.1f;
                            }
                            kx *= -1;
                        }

                        k++;
                    }
                }

                // Each row rises a little less than the one before. From -0.02, row 1 adds 1.4 (to
                // 1.38), row 2 adds 1.3 (to 2.68), and so on.
                ky += 1.5f - i * 0.1f;
            }

            // k equals openArea here, or 0 if no area is open. The large logo is therefore used
            // for up to 26 open areas and the small one beyond that.
            pubShareLogoL.SetActive(k <= 26);
            pubShareLogoS.SetActive(k > 26);
        }
        else
        {
            // Row layout: area i goes to x = 2i, and the area at pubAreaIndex is raised by 0.25.
            // Empty areas are skipped.
            Area[] list = AreaManager.instance.GetList();
            for (int i = 0; i < list.Length; i++)
            {
                if(!list[i].IsEmpty())
                {
                    list[i].cheeze.transform.localPosition = new Vector2(i * 2, i == GameController.instance.pubAreaIndex ? 0.25f : 0);
                    list[i].cheeze.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                    list[i].cheeze.GetComponent<Renderer>().sortingOrder = 1;
                    list[i].cheeze.SetAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Does nothing outside share mode, and Escape leaves it. During a field share, entering pet
    /// mode swaps to the pet overlay with the field behind the pet, and returning to field mode
    /// swaps back.
    /// </summary>
    private void Update()
    {
        if (!isSharing) return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SetShareMode(false);
        }

        if (shareMode == UIController.UI_MODE.FIELD)
        {
            if (UIController.instance.uiMode == UIController.UI_MODE.FIELD)
            {
                if (petShare.activeSelf)
                {
                    petShare.SetActive(false);
                    fieldShare.SetActive(true);
                }
            }
            else if (UIController.instance.uiMode == UIController.UI_MODE.PET)
            {
                if (fieldShare.activeSelf)
                {
                    TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.SHARE_FIELD_ZOOM);

                    fieldShare.SetActive(false);

                    petShare.SetActive(true);
                    petShareUI.SetActive(true);
                    petShareShot.SetActive(false);
                    // The zoomed view keeps the field behind the pet instead of the random
                    // background used by a pet share.
                    petSharePet.SetActive(false);
                    petShareField.SetActive(true);
                }
            }
        }

        // Also runs for the zoom view of a field share. The counter is 1-based, so clip 0 of 5
        // clips shows "1/5".
        if (UIController.instance.uiMode == UIController.UI_MODE.PET)
        {
            if (currentAnim != UIController.instance.focusArea.cheeze.currentClip)
            {
                currentAnim = UIController.instance.focusArea.cheeze.currentClip;
                petShareEmote.text = string.Format("{0}/{1}", UIController.instance.focusArea.cheeze.currentClip + 1, UIController.instance.focusArea.cheeze.animClip.Length);
            }

            // The previous arrow is hidden on the first area and the next arrow on the last open
            // area.
            petSharePrev.SetActive(UIController.instance.focusArea.areaIndex > 0);
            petShareNext.SetActive(UIController.instance.focusArea.areaIndex < AreaManager.instance.openArea - 1);

            if (shareMode == UIController.UI_MODE.PET)
            {
                // Only a pet share moves the background with the camera, which keeps it behind the
                // pet at any scroll position.
                petShareBG.transform.position = new Vector2(GameController.instance.cameraTransform.position.x, GameController.instance.cameraTransform.position.y);
            }
        }
    }

    /// <summary>
    /// A positive talkTimer is treated as the input being shown, and this toggle writes -1 to close
    /// it. Otherwise it shows the group with the input field in place of the text and sets the
    /// timer to 1.
    /// </summary>
    public void ToggleTalkInput()
    {
        if (UIController.instance.focusArea.talkTimer > 0f)
        {
            UIController.instance.focusArea.talkTimer = -1f;
        }
        else
        {
            UIController.instance.focusArea.talkGroup.gameObject.SetActive(true);
            UIController.instance.focusArea.talkText.gameObject.SetActive(false);
            UIController.instance.focusArea.talkInput.gameObject.SetActive(true);
            UIController.instance.focusArea.talkTimer = 1f;
        }
    }

    /// <summary>
    /// Plays a reaction sound and advances the focused cheeze to its next clip; Update then
    /// refreshes the counter.
    /// </summary>
    public void ToggleCheezeAnim()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("reaction", 1, null, 0f, null);
        UIController.instance.focusArea.cheeze.NextClip();
    }
    
    /// <summary>
    /// Platform 1 needs the Facebook SDK initialized. When it is not, this call only starts FB.Init
    /// and returns without capturing, so another call is needed to take the shot.
    /// </summary>
    public void Capture(int _platform)
    {
        platform = _platform;

        if (platform == 1 && !FB.IsInitialized)
        {
            FB.Init(delegate { FB.ActivateApp(); },null);
            return;
        }

        StartCoroutine(CaptureForShare());
    }

    /// <summary>
    /// The order of steps matters. The overlay swaps to its capture layout and the frame is
    /// rendered before pixels are read. Only after the flash and a one-second pause is the image
    /// shared and the normal layout restored.
    /// </summary>
    IEnumerator CaptureForShare()
    {
        // Only the first active overlay or popup in this order is switched from its buttons to its
        // capture layout.
        if (fieldShare.activeSelf)
        {
            fieldShareUI.SetActive(false);
            fieldShareShot.SetActive(true);
        }
        else if(petShare.activeSelf)
        {
            petShareUI.SetActive(false);
            petShareShot.SetActive(true);
        }
        else if (pubShare.activeSelf)
        {
            pubShareUI.SetActive(false);
            pubShareShot.SetActive(true);
        }
        else if (PopupManager.instance.popupGetCheeze.gameObject.activeSelf)
        {
            PopupManager.instance.popupGetCheeze.shareUI.SetActive(false);
            PopupManager.instance.popupGetCheeze.shareShot.SetActive(true);
        }
        else if (chzPopup.detailPanel.activeSelf)
        {
            chzPopup.shareUI.SetActive(false);
            chzPopup.shareShot.SetActive(true);
        }

        // Each rect is sized from screen height, and width 0.5625 gives a 9:16 area centred
        // horizontally. On a 1080x1920 screen the field rect is 1080 by 1728, starting 184.32 px
        // from the bottom. The popup check comes first, as in ShareResult.
        float width = 0, height = 0, x = 0, y = 0;

        if(PopupManager.instance.popupGetCheeze.gameObject.activeSelf || chzPopup.detailPanel.activeSelf)
        {
            width = Screen.height * 0.35f;
            height = Screen.height * 0.44297f;
            x = Screen.width / 2 - width / 2;
            y = Screen.height * 0.38906f;
        }
        else if (UIController.instance.uiMode == UIController.UI_MODE.FIELD)
        {
            width = Screen.height * 0.5625f;
            height = Screen.height * 0.90f;
            x = Screen.width / 2 - width / 2;
            y = Screen.height * 0.096f;
        }
        else if (UIController.instance.uiMode == UIController.UI_MODE.PET)
        {
            width = Screen.height * 0.5625f;
            height = Screen.height * 0.77f;
            x = Screen.width / 2 - width / 2;
            y = Screen.height * 0.174f;
        }
        else if (UIController.instance.uiMode == UIController.UI_MODE.PUB)
        {
            width = Screen.height * 0.5625f;
            height = Screen.height * 0.844f;
            x = Screen.width / 2 - width / 2;
            y = Screen.height * 0.096f;
        }

        // ReadPixels copies from the current render target, so it waits until the frame with the
        // capture layout has been drawn. Unity's screen rect starts at the bottom left, so y
        // counts up from the bottom.
        yield return new WaitForEndOfFrame();

        Texture2D tex = new Texture2D((int)width, (int)height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(x, y, width, height), 0, 0);
        tex.Apply();
        
        yield return new WaitForEndOfFrame();

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("shutter", 1, null, 0f, null);

        flash.gameObject.SetActive(true);
        flash.alpha = 1f;

        // The flash holds at full alpha for 0.2 s and then fades at 2 alpha per second, which
        // takes about half a second.
        yield return new WaitForSeconds(0.2f);

        while (flash.alpha > 0f)
        {
            flash.alpha -= Time.deltaTime * 2f;
            yield return new WaitForEndOfFrame();
        }

        flash.gameObject.SetActive(false);
        
        yield return new WaitForSeconds(1f);

        // Any value other than 1, 2 or 3 shares nothing.
        if (platform == 1)
        {
            UnityWrapper.ShareToFacebook(tex, ShareResult);
        }

        if (platform == 2)
        {
            UnityWrapper.ShareToTwitter(tex, ShareResult);
        }
        
        if (platform == 3)
        {
            UnityWrapper.ShareToInstagram(tex, ShareResult);
        }

        // Uses the same order as at the start, so the layout that was swapped gets its buttons
        // back.
        if (fieldShare.activeSelf)
        {
            fieldShareUI.SetActive(true);
            fieldShareShot.SetActive(false);
        }
        else if (petShare.activeSelf)
        {
            petShareUI.SetActive(true);
            petShareShot.SetActive(false);
        }
        else if (pubShare.activeSelf)
        {
            pubShareUI.SetActive(true);
            pubShareShot.SetActive(false);
        }
        else if (PopupManager.instance.popupGetCheeze.gameObject.activeSelf)
        {
            PopupManager.instance.popupGetCheeze.shareUI.SetActive(true);
            PopupManager.instance.popupGetCheeze.shareShot.SetActive(false);
        }
        else if (chzPopup.detailPanel.activeSelf)
        {
            chzPopup.shareUI.SetActive(true);
            chzPopup.shareShot.SetActive(false);
        }

        Debug.Log("EndOfShare");
        // The texture is released once the share call has returned.
        Destroy(tex);
    }

    /// <summary>
    /// Called by the share wrapper with the outcome; a failed share changes nothing.
    /// </summary>
    public void ShareResult(bool isSuccess)
    {
        if (isSuccess)
        {
            // Any value other than 1 or 2 maps to "insta".
            string platformKey = platform == 1 ? "fb" : platform == 2 ? "twt" : "insta";
            QuestManager.Quest quest = QuestManager.instance.GetActiveQuest();

            // Card and popup shares mark the pet as shared; the first share of a pet pays the
            // 10 gems its share bonus shows. They take priority over the UI mode checks.
            if (PopupManager.instance.popupGetCheeze.gameObject.activeSelf || chzPopup.detailPanel.activeSelf)
            {
                bool isFirstShare = false;
                if (PopupManager.instance.popupGetCheeze.gameObject.activeSelf)
                {
                    isFirstShare |= !PopupManager.instance.popupGetCheeze.openedArea.cheeze.isShared;
                    PopupManager.instance.popupGetCheeze.openedArea.cheeze.isShared = true;
                }

                if (chzPopup.detailPanel.activeSelf)
                {
                    isFirstShare |= !chzPopup.selectedItem.cheeze.isShared;
                    chzPopup.selectedItem.cheeze.isShared = true;
                }

                if (isFirstShare)
                    SeedManager.instance.RewardGem(10);
                Tapjoy.TrackEvent("share", platformKey, "book", null, 0L);
            }
            else if (UIController.instance.uiMode == UIController.UI_MODE.FIELD)
            {
                // An active quest of the matching type gets progress, and the share is then not
                // tracked; otherwise it is tracked as a field share. The pet and pub branches
                // follow the same pattern.
                if (quest != null && quest.type == QuestManager.TYPE.SHARE_FIELD)
                {
                    quest.Doing(0);
                }
                else
                {
                    Tapjoy.TrackEvent("share", platformKey, "field", null, 0L);
                }
            }
            else if (UIController.instance.uiMode == UIController.UI_MODE.PET)
            {
                // For a pet share the quest must also point at the focused area, compared by
                // instance ID.
                if (quest != null && quest.type == QuestManager.TYPE.SHARE_CHEEZE && UIController.instance.focusArea.GetInstanceID() == AreaManager.instance.GetArea(quest.areaIndex).GetInstanceID())
                {
                    quest.Doing(0);
                }
                else
                {
                    Tapjoy.TrackEvent("share", platformKey, "pet", null, 0L);
                }
            }
            else if (UIController.instance.uiMode == UIController.UI_MODE.PUB)
            {
                if (quest != null && quest.type == QuestManager.TYPE.PUB_SHARE)
                {
                    quest.Doing(0);
                }
                else
                {
                    Tapjoy.TrackEvent("share", platformKey, "pub", null, 0L);
                }
            }
        }
    }

    /// <summary>
    /// Card menu whose detail panel and share layers are checked by the capture and reward code.
    /// </summary>
    public MenuCollection chzPopup;
}

/*
 * Keeps a vertical stack of notification buttons on the field screen and moves the camera to what
 * they point at. Init caches the area, quest and bonus arrays and has to run before Tick or the
 * navigate methods. Tick runs only in FIELD mode. It shows or hides the pub, quest, reward and
 * care buttons, then lays out the buttons list, whose insertion order sets each button's height.
 * QuestNavigate, RewardNavigate and CareNavigate each pick an area from the cached arrays, call
 * GameController.Navigate with its position and play a highlight on that area's character.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class Navigation : MonoBehaviour
{
    public Button questButton;
    public RuntimeAnimatorController questCheckAnim;
    public RuntimeAnimatorController questNotiAnim;
    public Button rewardButton;
    public Button careButton;
    public Button pubButton;
    public SkeletonAnimation focusSpine;
    
    /// <summary>
    /// Area index of the last care target. CareNavigate starts searching just after it, so repeated
    /// calls cycle through the areas that need care.
    /// </summary>
    private int careIndex;
    
    private Area[] areaList;
    private QuestManager.Quest[] questList;
    private BonusManager.Bonus[] bonusList;
    /// <summary>
    /// Shown buttons in the order they appeared. A button's place in this list sets its height, at
    /// 75 units per step.
    /// </summary>
    private List<RectTransform> buttons;

    private bool questActive;
    private bool bonusActive;
    private bool careActive;

    public void Init()
    {
        areaList = AreaManager.instance.GetList();
        questList = QuestManager.instance.GetList();
        bonusList = BonusManager.instance.GetList();
        
        buttons = new List<RectTransform>();

        careIndex = 0;
    }

    public void Tick()
    {
        if (UIController.instance.uiMode != UIController.UI_MODE.FIELD)
            return;
        
        // These flags are recomputed from scratch every frame.
        questActive = false;
        bonusActive = false;
        careActive = false;

        //Pub
        if (!pubButton.isActiveAndEnabled)
        {
            // The pub button appears at camera y 9 and above and hides below 6. Between the two
            // values it keeps its current state.
            if (GameController.instance.cameraTransform.position.y >= 9.0f)
            {
                pubButton.gameObject.SetActive(true);
                buttons.Add(pubButton.GetComponent<RectTransform>());
            }
        }

        if (pubButton.isActiveAndEnabled)
        {
            if (GameController.instance.cameraTransform.position.y < 6.0f)
            {
                pubButton.gameObject.SetActive(false);
                buttons.Remove(pubButton.GetComponent<RectTransform>());
            }
        }
        
        for (int i = 0; i < areaList.Length; i++)
        {
            // Any area holding a character in CARE status turns on the care button.
            if (!areaList[i].IsEmpty() && areaList[i].cheeze.status == Cheeze.STATUS_TYPE.CARE)
            {
                careActive = true;
                break;
            }
        }

        for (int i = 0; i < questList.Length; i++)
        {
            if (questList[i].status == QuestManager.STATUS.NOTICE)
            {
                questActive = true;
                break;
            }
        }

        for (int i = 0; i < bonusList.Length; i++)
        {
            if (bonusList[i].status == BonusManager.STATUS.NOTICE)
            {
                bonusActive = true;
                break;
            }
        }

        // The quest button shows for a quest in NOTICE status or for an active quest. An active
        // quest takes the check animation over the notice animation.
        if (questActive || QuestManager.instance.GetActiveQuest() != null)
        {
            if (QuestManager.instance.GetActiveQuest() != null)
                questButton.animator.runtimeAnimatorController = questCheckAnim;
            else
                questButton.animator.runtimeAnimatorController = questNotiAnim;
            
            // List membership serves as the shown flag, so the add and the sound happen only on
            // the frame the button first appears.
            if (!buttons.Contains(questButton.GetComponent<RectTransform>()))
            {
                buttons.Add(questButton.GetComponent<RectTransform>());
                questButton.gameObject.SetActive(true);                
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("noti_statck");
            }
        }
        else
        {
            if (buttons.Contains(questButton.GetComponent<RectTransform>()))
            {
                buttons.Remove(questButton.GetComponent<RectTransform>());
                questButton.gameObject.SetActive(false);   
            }
        }
        
        if (bonusActive)
        {
            if (!buttons.Contains(rewardButton.GetComponent<RectTransform>()))
            {
                buttons.Add(rewardButton.GetComponent<RectTransform>());
                rewardButton.gameObject.SetActive(true);
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("noti_statck");
            }
        }
        else
        {
            if (buttons.Contains(rewardButton.GetComponent<RectTransform>()))
            {
                buttons.Remove(rewardButton.GetComponent<RectTransform>());
                rewardButton.gameObject.SetActive(false);
            }
        }
        
        if (careActive)
        {
            if (!buttons.Contains(careButton.GetComponent<RectTransform>()))
            {
                buttons.Add(careButton.GetComponent<RectTransform>());
                careButton.gameObject.SetActive(true);
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("noti_statck");
            }
        }
        else
        {
            if (buttons.Contains(careButton.GetComponent<RectTransform>()))
            {
                buttons.Remove(careButton.GetComponent<RectTransform>());
                careButton.gameObject.SetActive(false);
            }
        }

        // Restacks every frame at 0, 75, 150 and so on. When a button is removed, the buttons
        // above it move down one step.
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 75 * i);
        }
    }

    public void QuestNavigate()
    {
        // Goes to the first quest in NOTICE status and stops. Each ACTIVE quest met before it
        // opens the in-progress popup, once per such quest.
        for (int i = 0; i < questList.Length; i++)
        {
            if (questList[i].status == QuestManager.STATUS.NOTICE)
            {
                Area targetArea = AreaManager.instance.GetArea(questList[i].areaIndex);
                GameController.instance.Navigate(targetArea.transform.position);
                focusSpine.transform.position = targetArea.cheeze.localTransform.position;
                focusSpine.state.ClearTracks();
                focusSpine.state.SetAnimation(0, "highlight", false);
                break;
            }
            else if (questList[i].status == QuestManager.STATUS.ACTIVE)
            {
                PopupManager.instance.popupQuest.ShowIng();
            }
        }
    }

    public void RewardNavigate()
    {
        // There is no break here: each NOTICE bonus is navigated to in list order, so focusSpine
        // ends on the last one.
        for (int i = 0; i < bonusList.Length; i++)
        {
            if (bonusList[i].status == BonusManager.STATUS.NOTICE)
            {
                Area targetArea = AreaManager.instance.GetArea(bonusList[i].areaIndex);
                GameController.instance.Navigate(targetArea.transform.position);
                focusSpine.transform.position = targetArea.cheeze.localTransform.position;
                focusSpine.state.ClearTracks();
                focusSpine.state.SetAnimation(0, "highlight", false);
            }
        }
    }

    public void CareNavigate()
    {
        bool find = false;
        // Round-robin search that starts one past careIndex and wraps. With 4 areas and careIndex
        // 2 the order is 3, 0, 1, 2, so area 2 is found again if it is the only one. If nothing is
        // found, nothing moves and careIndex stays the same.
        int index = (careIndex + 1) % areaList.Length;
        for (int i = 0; i < areaList.Length; i++)
        {
            if (!areaList[index].IsEmpty() && areaList[index].cheeze.status == Cheeze.STATUS_TYPE.CARE)
            {
                find = true;
                careIndex = index;
                break;
            }

            index = (index + 1) % areaList.Length;
        }

        if (find)
        {
            Area targetArea = AreaManager.instance.GetArea(careIndex);
            GameController.instance.Navigate(targetArea.transform.position);
            focusSpine.transform.position = targetArea.cheeze.localTransform.position;
            focusSpine.state.ClearTracks();
            focusSpine.state.SetAnimation(0, "highlight", false);
        }
    }
}

/*
 * Lets the player pick up to three idle characters from the area list and send them on an
 * adventure. On enable it clears every pick, sets each occupied area's badges, hides the three
 * icon slots and shows a zero total. Each frame it brings eligible areas forward with their group
 * shown and pushes the rest back, unpicking any that stopped being eligible. PickArea toggles one
 * area's marker under the three-pick cap and rebuilds the icons and the summed total.
 * ButtonCallback sends the picked characters, records their areas on the current adventure and, if
 * there are any, starts it and shows the adventure menu.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DarkTonic.MasterAudio;

public class MenuAdventurePick : MonoBehaviour
{
    /// <summary>
    /// Filled in OnEnable; Update, PickArea, OnDisable and ButtonCallback all index into this
    /// cached array.
    /// </summary>
    private Area[] areaList = null;
    public Text pdText = null;
    /// <summary>
    /// Three slots, one per allowed pick; the object shown or hidden for a slot is the icon's
    /// grandparent.
    /// </summary>
    public Image[] chzIcon = null;
    private AdventureManager.Adventure adventure = null;
    
    void OnEnable()
    {
        TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.MENU_ADV_SEND);

        adventure = AdventureManager.instance.GetAdventure();

        areaList = AreaManager.instance.GetList();

        for(int i  = 0; i < areaList.Length; i++)
        {
            areaList[i].advPick.SetActive(false);

            if(!areaList[i].IsEmpty())
            {
                // Each of advItem's first four children is a badge, shown only when the matching
                // count on the character is above zero.
                areaList[i].advItem.GetChild(0).gameObject.SetActive(areaList[i].cheeze.nametag > 0);
                areaList[i].advItem.GetChild(1).gameObject.SetActive(areaList[i].cheeze.house > 0);
                areaList[i].advItem.GetChild(2).gameObject.SetActive(areaList[i].cheeze.deco > 0);
                areaList[i].advItem.GetChild(3).gameObject.SetActive(areaList[i].cheeze.floor > 0);                
            }
        }

        // All slots are hidden to match the picks cleared above, so the status text starts at
        // zero.
        for(int i = 0; i < 3; i++)
        {
            this.chzIcon[i].transform.parent.parent.gameObject.SetActive(false);
        }

        pdText.text = string.Format(LocalizationManager.GetTermTranslation("adventure_setup_status"), 0, SeedManager.instance.GetProductAmount(0).ToUnitString());
    }

    void OnDisable()
    {
        for(int i  = 0; i < areaList.Length; i++)
        {
            this.areaList[i].advGroup.gameObject.SetActive(false);

            if(!areaList[i].IsEmpty())
            {
                this.areaList[i].transform.SetParent(AreaManager.instance.areaBack);
                // Order 1 puts the character back behind the menu; Update raises it to 15 while it
                // is eligible.
                this.areaList[i].cheeze.spine.GetComponent<Renderer>().sortingOrder = 1;
            }
        }
    }

    void Update()
    {
        for(int i = 0; i < areaList.Length; i++)
        {
            // This runs every frame, so a character that stops being idle or gets a quest leaves
            // the highlight and the picks at once.
            if(!areaList[i].IsEmpty() && areaList[i].cheeze.status == Cheeze.STATUS_TYPE.FIELD && !areaList[i].cheeze.haveQuest)
            {
                // This guard makes SetAnimation run once each time an area becomes eligible, not
                // on every frame.
                if(!areaList[i].advGroup.gameObject.activeSelf)
                {
                    this.areaList[i].advGroup.gameObject.SetActive(true);

                    this.areaList[i].cheeze.SetAnimation();                    
                }

                this.areaList[i].transform.SetParent(AreaManager.instance.areaFront);
                this.areaList[i].cheeze.spine.GetComponent<Renderer>().sortingOrder = 15;

                this.areaList[i].advProduct.text = string.Format(LocalizationManager.GetTermTranslation("lvup_chz_cdescription"), areaList[i].GetProductAmount(0).ToUnitString());
            }
            else
            {
                this.areaList[i].advGroup.gameObject.SetActive(false);
                // PickArea always turns an active pick off, through the toggle below three or the
                // active branch at three, and it refreshes the icons and the total.
                if(areaList[i].advPick.activeSelf) PickArea(areaList[i]);

                if(!areaList[i].IsEmpty())
                {
                    this.areaList[i].transform.SetParent(AreaManager.instance.areaBack);
                    this.areaList[i].cheeze.spine.GetComponent<Renderer>().sortingOrder = 1;
                }
            }
        }
    }

    public void PickArea(Area _area)
    {
        MasterAudio.PlaySoundAndForget("btn_touch");
        
        Unit chzAmount = Unit.zero;

        int pickCount = 0;

        // Counts the picks that exist before this tap changes anything.
        for(int i = 0; i < areaList.Length; i++)
        {
            if(areaList[i].advPick.activeSelf)
            {
                pickCount++;
            }
        }

        // Below three picks any area toggles. At three, only an area that is already picked can be
        // turned off, so tapping a fourth area leaves the count at 3.
        if(pickCount < 3)
        {
            _area.advPick.SetActive(!_area.advPick.activeSelf);
        }
        else
        {
            if(_area.advPick.activeSelf)
            {
                _area.advPick.SetActive(!_area.advPick.activeSelf);
            }            
        }

        pickCount = 0;

        // Slots are filled in area-index order, so slot 0 shows the lowest-index pick, not the
        // first one tapped.
        for(int i = 0; i < areaList.Length; i++)
        {
            if(areaList[i].advPick.activeSelf)
            {
                this.chzIcon[pickCount].transform.parent.parent.gameObject.SetActive(true);
                this.chzIcon[pickCount].sprite = areaList[i].cheeze.GetIconImage();

                chzAmount += areaList[i].GetProductAmount(0);

                pickCount++;
            }
        }

        // Hides the slots past the last pick; with two picks, only slot 2 is hidden.
        for(int i = pickCount; i < 3; i++)
        {
            this.chzIcon[i].transform.parent.parent.gameObject.SetActive(false);
        }

        pdText.text = string.Format(LocalizationManager.GetTermTranslation("adventure_setup_status"), chzAmount.ToUnitString(), SeedManager.instance.GetProductAmount(0).ToUnitString());
    }

    public void ButtonCallback()
    {
        // Clearing first means the adventure holds only the areas picked in this call.
        this.adventure.areaList.Clear();

        for(int i = 0; i < areaList.Length; i++)
        {
            if(areaList[i].advPick.activeSelf)
            {
                // The area is looked up by the same index i that is used in the cached list.
                AreaManager.instance.GetArea(i).cheeze.SendAdventure();
        
                this.adventure.areaList.Add(AreaManager.instance.GetArea(i));
            }
        }

        // With no picks, the adventure's state and the menu are left as they were, though its list
        // is now empty.
        if(this.adventure.areaList.Count > 0)
        {
            this.adventure.SetState(AdventureManager.Adventure.STATE.ING);

            AdventureManager.instance.menuAdventure.Show(adventure);
        }        
    }
}

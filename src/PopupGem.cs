/*
 * Asks the player to confirm a gem spend, or reports a gem shortage, using separate iOS and
 * Android layouts. MoreGem shows how many gems are missing and offers the gem shop. ConsumeGem
 * asks for confirmation of a spend. ButtonCallback runs the stored callback on yes, then either
 * opens the shop or deducts the gems, and always closes the popup. Native ads are shown only in
 * the Android layouts, and every answer hides them.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class PopupGem : MonoBehaviour {
    public delegate void CallbackFunc();
    
	private enum TYPE { MORE_GEM, CONSUME_GEM }

    public GameObject iosPanel;
    public Text descText_iOS;
    
    public Text costText_iOS;
    public Image gemIcon_iOS;
    
    public Text positiveText_iOS;
    public Text negativeText_iOS;

    public GameObject aosPanel;
    public Text descText_AOS;
    
    public Text costText_AOS;
    public Image gemIcon_AOS;
    
    public Text positiveText_AOS;
    public Text negativeText_AOS;
    
    protected CallbackFunc func;
    private TYPE type;
    private int gemAmount;

    public void MoreGem(int _gemAmount, CallbackFunc _func = null)
    {
        type = TYPE.MORE_GEM;
        gameObject.SetActive(true);
        
        this.func = _func;
        this.gemAmount = _gemAmount;

        // Only Android gets the Android panel; every other platform, including the editor, gets
        // the iOS panel.
        if (Application.platform == RuntimePlatform.Android)
        {
            aosPanel.SetActive(true);
            iosPanel.SetActive(false);

            // Shortage mode hides the gem icon and shows the cost line; ConsumeGem reverses both.
            this.gemIcon_AOS.gameObject.SetActive(false);
            this.descText_AOS.text = LocalizationManager.GetTermTranslation("popup_shortagegem_title");

            this.costText_AOS.transform.parent.gameObject.SetActive(true);
            // The deficit is the requested amount minus the current balance: asking for 50 with 12
            // held shows 38.
            this.costText_AOS.text = string.Format(LocalizationManager.GetTermTranslation("popup_shortagegem_description"), gemAmount - SeedManager.instance.GetGemAmount());
            
            this.positiveText_AOS.text = LocalizationManager.GetTermTranslation("popup_shortagegem_yes");
            this.negativeText_AOS.text = LocalizationManager.GetTermTranslation("popup_btn_ok");

			AdController.instance.ShowNativeAd();
        }
        else
        {
            aosPanel.SetActive(false);
            iosPanel.SetActive(true);

            this.gemIcon_iOS.gameObject.SetActive(false);
            this.descText_iOS.text = LocalizationManager.GetTermTranslation("popup_shortagegem_title");

            this.costText_iOS.transform.parent.gameObject.SetActive(true);
            this.costText_iOS.text = string.Format(LocalizationManager.GetTermTranslation("popup_shortagegem_description"), gemAmount - SeedManager.instance.GetGemAmount());
            
            this.positiveText_iOS.text = LocalizationManager.GetTermTranslation("popup_shortagegem_yes");
            this.negativeText_iOS.text = LocalizationManager.GetTermTranslation("popup_btn_ok");
        }
    }

    public void ConsumeGem(int _gemAmount, CallbackFunc _func)
    {
        type = TYPE.CONSUME_GEM;
        gameObject.SetActive(true);

        this.func = _func;
        this.gemAmount = _gemAmount;

        if (Application.platform == RuntimePlatform.Android)
        {
            this.iosPanel.SetActive(false);
            this.aosPanel.SetActive(true);

            this.gemIcon_AOS.gameObject.SetActive(true);
            this.descText_AOS.text = LocalizationManager.GetTermTranslation("popup_gemspent_title");

            this.costText_AOS.transform.parent.gameObject.SetActive(false);
            
            // The confirm button shows the price itself, for example 50.
            this.positiveText_AOS.text = string.Format("{0}", gemAmount);
            this.negativeText_AOS.text = LocalizationManager.GetTermTranslation("popup_btn_no");


			AdController.instance.ShowNativeAd();
		}
		else
        {
            this.aosPanel.SetActive(false);
            this.iosPanel.SetActive(true);

            this.gemIcon_iOS.gameObject.SetActive(true);
            this.descText_iOS.text = LocalizationManager.GetTermTranslation("popup_gemspent_title");

            this.costText_iOS.transform.parent.gameObject.SetActive(false);
            
            this.positiveText_iOS.text = string.Format("{0}", gemAmount);
            this.negativeText_iOS.text = LocalizationManager.GetTermTranslation("popup_btn_no");
        }
    }

    public void ButtonCallback(bool isYes)
    {
		AdController.instance.HideNativeAd();
		if (isYes)
        {
            if (func != null)
            {
                // Runs before ConsumeGem, so a callback such as PetModeStatus.ActiveChangeName
                // acts before the gems leave the balance.
                func();
            }

            switch (type)
            {
			case TYPE.MORE_GEM:
			    // A yes on the shortage popup opens the gem shop.
			    PopupManager.instance.popupGemShop.SetActive(true);
                break;
			case TYPE.CONSUME_GEM:
                SeedManager.instance.ConsumeGem(gemAmount);
                break;
			}
        }

        gameObject.SetActive(false);
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape declines, so neither the callback nor the deduction runs.
            ButtonCallback(false);
        }
    }
}

/*
 * Asks the player to confirm a coin spend, or reports a coin shortage, with one popup that has two
 * button layouts. MoreCoin and ConsumeCoin store the amount, callback and mode. ButtonCallback
 * runs the callback on yes and deducts the coins through SeedManager only in consume mode. Escape
 * counts as no.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class PopupCoin : MonoBehaviour {
    public delegate void CallbackFunc();

	private enum TYPE { MORE_COIN, CONSUME_COIN }
    public Text descText;
    
    public Text costText;
    public Image coinIcon;
    
    public Text btnCoinText;

    public GameObject oneBtnPanel;
    public GameObject twoBtnPanel;
    
    protected CallbackFunc func;
    private TYPE type;
    private int coinAmount;

    public void MoreCoin(int _coinAmount, CallbackFunc _func = null)
    {
        type = TYPE.MORE_COIN;
        gameObject.SetActive(true);
        
        this.func = _func;
        this.coinAmount = _coinAmount;

        this.coinIcon.gameObject.SetActive(true);
        
        this.descText.text = LocalizationManager.GetTermTranslation("pub_popup_coinshortage_title");
        this.costText.transform.parent.gameObject.SetActive(true);
        // Shows the deficit: a cost of 500 with 320 coins held displays 180.
        this.costText.text = string.Format(LocalizationManager.GetTermTranslation("popup_shortagegem_description"), (coinAmount - SeedManager.instance.GetCoinAmount()));
        
        this.btnCoinText.text = LocalizationManager.GetTermTranslation("popup_btn_ok");
        this.oneBtnPanel.SetActive(true);
        this.twoBtnPanel.SetActive(false);
    }

    public void ConsumeCoin(int _coinAmount, CallbackFunc _func)
    {
        type = TYPE.CONSUME_COIN;
        gameObject.SetActive(true);

        this.func = _func;
        this.coinAmount = _coinAmount;

        this.coinIcon.gameObject.SetActive(false);
        
        this.descText.text = LocalizationManager.GetTermTranslation("pub_popup_coinspent_title");
        this.costText.transform.parent.gameObject.SetActive(false);
        
        this.btnCoinText.text =string.Format("{0}", coinAmount);
        this.oneBtnPanel.SetActive(false);
        this.twoBtnPanel.SetActive(true);
    }

    public void ButtonCallback(bool isYes)
    {
		AdController.instance.HideNativeAd();
		if (isYes)
        {
            if (func != null)
            {
                // The callback runs before the deduction below, so it still sees the balance from
                // before the spend.
                func();
            }

            switch (type)
            {
			case TYPE.MORE_COIN:

                // A shortage only closes the popup, after running the optional callback.
                break;
			case TYPE.CONSUME_COIN:
                SeedManager.instance.ConsumeCoin(coinAmount);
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

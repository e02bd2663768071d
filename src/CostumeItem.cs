/*
 * Drives one row of the item shop list for a single part and code. SetItem fills in the price and
 * the currency icon. Validate decides which of the buy, empty, equip and in-use buttons shows, and
 * sets the localized name and bonus text. Preview, Buy and Equip are the button handlers. Buying
 * goes through the gem or coin popup, which is handed Purchased as its callback; Purchased records
 * the item for the character shown in the pub area. Preview and Purchased both end by asking the
 * parent panel to validate, and Equip reaches that through Preview.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using I2.Loc;
using TapjoyUnity;

public class CostumeItem : MonoBehaviour {
	
	public CostumePanel parentPanel;
	
	public string itemPart;
	public int itemCode;
	public Image itemIcon;
	
	public Text itemName;
	public Text itemEffect;
	
	public GameObject coinIcon;
	public GameObject gemIcon;
	public Text costText;
	
	public GameObject itemCheck;
	public GameObject emptyBtn;
	public GameObject buyBtn;
	public GameObject equipBtn;
	public GameObject ingBtn;
	
	/// <summary>
	/// Shows the coin icon for regular items and the gem icon for premium ones, with the price
	/// written as plain text.
	/// </summary>
	public void SetItem(string part, int code)
	{
		itemPart = part;
		itemCode = code;
		
		bool isPremium = ItemManager.instance.IsPremium(itemPart, itemCode);
		
		coinIcon.SetActive(!isPremium);
		gemIcon.SetActive(isPremium);
		costText.text = ItemManager.instance.ItemPrice(itemPart, itemCode).ToString();
	}
	
	public void Preview()
	{
		UIController.instance.pubArea.SetItem(itemPart, itemCode);
		parentPanel.Validate();
	}
	
	/// <summary>
	/// Compares the balance of the matching currency with the item's price first. When the balance
	/// is short, the popup is asked for more of that currency using the full price. Otherwise the
	/// spend is handed to the popup with Purchased as the callback to run.
	/// </summary>
	public void Buy()
	{
		if(ItemManager.instance.IsPremium(itemPart, itemCode))
		{
			if(SeedManager.instance.GetGemAmount() < ItemManager.instance.ItemPrice(itemPart, itemCode))
			{
				PopupManager.instance.popupGem.MoreGem(ItemManager.instance.ItemPrice(itemPart, itemCode));
			}
			else
			{
				PopupManager.instance.popupGem.ConsumeGem(ItemManager.instance.ItemPrice(itemPart, itemCode), Purchased);
			}
		}
		else
		{
			if(SeedManager.instance.GetCoinAmount() < ItemManager.instance.ItemPrice(itemPart, itemCode))
			{
				PopupManager.instance.popupCoin.MoreCoin(ItemManager.instance.ItemPrice(itemPart, itemCode));
			}
			else
			{
				PopupManager.instance.popupCoin.ConsumeCoin(ItemManager.instance.ItemPrice(itemPart, itemCode), Purchased);
			}
		}
	}
	
	public void Purchased()
	{
		MasterAudio.PlaySoundAndForget("cashier");
		Tapjoy.TrackEvent("pub", "buy_item", itemPart, itemCode.ToString());

		// The item is granted to the character index currently shown in the pub area, not to a
		// fixed one.
		ItemManager.instance.BuyItem(UIController.instance.pubArea.area.chzIndex, itemPart, itemCode);
		parentPanel.Validate();
	}
	
	public void Equip()
	{
		// Writes the code into the field of the pub area's character that matches the part. A part
		// outside these five cases changes no field, but the data is still marked stale and the
		// preview still refreshes.
		switch(itemPart)
		{
		case "costume":
			UIController.instance.pubArea.area.cheeze.costume = itemCode;
			break;
		case "nametag":
			UIController.instance.pubArea.area.cheeze.nametag = itemCode;
			break;
		case "house":
			UIController.instance.pubArea.area.cheeze.house = itemCode;
			break;
		case "floor":
			UIController.instance.pubArea.area.cheeze.floor = itemCode;
			break;
		case "deco":
			UIController.instance.pubArea.area.cheeze.deco = itemCode;
			break;
		}
		UIController.instance.pubArea.area.isValidData = false;
		Preview();
	}
	
	public void Validate()
	{
		int chzIndex = UIController.instance.pubArea.area.chzIndex;
		
		if(ItemManager.instance.HasItem(chzIndex, itemPart, itemCode))
		{
			buyBtn.SetActive(false);
			emptyBtn.SetActive(false);
			
			switch(itemPart)
			{
			case "costume":
				ingBtn.SetActive(CheezeManager.instance.GetCheeze(chzIndex).costume == itemCode);
				break;
			case "nametag":
				ingBtn.SetActive(CheezeManager.instance.GetCheeze(chzIndex).nametag == itemCode);
				break;
			case "house":
				ingBtn.SetActive(CheezeManager.instance.GetCheeze(chzIndex).house == itemCode);
				break;
			case "floor":
				ingBtn.SetActive(CheezeManager.instance.GetCheeze(chzIndex).floor == itemCode);
				break;
			case "deco":
				ingBtn.SetActive(CheezeManager.instance.GetCheeze(chzIndex).deco == itemCode);
				break;
			}

			// Reads ingBtn after the switch has set it, so the equip button shows exactly when an
			// owned item is not the one in use.
			equipBtn.SetActive(!ingBtn.activeSelf);
		}
		else
		{
			ingBtn.SetActive(false);
			equipBtn.SetActive(false);
			
			// When not owned, code 1 of every part except costume shows the empty button instead
			// of a buy button.
			if(!itemPart.Equals("costume") && itemCode == 1)
			{
				emptyBtn.SetActive(true);
				buyBtn.SetActive(false);
			}
			else
			{
				emptyBtn.SetActive(false);
				buyBtn.SetActive(true);
			}
		}
		
		// The check mark follows what the pub area has in its equipItem entry for this part, not
		// what is owned or in use.
		itemCheck.SetActive(UIController.instance.pubArea.equipItem[itemPart] == itemCode);
		
		if(ItemManager.instance.IsUnique(itemPart,itemCode))
		{
			// Unique items use a key prefixed by the character's name. Codes are padded to three
			// digits, so costume 7 gives costume_007_name.
			itemName.text = ScriptLocalization.Get(string.Format("{0}_{1}_{2:D3}_name", UIController.instance.pubArea.area.cheeze.name,itemPart, itemCode));
		}
		else
		{
			itemName.text = ScriptLocalization.Get(string.Format("{0}_{1:D3}_name", itemPart, itemCode));
		}
	
		Google2u.ItemDataRow r = Google2u.ItemData.Instance.GetRow(string.Format("{0}_{1:D3}", itemPart, itemCode));
		// Only a positive bonus is shown, formatted into the item_effect text; otherwise the
		// effect line is cleared.
		if(r._Bonus > 0)
		{
			itemEffect.text = string.Format(ScriptLocalization.Get("item_effect"), r._Bonus);
		}
		else
		{
			itemEffect.text = string.Empty;
		}
	}
	
	public Sprite GetItemImage()
	{ 
		Sprite spr = UIController.instance.pubArea.area.GetItemSprite(itemPart, itemCode);
		if(spr == null)
		{
			// A missing sprite is only logged, and the null is still returned to the caller.
			Debug.Log(string.Format("null : {0}/{0}_{1}_{2:D3}", UIController.instance.pubArea.area.cheeze.name, itemPart, itemCode));
		}
		return spr;
	}
}

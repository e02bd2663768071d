/*
 * Builds a tabbed panel of item slots in five categories (costume, nametag, floor, deco, house)
 * and keeps their icons and states current. Awake loads a shared sprite cache once, then
 * instantiates a CostumeItem prefab per slot under its category's panel, with this panel as parent
 * and a 1-based id. OnEnable shows the pub area, refreshes and validates slots, opens the tutorial
 * and resets the tabs. Awake must run before OnEnable or ChangeArea, since both index the lists it
 * fills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CostumePanel : MonoBehaviour {

	public Transform costumePanel;
	private List<CostumeItem> costumeList;

	public Transform nametagPanel;
	private List<CostumeItem> nametagList;

	public Transform floorPanel;
	private List<CostumeItem> floorList;

	public Transform decoPanel;
	private List<CostumeItem> decoList;

	public Transform housePanel;
	private List<CostumeItem> houseList;

	public Toggle[] btnToggle;

	/// <summary>
	/// Initialize Costume Items
	/// </summary>
	private static Dictionary<string, Sprite> costumeSprites = null;
	void Awake () {
		// The sprite cache is static, so the first panel to wake fills it and later ones reuse it;
		// when two sprites share a name, the first loaded is kept.
		if (costumeSprites == null) {
			costumeSprites = new Dictionary<string, Sprite> ();
			string loadPath = "chz_default/shareCostumeIcon";
			Sprite[] sps = Resources.LoadAll<Sprite> (loadPath);
			foreach (Sprite sp in sps) {
				if (!costumeSprites.ContainsKey (sp.name)) {
					costumeSprites.Add (sp.name, sp);
				}
			}
		}
		costumeList = new List<CostumeItem> ();
		// Five costume slots with ids 1 to 5; the key pads the id to three digits, so i = 0 looks
		// up "costume_001", and a slot with no matching sprite gets no icon.
		for(int i = 0; i < 5; i++)
		{
			GameObject go = (GameObject)GameObject.Instantiate (Resources.Load("CostumeItem"));
			RectTransform rt = go.GetComponent<RectTransform> ();
			rt.SetParent (costumePanel, false);
			costumeList.Add (go.GetComponent<CostumeItem> ());
			costumeList [i].parentPanel = this;
			costumeList [i].SetItem ("costume", i + 1);
			if(costumeSprites.ContainsKey(string.Format("costume_{0:D3}",i+1)))
			{
				costumeList[i].itemIcon.sprite = costumeSprites[string.Format("costume_{0:D3}",i+1)];
			}
			else
			{
				costumeList[i].itemIcon.sprite = null;
			}
		}

		nametagList = new List<CostumeItem> ();
		// The other categories take four slots each and ask the pub area for icons instead of the
		// cache, so the pub area must be reachable when Awake runs.
		for(int i = 0; i < 4; i++)
		{
			GameObject go = (GameObject)GameObject.Instantiate (Resources.Load("CostumeItem"));
			RectTransform rt = go.GetComponent<RectTransform> ();
			rt.SetParent (nametagPanel, false);
			nametagList.Add (go.GetComponent<CostumeItem> ());
			nametagList [i].parentPanel = this;
			nametagList [i].SetItem ("nametag", i + 1);
			nametagList [i].itemIcon.sprite = UIController.instance.pubArea.area.GetItemSprite("nametag", i+1);
		}

		floorList = new List<CostumeItem> ();
		for(int i = 0; i < 4; i++)
		{
			GameObject go = (GameObject)GameObject.Instantiate (Resources.Load("CostumeItem"));
			RectTransform rt = go.GetComponent<RectTransform> ();
			rt.SetParent (floorPanel, false);
			floorList.Add (go.GetComponent<CostumeItem> ());
			floorList [i].parentPanel = this;
			floorList [i].SetItem ("floor", i + 1);
			floorList [i].itemIcon.sprite = UIController.instance.pubArea.area.GetItemSprite("floor", i+1);
		}

		decoList = new List<CostumeItem> ();
		for(int i = 0; i < 4; i++)
		{
			GameObject go = (GameObject)GameObject.Instantiate (Resources.Load("CostumeItem"));
			RectTransform rt = go.GetComponent<RectTransform> ();
			rt.SetParent (decoPanel, false);
			decoList.Add (go.GetComponent<CostumeItem> ());
			decoList [i].parentPanel = this;
			decoList [i].SetItem ("deco", i + 1);
			decoList [i].itemIcon.sprite = UIController.instance.pubArea.area.GetItemSprite("deco", i+1);
		}

		houseList = new List<CostumeItem> ();
		for(int i = 0; i < 4; i++)
		{
			GameObject go = (GameObject)GameObject.Instantiate (Resources.Load("CostumeItem"));
			RectTransform rt = go.GetComponent<RectTransform> ();
			rt.SetParent (housePanel, false);
			houseList.Add (go.GetComponent<CostumeItem> ());
			houseList [i].parentPanel = this;
			houseList [i].SetItem ("house", i + 1);
			houseList [i].itemIcon.sprite = UIController.instance.pubArea.area.GetItemSprite("house", i+1);
		}
	}


	void OnEnable () {
		UIController.instance.pubArea.gameObject.SetActive (true);
		ChangeArea ();
		// tutorial
		TutorialManager.instance.ViewTutorial (TutorialManager.TYPE.PUB_COSTUME);
		// Only the first toggle is turned on; SelectTap then copies each toggle's state into its
		// animator.
		for (int i = 0; i < btnToggle.Length; ++i) {
			btnToggle [i].isOn = (i == 0);
		}
		SelectTap ();
	}
	void OnDisable () {
		// Hides the pub area shown by OnEnable, so it is visible only while this panel is.
		UIController.instance.pubArea.gameObject.SetActive (false);
	}

	/// <summary>
	/// Validate all popup's interact
	/// </summary>
	public void Validate()
	{
		// base character + items
		for (int i = 0; i < costumeList.Count; i++) {
			costumeList[i].Validate ();
		}

		for (int i = 0; i < nametagList.Count; i++) {
			nametagList[i].Validate ();
		}

		for (int i = 0; i < floorList.Count; i++) {
			floorList[i].Validate ();
		}

		for (int i = 0; i < decoList.Count; i++) {
			decoList[i].Validate ();
		}

		for (int i = 0; i < houseList.Count; i++) {
			houseList[i].Validate ();
		}
	}

	/// <summary>
	/// Changes the area.
	/// </summary>
	public void ChangeArea()
	{
		// Only costume slots 1 and 5 and the first slot of each other category are re-imaged here;
		// the rest keep their Awake icons. The fixed indexes rely on the list sizes from Awake.
		costumeList[0].itemIcon.sprite = costumeList[0].GetItemImage();
		costumeList[4].itemIcon.sprite = costumeList[4].GetItemImage();
		nametagList[0].itemIcon.sprite = nametagList[0].GetItemImage();
		floorList[0].itemIcon.sprite = floorList[0].GetItemImage();
		decoList[0].itemIcon.sprite = decoList[0].GetItemImage();
		houseList[0].itemIcon.sprite = houseList[0].GetItemImage();
		Validate ();
	}

	public void SelectTap() {
		for (int i = 0; i < btnToggle.Length; ++i) {
			// Call again after a toggle changes so each "Selected" flag follows its isOn value.
			btnToggle [i].animator.SetBool ("Selected", btnToggle [i].isOn);
		}
	}
}

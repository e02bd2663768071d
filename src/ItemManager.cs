using UnityEngine;
using System.Collections.Generic;

public class ItemManager : MonoBehaviour {
    static ItemManager _instance;
    public static ItemManager instance {
        get {
            if (!_instance) {
                _instance = FindObjectOfType<ItemManager>();
                _instance.Init();
            }
            return _instance;
        }
    }

    struct Item {
        public int[] costume;
        public int[] nametag;
        public int[] house;
        public int[] floor;
        public int[] deco;

        public Item(string parse) {
            costume = new int[5];
            nametag = new int[4];
            house = new int[4];
            floor = new int[4];
            deco = new int[4];

            if(parse != null && parse.Length > 0) {
                string[] data = parse.Split('@');
                if(data.Length > 0) {
                    string[] list = data[0].Split('#');
                    for(int i = 0; i < list.Length; i++) {
                        int.TryParse(list[i], out costume[i]);
                    }
                }
                if(data.Length > 1) {
                    string[] list = data[1].Split('#');
                    for(int i = 0; i < list.Length; i++) {
                        int.TryParse(list[i], out nametag[i]);
                    }
                }
                if(data.Length > 2) {
                    string[] list = data[2].Split('#');
                    for(int i = 0; i < list.Length; i++) {
                        int.TryParse(list[i], out house[i]);
                    }
                }
                if(data.Length > 3) {
                    string[] list = data[3].Split('#');
                    for(int i = 0; i < list.Length; i++) {
                        int.TryParse(list[i], out floor[i]);
                    }
                }
                if(data.Length > 4) {
                    string[] list = data[4].Split('#');
                    for(int i = 0; i < list.Length; i++) {
                        int.TryParse(list[i], out deco[i]);
                    }
                }
            }

            costume[0] = 1;
        }

        public string StringData() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for(int i = 0; i < costume.Length; i++) {
                sb.Append(costume[i]);
                if(i < costume.Length - 1) {
                    sb.Append('#');
                } else {
                    sb.Append('@');
                }
            }
            for(int i = 0; i < nametag.Length; i++) {
                sb.Append(nametag[i]);
                if(i < nametag.Length - 1) {
                    sb.Append('#');
                } else {
                    sb.Append('@');
                }
            }
            for(int i = 0; i < house.Length; i++) {
                sb.Append(house[i]);
                if(i < house.Length - 1) {
                    sb.Append('#');
                } else {
                    sb.Append('@');
                }
            }
            for(int i = 0; i < floor.Length; i++) {
                sb.Append(floor[i]);
                if(i < floor.Length - 1) {
                    sb.Append('#');
                } else {
                    sb.Append('@');
                }
            }
            for(int i = 0; i < deco.Length; i++) {
                sb.Append(deco[i]);
                if(i < deco.Length - 1) {
                    sb.Append('#');
                }
            }

            return sb.ToString();
        }
    }

    Item[] chzItem;

    static Dictionary<string, int> PARTS_A;

    static Dictionary<string, int> PARTS_B;

    void Init() {
        chzItem = new Item[CheezeManager.instance.GetList().Length];
        for(int i = 0; i < chzItem.Length; i++) chzItem[i] = new Item("");
    }

    public bool HasItem(int chzIndex, string item, int itemCode) {
        switch(item) {
            case "costume":
                return (chzItem[chzIndex].costume[itemCode - 1] == 1);
            case "nametag":
                return (chzItem[chzIndex].nametag[itemCode - 1] == 1);
            case "house":
                return (chzItem[chzIndex].house[itemCode - 1] == 1);
            case "floor":
                return (chzItem[chzIndex].floor[itemCode - 1] == 1);
            case "deco":
                return (chzItem[chzIndex].deco[itemCode - 1] == 1);
        }
        return false;
    }

    public void BuyItem(int chzIndex, string item, int itemCode) {
        switch(item) {
            case "costume":
                chzItem[chzIndex].costume[itemCode - 1] = 1;
                break;
            case "nametag":
                chzItem[chzIndex].nametag[itemCode - 1] = 1;
                break;
            case "house":
                chzItem[chzIndex].house[itemCode - 1] = 1;
                break;
            case "floor":
                chzItem[chzIndex].floor[itemCode - 1] = 1;
                break;
            case "deco":
                chzItem[chzIndex].deco[itemCode - 1] = 1;
                break;
        }
    }

    public bool IsUnique(string part, int itemCode) {
        Google2u.ItemDataRow row = Google2u.ItemData.Instance.GetRow(string.Format("{0}_{1:D3}", part, itemCode));
        return row._IsUnique;
    }

    public int ItemPrice(string part, int itemCode) {
        Google2u.ItemDataRow row = Google2u.ItemData.Instance.GetRow(string.Format("{0}_{1:D3}", part, itemCode));
        return row._Price;
    }

    public bool IsPremium(string part, int itemCode) {
        Google2u.ItemDataRow row = Google2u.ItemData.Instance.GetRow(string.Format("{0}_{1:D3}", part, itemCode));
        return row._IsPremium;
    }

    public void SetBackupData(string[] data) {
        SecurePlayerPrefs.SetStringArray("item", data);
    }
    
    public string[] GetBackUpData() {
        string[] backup = new string[chzItem.Length];
        for(int i = 0; i < chzItem.Length; i++) {
            backup[i] = chzItem[i].StringData();
        }
        return backup;
    }
	
    public void SaveData() {
        SecurePlayerPrefs.SetStringArray("item", GetBackUpData());
    }
    
    public void LoadData() {
        if(SecurePlayerPrefs.HasKey("item")) {
            string[] data = SecurePlayerPrefs.GetStringArray("item");

            if(data != null && data.Length > 0) {
                for(int i = 0; i < chzItem.Length; i++) {
                    if(i < data.Length) {
                        chzItem[i] = new Item(data[i]);
                    } else {
                        chzItem[i] = new Item("");
                    }
                    Cheeze cheeze = CheezeManager.instance.GetCheeze(i);
                    if(cheeze.costume > 0)
                        chzItem[i].costume[cheeze.costume - 1] = 1;
                    if(cheeze.nametag > 0)
                        chzItem[i].nametag[cheeze.nametag - 1] = 1;
                    if(cheeze.house > 0)
                        chzItem[i].house[cheeze.house - 1] = 1;
                    if(cheeze.floor > 0)
                        chzItem[i].floor[cheeze.floor - 1] = 1;
                    if(cheeze.deco > 0)
                        chzItem[i].deco[cheeze.deco - 1] = 1;
                }
            }
        } else {
            for(int i = 0; i < chzItem.Length; i++) {
                chzItem[i] = new Item("");

                Cheeze cheeze = CheezeManager.instance.GetCheeze(i);
                if(cheeze.costume > 0)
                    chzItem[i].costume[0] = 1;
                if(cheeze.nametag > 0)
                    chzItem[i].nametag[0] = 1;
                if(cheeze.house > 0)
                    chzItem[i].house[0] = 1;
                if(cheeze.floor > 0)
                    chzItem[i].floor[0] = 1;
                if(cheeze.deco > 0)
                    chzItem[i].deco[0] = 1;
            }
        }
    }
}

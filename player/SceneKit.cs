// The scene builder's tools: objects, components and one generic step that fills the serialized fields of
// plain UI types with a child named after the field, as the original scenes and prefabs held them. What the
// generic step needs to know beyond the field's type (array sizes, which fields sit inside which panel, which
// objects start inactive, which texts sit in a box that the code toggles) is data in the tables below.
using System;
using System.Collections.Generic;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
    static class Kit
    {
        // Array sizes the code indexes (inventory.md 7.3); key "Class.field".
        static readonly Dictionary<string, int> Sizes = new Dictionary<string, int>
        {
            ["UIController.bonusStack"] = 1, ["UIController.bonusLabel"] = 3, ["MenuController.menuBtn"] = 4,
            ["MenuAdventurePick.chzIcon"] = 3, ["MenuAdventureIng.advIcons"] = 9, ["MenuAdventureIng.background"] = 2,
            ["MenuAdventureIng.chzSpine"] = 3, ["MenuAdventureIng.ingPosition"] = 3, ["MenuAdventureIng.endPosition"] = 3,
            ["MenuAdventureIng.chzSeed"] = 4, ["MenuAdventureIng.feverChzEffect"] = 4, ["MenuAdventureIng.buffText"] = 3,
            ["MenuAdventureResult.background"] = 2, ["MenuAdventureResult.chzPosition"] = 3,
            ["MenuAdventureResult.chzSpine"] = 3, ["MenuAdventureResult.bonusText"] = 2, ["MenuAdventureResult.boxLine"] = 3,
            ["PetModeCare.careButtons"] = 4, ["PetModeCare.carePointer"] = 4, ["PetModeStatus.items"] = 4,
            ["PopupAdBonus.boxButton"] = 3, ["PopupAdBonus.boxText"] = 3, ["PopupAdBonus.rewardCount"] = 5,
            ["MenuShop.iapTitle"] = 6, ["MenuShop.iapBonus"] = 6, ["MenuShop.iapText"] = 6, ["CostumePanel.btnToggle"] = 5,
            ["Minigame_02.itemSprite"] = 3, ["Minigame_02.arrowArray"] = 3, ["Minigame_02.effectArray"] = 3,
            ["AreaManager.lineLock"] = 2,
        };

        // Fields whose object sits inside a panel: "Class.container" -> the fields under it. The container is
        // the object of a field of that name, or else a child of that name.
        static readonly Dictionary<string, string> Nest = new Dictionary<string, string>
        {
            ["TitleLoading.abusePopup"] = "timeText",
            ["Console.window"] = "displayLog scroll",
            ["Area.canvas"] = "nameText heartGroup talkGroup advGroup",
            ["Area.heartGroup"] = "heartSlider",
            ["Area.talkGroup"] = "talkText talkInput talkTail",
            ["Area.advGroup"] = "advPick advItem advProduct",
            ["PubArea.canvas"] = "nameText talkGroup",
            ["PubArea.talkGroup"] = "talkText talkTail",
            ["UIController.upperBar"] = "gemText seedText totalProduct bonusStack bonusLabel googleAchieve",
            ["UIController.pubPanel"] = "ticketText ticketTimerText coinText pubAreaName",
            ["UIController.petModePanel"] = "petModeTitle prevAreaBtn nextAreaBtn",
            ["PopupGetCheeze.bigPanel"] = "titleText beforePanel afterPanel bigPButton cheezeView shareUI shareShot shareBonus",
            ["PopupGetCheeze.beforePanel"] = "bigCostText bigBeforeDescText",
            ["PopupGetCheeze.afterPanel"] = "bigAfterDescText",
            ["PopupGetCheeze.smallPanel"] = "inputPanel informPanel smallPText smallNText",
            ["PopupGetCheeze.inputPanel"] = "inputField smallInputDescText",
            ["PopupGetCheeze.informPanel"] = "smallInformDescText",
            ["PopupQuest.twoBtnPanel"] = "pBtnText nBtnText",
            ["PopupAdBonus.choicePanel"] = "boxButton boxText",
            ["PopupAdBonus.rewardPanel"] = "gemText bonusDesc adbonusTitle adbonusDesc rewardCount oneBtnPanel twoBtnPanel",
            ["PopupGem.aosPanel"] = "descText_AOS costText_AOS gemIcon_AOS positiveText_AOS negativeText_AOS",
            ["PopupGem.iosPanel"] = "descText_iOS costText_iOS gemIcon_iOS positiveText_iOS negativeText_iOS",
            ["PopupCoin.twoBtnPanel"] = "btnCoinText",
            ["PopupLineOpen.morePanel"] = "moreChzLabel",
            ["MenuCollection.detailPanel"] = "detailTitle detailView detailDesc shareUI shareShot",
            ["MenuCollection.shareUI"] = "shareBonus",
            ["MinigameController.minigamePanel"] = "playPanel readyPanel pausePanel clearPanel",
            ["MinigameController.playPanel"] = "playScoreSlider playTimeText playTipText",
            ["MinigameController.readyPanel"] = "readyCountText",
            ["MinigameController.clearPanel"] = "clearCanvas",
            ["MinigameController.clearCanvas"] = "clearRewardText clearDescText clearTwiceBtn",
            ["ShareScript.fieldShare"] = "fieldShareUI fieldShareShot",
            ["ShareScript.petShare"] = "petShareUI petShareEmote petSharePrev petShareNext petShareShot petShareBG petSharePet petShareField",
            ["ShareScript.pubShare"] = "pubShareUI pubShareShot pubShareLogoS pubShareLogoL",
        };

        // Fields whose box (the parent the code toggles through transform.parent) must be their own: levels.
        static readonly Dictionary<string, int> Boxes = new Dictionary<string, int>
        {
            ["TitleLoading.loadErrorText"] = 1, ["PopupCoin.costText"] = 1, ["PopupGem.costText_AOS"] = 1,
            ["PopupGem.costText_iOS"] = 1, ["MenuShopPanel.seedText"] = 1, ["MenuAdventureIng.buffText"] = 1,
            ["MenuAdventurePick.chzIcon"] = 2, ["MenuAdventureResult.bonusText"] = 2, ["MenuCollection.shareBonus"] = 1,
        };

        // Objects (or, for boxed fields, their outer box) that start inactive; the code shows them.
        static readonly HashSet<string> Hidden = new HashSet<string>
        {
            "TitleLoading.abusePopup", "TitleLoading.loadErrorText", "TutorialManager.touchGuard",
            "Area.talkGroup", "Area.advGroup", "Area.advPick", "PubArea.talkGroup",
            "Navigation.questButton", "Navigation.rewardButton", "Navigation.careButton", "Navigation.pubButton",
            "MenuController.page", "MenuController.unfoldBtn", "MenuCollection.detailPanel",
            "MenuCollection.artifactContentPanel", "MinigameController.minigamePanel", "ShareScript.fieldShare",
            "ShareScript.petShare", "ShareScript.pubShare", "Minigame_02.arrowArray", "Minigame_02.effect",
            "MenuAdventureIng.buffText", "MenuAdventurePick.chzIcon", "MenuCollectionChz.newBadge",
        };

        static readonly Type[] UiTypes =
        {
            typeof(Text), typeof(Image), typeof(RawImage), typeof(Button), typeof(Toggle), typeof(ToggleGroup),
            typeof(Slider), typeof(InputField), typeof(Scrollbar), typeof(CanvasGroup), typeof(RectTransform),
            typeof(SkeletonGraphic),
        };

        static readonly Type[] WorldTypes =
        {
            typeof(GameObject), typeof(Transform), typeof(Animator), typeof(ParticleSystem), typeof(SpriteRenderer),
            typeof(SkeletonAnimation),
        };

        static readonly Type[] AssetTypes = { typeof(Sprite), typeof(Material), typeof(RuntimeAnimatorController), typeof(Texture) };

        static bool IsPlain(Type t) { return Array.IndexOf(UiTypes, t) >= 0 || Array.IndexOf(WorldTypes, t) >= 0; }
        static bool IsAsset(Type t) { return Array.IndexOf(AssetTypes, t) >= 0; }

        /// <summary>A new object under parent (a scene root when parent is null); ui gives it a RectTransform.</summary>
        public static GameObject Obj(string name, Transform parent = null, bool ui = false, bool active = true)
        {
            var go = new GameObject(name);
            if (ui) go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        /// <summary>A new object under parent carrying T (and what T needs beside it), filled when T is a behaviour.</summary>
        public static T Make<T>(string name, Transform parent, bool active = true, bool fill = true, bool ui = false) where T : Component
        {
            ui = ui || typeof(Graphic).IsAssignableFrom(typeof(T)) || Array.IndexOf(UiTypes, typeof(T)) >= 0 || parent is RectTransform;
            var go = Obj(name, parent, ui);
            T c = (T)Carry(go, typeof(T));
            if (fill && c is MonoBehaviour mb) Fill(mb);
            if (!active) go.SetActive(false);
            return c;
        }

        /// <summary>Adds the component of that type to go with its companions: a Button or Toggle gets its Image
        /// and Animator, a skeleton or particle system its Renderer.</summary>
        public static Component Carry(GameObject go, Type type)
        {
            if (type == typeof(GameObject)) return go.transform;
            if (type == typeof(Transform)) return go.transform;
            if (type == typeof(RectTransform)) return go.AddComponent<RectTransform>();
            if (typeof(Selectable).IsAssignableFrom(type) && go.GetComponent<Image>() == null) go.AddComponent<Image>();
            if ((type == typeof(SkeletonAnimation) || type == typeof(ParticleSystem)) && go.GetComponent<Renderer>() == null)
                go.AddComponent<MeshRenderer>();
            Component c = go.GetComponent(type) ?? go.AddComponent(type);
            if (typeof(Selectable).IsAssignableFrom(type) && go.GetComponent<Animator>() == null) go.AddComponent<Animator>();
            return c;
        }

        static readonly MethodInfo GetGeneric = typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes);

        /// <summary>The object's first component of that type, or null.</summary>
        public static Component GetComponent(this GameObject go, Type type)
        {
            return (Component)GetGeneric.MakeGenericMethod(type).Invoke(go, null);
        }

        /// <summary>The generic step: every serialized field of a plain UI type (or of an art asset) that is still
        /// unset gets a child named after the field carrying that component (or a placeholder asset); arrays get
        /// their size from the table. Fields named in skip and [HideInInspector] fields are left alone.</summary>
        public static void Fill(MonoBehaviour c, params string[] skip)
        {
            string cls = c.GetType().Name;
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                if (Array.IndexOf(skip, f.Name) >= 0) continue;
                FillField(c, cls, f);
            }
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(HideInInspector), false)) list.Add(f);
            return list;
        }

        static void FillField(MonoBehaviour c, string cls, FieldInfo f)
        {
            string key = cls + "." + f.Name;
            Type t = f.FieldType;
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                var old = (Array)f.GetValue(c);
                if (old != null && old.Length > 0 || !IsPlain(e) && !IsAsset(e)) return;
                if (!Sizes.TryGetValue(key, out int n)) throw new InvalidOperationException("no size for " + key);
                Array arr = Array.CreateInstance(e, n);
                for (int i = 0; i < n; i++) arr.SetValue(Element(c, cls, f.Name, e, f.Name + "_" + i), i);
                f.SetValue(c, arr);
            }
            else if (IsPlain(t) || IsAsset(t))
            {
                if (f.GetValue(c) is UnityEngine.Object o && o) return;
                f.SetValue(c, Element(c, cls, f.Name, t, f.Name));
            }
        }

        static object Element(MonoBehaviour c, string cls, string field, Type t, string name)
        {
            if (IsAsset(t)) return Load(t, name);
            string key = cls + "." + field;
            Transform parent = Container(c, cls, field);
            Boxes.TryGetValue(key, out int boxes);
            for (int b = 0; b < boxes; b++) parent = Obj(name + "_box", parent, true).transform;
            bool ui = Array.IndexOf(UiTypes, t) >= 0 || parent is RectTransform && t != typeof(SkeletonAnimation);
            var go = Obj(name, parent, ui);
            Component comp = Carry(go, t);
            if (Hidden.Contains(key))
            {
                GameObject outer = go;
                while (boxes-- > 0) outer = outer.transform.parent.gameObject;
                outer.SetActive(false);
            }
            return t == typeof(GameObject) ? go : (object)comp;
        }

        static object Load(Type t, string name)
        {
            MethodInfo load = typeof(Resources).GetMethod("Load", 1, new[] { typeof(string) }).MakeGenericMethod(t);
            return load.Invoke(null, new object[] { name });
        }

        /// <summary>Where a field's object goes: inside its panel when the table nests it, else under the behaviour.</summary>
        static Transform Container(MonoBehaviour c, string cls, string field)
        {
            foreach (var pair in Nest)
            {
                if (!pair.Key.StartsWith(cls + ".", StringComparison.Ordinal)) continue;
                if (Array.IndexOf(pair.Value.Split(' '), field) < 0) continue;
                string name = pair.Key.Substring(cls.Length + 1);
                FieldInfo holder = c.GetType().GetField(name);
                if (holder != null)
                {
                    FillField(c, cls, holder);
                    object v = holder.GetValue(c);
                    return v is GameObject g ? g.transform : ((Component)v).transform;
                }
                Transform found = c.transform.Find(name);
                return found != null ? found : Obj(name, c.transform, true).transform;
            }
            return c.transform;
        }
    }
}

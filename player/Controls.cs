// The scene's controls: every Button, InputField event and EventTrigger of the game's UI, in the panel, popup or
// world canvas that shows it, with the calls that its persistent onClick (or event) entry holds. `press` reaches a
// target only through a control of these that is shown and interactable. A Toggle is a control of its own: its
// handlers are wired where the scene builds it, or here (the log window's, which run with the toggle's value).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>A control's persistent calls: target (a component, or a GameObject for SetActive), method and
    /// fixed argument (null: none, or the event's own data).</summary>
    public class Control : MonoBehaviour
    {
        [Serializable]
        public class Call
        {
            public UnityEngine.Object target;
            public string method;
            public string argument;
        }

        public List<Call> calls = new List<Call>();
    }

    static class Controls
    {
        // (control, target, method, argument). The control is the path's end: the object that holds it, made a
        // Button where it holds no Selectable (unless it is an EventTrigger, whose method takes the event's data);
        // only its last part is created where missing. The target is a class, found on the control or above it,
        // else in the scene; for SetActive it is an object's path.
        static IEnumerable<(string, string, string, string)> SceneRows()
        {
            // The field: line locks, the pub gate (its lock covers it until the entrance's clip hides the lock),
            // the side buttons, the basket, the share button.
            yield return ("lines/lineLock_0", "GameController", "LineOpen", null);
            yield return ("lines/lineLock_1", "GameController", "LineOpen", null);
            yield return ("lines/pubEntrance", "GameController", "TransPub", null);
            yield return ("pubEntrance/lock", "PopupPubLock", "Show", null);
            yield return ("Navigation/questButton", "Navigation", "QuestNavigate", null);
            yield return ("Navigation/rewardButton", "Navigation", "RewardNavigate", null);
            yield return ("Navigation/careButton", "Navigation", "CareNavigate", null);
            yield return ("Navigation/pubButton", "GameController", "TransPub", null);
            yield return ("pubButton/lock", "PopupPubLock", "Show", null);
            yield return ("Basket/harvestButton", "SeedManager", "CollectSeed", null);
            yield return ("fieldModePanel/shareButton", "ShareScript", "SetShareMode", "true");
            yield return ("upperBar/googleAchieve", "UIController", "ShowAchievement", null);
            yield return ("upperBar/rankButton", "UIController", "ShowRank", null);
            yield return ("upperBar/optionButton", "Popups/PopupOption", "SetActive", "true");

            // Pet mode and its tabs.
            yield return ("petModePanel/zoomOutButton", "UIController", "ZoomOut", null);
            yield return ("petModePanel/prevAreaBtn", "GameController", "PrevArea", null);
            yield return ("petModePanel/nextAreaBtn", "GameController", "NextArea", null);
            yield return ("petModePanel/shareButton", "ShareScript", "SetShareMode", "true");
            yield return ("PetModeStatus/changeNameButton", "PetModeStatus", "ChangeName", null);
            yield return ("PetModeLvUp/lvUp", "PetModeLvUp", "LevelUpButton", null);
            string[] conditions = { "stress", "disease", "dirty", "hunger" };
            for (int i = 0; i < 4; i++) yield return ("PetModeCare/careButtons_" + i, "PetModeCare", "CareButton", conditions[i]);

            // The menu bar and its pages.
            for (int i = 0; i < 4; i++) yield return ("MenuController/menuBtn_" + i, "MenuController", "ChangeMenu", i.ToString());
            yield return ("MenuController/foldBtn", "MenuController", "Fold", null);
            yield return ("MenuController/unfoldBtn", "MenuController", "UnFold", null);
            yield return ("MenuController/achievementButton", "Popups/PopupAchievement", "SetActive", "true");
            yield return ("MenuController/page/closeButton", "MenuController", "ChangeMenu", "-1");
            yield return ("MenuUpgradeBasket/lvUpButton", "MenuUpgradeBasket", "LevelUp", null);
            yield return ("MenuUpgradeBasket/lv10UpButton", "MenuUpgradeBasket", "Level10Up", null);
            yield return ("MenuUpgradeAllCheeze/lvUpButton", "MenuUpgradeAllCheeze", "LevelUp", null);
            yield return ("MenuAdventurePick/goButton", "MenuAdventurePick", "ButtonCallback", null);
            yield return ("MenuAdventureIng/battlefield", "MenuAdventureIng", "ButtonCallback", null);
            yield return ("MenuAdventureIng/helpIcon", "MenuAdventureIng", "ActiveHelper", null);
            yield return ("MenuAdventureIng/skipButton", "MenuAdventureIng", "UseSkipAdventure", null);
            yield return ("MenuAdventureResult/welcomeGroup/rewardButton", "MenuAdventureResult", "ShowReward", null);
            for (int i = 0; i < 9; i++)
                yield return ("MenuAdventureResult/boxGroup_" + i / 3 + "/box_" + (i % 3 + 1), "MenuAdventureResult", "OpenBox", i.ToString());
            yield return ("MenuAdventureResult/adBonusButton", "MenuAdventureResult", "UseExtraBonus", null);
            yield return ("MenuCollection/detailPanel/closeButton", "MenuCollection/detailPanel", "SetActive", "false");
            for (int i = 0; i < 6; i++)
            {
                yield return ("MenuShop/iapButton_" + i, "MenuShop", "ButtonCallback", i.ToString());
                yield return ("PopupGemShop/iapButton_" + i, "MenuShop", "ButtonCallback", i.ToString());
            }
            for (int i = 0; i < 3; i++) yield return ("shopPanel_" + i + "/button", "MenuShopPanel", "BuyBonus", null);
            yield return ("shopFBPanel/likeButton", "FBManager", "Like", null);

            // The pub: its bar, costume panel and minigame page, and the minigame's panels.
            yield return ("pubPanel/backButton", "GameController", "TransMain", null);
            yield return ("pubPanel/costumeButton", "pubPanel/CostumePanel", "SetActive", "true");
            yield return ("pubPanel/minigameButton", "pubPanel/MinigamePanel", "SetActive", "true");
            yield return ("pubPanel/shareButton", "ShareScript", "SetShareMode", "true");
            yield return ("CostumePanel/closeButton", "pubPanel/CostumePanel", "SetActive", "false");
            yield return ("MinigamePanel/contentPanel/minigame_2", "MinigamePanel", "SelectMinigame", "2");
            yield return ("MinigamePanel/closeButton", "pubPanel/MinigamePanel", "SetActive", "false");
            yield return ("playPanel/pauseButton", "MinigameController", "Pause", null);
            yield return ("pausePanel/resumeButton", "MinigameController", "Resume", null);
            yield return ("pausePanel/giveUpButton", "MinigameController", "Exit", "false");
            yield return ("clearCanvas/collectButton", "MinigameController", "Exit", "true");
            yield return ("clearCanvas/clearTwiceBtn", "MinigameController", "UseTwiceReward", null);

            // The popups.
            foreach (var (yes, no, popup) in new[] {
                ("PopupGetCheeze/bigPanel/bigPButton", "PopupGetCheeze/bigPanel/bigNButton", "PopupGetCheeze"),
                ("PopupGetCheeze/smallPanel/smallPButton", "PopupGetCheeze/smallPanel/smallNButton", "PopupGetCheeze"),
                ("PopupQuest/twoBtnPanel/yesButton", "PopupQuest/twoBtnPanel/noButton", "PopupQuest"),
                ("PopupAdBonus/rewardPanel/twoBtnPanel/yesButton", "PopupAdBonus/rewardPanel/twoBtnPanel/noButton", "PopupAdBonus"),
                ("PopupGem/aosPanel/positiveButton", "PopupGem/aosPanel/negativeButton", "PopupGem"),
                ("PopupGem/iosPanel/positiveButton", "PopupGem/iosPanel/negativeButton", "PopupGem"),
                ("PopupCoin/twoBtnPanel/yesButton", "PopupCoin/twoBtnPanel/noButton", "PopupCoin"),
                ("PopupLineOpen/enoughPanel/yesButton", "PopupLineOpen/enoughPanel/noButton", "PopupLineOpen"),
                ("PopupMinigame/yesButton", "PopupMinigame/noButton", "PopupMinigame") })
            {
                yield return (yes, popup, "ButtonCallback", "true");
                yield return (no, popup, "ButtonCallback", "false");
            }
            foreach (string popup in new[] { "PopupQuest", "PopupAdBonus/rewardPanel", "PopupCoin" })
                yield return (popup + "/oneBtnPanel/okButton", popup.Split('/')[0], "ButtonCallback", "true");
            yield return ("PopupBonus/okButton", "PopupBonus", "ButtonCallback", "true");
            yield return ("PopupLineOpen/morePanel/okButton", "PopupLineOpen", "ButtonCallback", "true");
            for (int i = 0; i < 3; i++) yield return ("PopupAdBonus/choicePanel/boxButton_" + i, "PopupAdBonus", "Choose", i.ToString());
            for (int i = 0; i < 5; i++) yield return ("PopupTicketShop/item_" + i + "/button", "PopupTicketShop", "ButtonCallback", (i + 1).ToString());
            yield return ("PopupMinigameGiveup/yesButton", "PopupMinigameGiveup", "GiveUp", null);
            yield return ("PopupGetPush/okButton", "PopupGetPush", "GetReward", null);
            yield return ("PopupQuitGame/quitButton", "PopupQuitGame", "QuitGame", null);
            yield return ("PopupOption/saveButton", "MenuOption", "SaveOption", null);
            yield return ("PopupOption/facebookButton", "MenuOption", "ViewFacebookPage", null);
            yield return ("PopupOption/idField", "MenuOption", "OnIdFieldSelect", null);
            yield return ("PopupOption/cloudBackup", "CloudManager", "Backup", null);
            foreach (string popup in new[] { "PopupOption", "PopupShare", "PopupGemShop", "PopupTicketShop", "PopupMinigameGiveup",
                "PopupAchievement", "PopupConstruction", "PopupPubLock", "PopupQuitGame" })
                yield return ("Popups/" + popup + "/closeButton", "Popups/" + popup, "SetActive", "false");

            // Sharing: the frames of share mode, the new-pet popup's card and the book's page.
            foreach (string ui in new[] { "fieldShareUI", "petShareUI", "pubShareUI", "PopupGetCheeze/bigPanel/shareUI",
                "detailPanel/shareUI/shareBonus_box" })
            {
                yield return (ui + "/facebook", "ShareScript", "Capture", "1");
                yield return (ui + "/twitter", "ShareScript", "Capture", "2");
                yield return (ui + "/instagram", "ShareScript", "Capture", "3");
                if (ui.EndsWith("ShareUI")) yield return (ui + "/closeButton", "ShareScript", "SetShareMode", "false");
            }
            yield return ("petShareUI/poseButton", "ShareScript", "ToggleCheezeAnim", null);
            yield return ("petShareUI/talkButton", "ShareScript", "ToggleTalkInput", null);
            yield return ("petShare/petSharePrev", "GameController", "PrevArea", null);
            yield return ("petShare/petShareNext", "GameController", "NextArea", null);

            // The ad button, the tutorial's step buttons (its clips show them), the developer's panel and log window.
            yield return ("AdController/adButton", "AdController", "ShowRewardAd", null);
            yield return ("Tutorial/step/nextButton", "TutorialManager", "NextAnimation", null);
            yield return ("Tutorial/step/endButton", "TutorialManager", "EndTutorial", null);
            yield return ("Tutorial/step/endButton", "Tutorial/step", "SetActive", "false");
            yield return ("Canvas/devButton", "Canvas/DevPanel", "SetActive", "true");
            yield return ("DevPanel/backupBtn", "DevPanel", "Backup", null);
            yield return ("DevPanel/restoreBtn", "DevPanel", "Restore", null);
            yield return ("DevPanel/closeButton", "Canvas/DevPanel", "SetActive", "false");
            yield return ("LogConsole/logButton", "LogConsole/window", "SetActive", "true");
            yield return ("window/showButton", "Console", "Show", null);
            yield return ("window/clearButton", "Console", "Clear", null);
            yield return ("window/visibleToggle", "Console", "SetVisible", null);
            yield return ("window/collapseToggle", "Console", "SetCollapse", null);
            yield return ("window/closeButton", "LogConsole/window", "SetActive", "false");
        }

        static readonly (string, string, string, string)[] PrefabRows =
        {
            ("MenuUpgradePanel/lvUpButton", "MenuUpgradePanel", "LevelUp", null),
            ("MenuUpgradePanel/lv10UpButton", "MenuUpgradePanel", "Level10Up", null),
            ("MenuAchievementPanel/rewardButton", "MenuAchievementPanel", "GetReward", null),
            ("MenuCollectionChz/button", "MenuCollectionChz", "ViewDetail", null),
            ("CostumeItem/itemIcon", "CostumeItem", "Preview", null),
            ("CostumeItem/buyBtn", "CostumeItem", "Buy", null),
            ("CostumeItem/equipBtn", "CostumeItem", "Equip", null),
        };

        /// <summary>Adds the controls of the scene being built.</summary>
        public static void WireScene()
        {
            foreach (var row in SceneRows()) Wire(Engine.SceneRoots(), row);
        }

        /// <summary>Adds the prefab's controls to its root (its copies carry them).</summary>
        public static void WirePrefab(GameObject root)
        {
            foreach (var row in PrefabRows)
                if (row.Item1.StartsWith(root.name + "/", StringComparison.Ordinal)) Wire(new[] { root }, row);
        }

        static void Wire(IEnumerable<GameObject> roots, (string control, string target, string method, string argument) row)
        {
            int slash = row.control.LastIndexOf('/');
            GameObject parent = Player.Find(row.control.Substring(0, slash), false, roots)
                ?? throw new InvalidOperationException("no object " + row.control.Substring(0, slash));
            string name = row.control.Substring(slash + 1);
            Transform found = parent.transform.Find(name);
            GameObject go = found != null ? found.gameObject : Kit.Obj(name, parent.transform, true);
            UnityEngine.Object target = row.method == "SetActive" ? Player.Find(row.target, false, roots) : Target(go, row.target, roots);
            if (target == null) throw new InvalidOperationException("no target " + row.target + " for " + row.control);
            var ps = (Array.Find(target.GetType().GetMethods(), m => m.Name == row.method)
                ?? throw new InvalidOperationException("no method " + row.target + "." + row.method)).GetParameters();
            bool trigger = ps.Length == 1 && typeof(BaseEventData).IsAssignableFrom(ps[0].ParameterType);
            if (go.GetComponent<Selectable>() == null && !trigger) Kit.Carry(go, typeof(Button));
            Control control = go.GetComponent<Control>();
            if (control == null)
            {
                control = go.AddComponent<Control>();
                Toggle toggle = go.GetComponent<Toggle>();
                if (toggle != null) toggle.onValueChanged.AddListener(on => Run(control, on));
            }
            control.calls.Add(new Control.Call { target = target, method = row.method, argument = row.argument });
        }

        /// <summary>A toggle's calls, with its new value where they take the event's own data.</summary>
        static void Run(Control control, bool on)
        {
            foreach (Control.Call call in control.calls)
            {
                var m = Array.Find(call.target.GetType().GetMethods(), x => x.Name == call.method);
                m.Invoke(call.target, m.GetParameters().Length == 0 ? null : new object[] { on });
            }
        }

        /// <summary>The component of that class on the control or above it, else the scene's first.</summary>
        static Component Target(GameObject control, string cls, IEnumerable<GameObject> roots)
        {
            Type type = Array.Find(typeof(GameController).Assembly.GetTypes(), t => t.Name == cls);
            for (Transform t = control.transform; t != null; t = t.parent)
            {
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            foreach (GameObject root in roots)
            {
                Component c = InTree(root, type);
                if (c != null) return c;
            }
            return null;
        }

        static Component InTree(GameObject go, Type type)
        {
            Component c = go.GetComponent(type);
            for (int i = 0; c == null && i < go.transform.childCount; i++) c = InTree(go.transform.GetChild(i).gameObject, type);
            return c;
        }

        /// <summary>The shown control that calls the method on that object (with that argument, when given).</summary>
        public static Control Find(GameObject target, string method, string argument)
        {
            foreach (GameObject root in Engine.SceneRoots())
            {
                Control found = Find(root, target, method, argument);
                if (found != null) return found;
            }
            return null;
        }

        static Control Find(GameObject go, GameObject target, string method, string argument)
        {
            if (!go.activeSelf) return null;
            Control control = go.GetComponent<Control>();
            if (control != null && Shown(go))
                foreach (Control.Call call in control.calls)
                {
                    GameObject on = call.target is Component c ? c.gameObject : call.target as GameObject;
                    // An argument reaches a fixed one, or a control that passes its own value (all but a Button).
                    if (on == target && call.method == method && (argument == null || (call.argument == null
                        ? !(go.GetComponent<Selectable>() is Button) : string.Equals(call.argument, argument, StringComparison.OrdinalIgnoreCase))))
                        return control;
                }
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Control found = Find(go.transform.GetChild(i).gameObject, target, method, argument);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Shown: active, interactable (also through every CanvasGroup above it) and not covered: not by the
        /// title, which is drawn over the game's scene while it is loaded; not by an open popup (an active child of
        /// Popups), unless it is in Popups or among the tutorial's step buttons, which are drawn over them; and not
        /// by a shown control among its children, which takes the touch first.</summary>
        public static bool Shown(GameObject go)
        {
            if (!go.activeInHierarchy || UnityEngine.Object.FindObjectOfType<TitleLoading>()) return false;
            Selectable selectable = go.GetComponent<Selectable>();
            if (selectable != null && !selectable.interactable) return false;
            bool overPopups = false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return false;
                overPopups |= t.gameObject.GetComponent<PopupManager>() != null || t.gameObject.GetComponent<TutorialManager>() != null;
            }
            Transform popups = overPopups ? null : UnityEngine.Object.FindObjectOfType<PopupManager>().transform;
            for (int i = 0; popups != null && i < popups.childCount; i++)
                if (popups.GetChild(i).gameObject.activeSelf) return false;
            for (int i = 0; i < go.transform.childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                if (child.activeSelf && child.GetComponent<Control>() != null) return false;
            }
            return true;
        }
    }
}

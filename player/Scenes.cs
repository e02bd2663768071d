// The two scenes, built in code as the original Unity scenes held them: scene 0 is the title that loads the
// game, scene 1 the game (camera, managers, the field, the UI with its menus and popups). Plain UI fields are
// filled by Kit.Fill; cross references and values are set here one by one (inventory.md sections 1 and 7).
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// Kit.Fill leaves alone every field that is already set, so each behaviour that gets
    /// references or placed objects here is made with fill: false, given those values, and only
    /// then filled; filling first would create a plain child for the field and the later assignment
    /// would replace it.
    /// </summary>
    static class Scenes
    {
        // Plain values the scene holds.
        const double InitSeed = 100;        // the first plot's open cost (Data.GetAreaData case 0)
        const int InitGem = 10;
        const float AdInterval = 60f;       // seconds before the floating ad button may show
        const float QuestInterval = 60f;    // seconds between quest offers
        const float BonusInterval = 120f;   // seconds between on-time bonus offers
        const float UiScale = 0.01f;        // 100 UI units to a world unit: 1280 units fill the 12.8-high view

        /// <summary>Scene 0: the title, which loads scene 1 and the saves.</summary>
        public static void Title()
        {
            // Make fills TitleLoading at once: by Kit's tables its abusePopup is created with
            // timeText inside and starts inactive, and loadErrorText gets one box of its own, and
            // that box starts inactive.
            Kit.Make<TitleLoading>("TitleLoading", null);
            Kit.Make<ParseHelper>("ParseHelper", null);
            Kit.Make<SDKLoader>("SDKLoader", null);
        }

        /// <summary>Scene 1: the game.</summary>
        public static void Game()
        {
            // The field camera: 12.8 world units high, at the bottom of the field's scroll range.
            var camObject = Kit.Obj("Main Camera");
            camObject.tag = "MainCamera";
            // With orthographicSize 6.4 the view is 12.8 units high; centred at y 3.2 it spans y
            // -3.2 to 9.6.
            camObject.transform.position = new Vector3(0f, 3.2f, -10f);
            var cam = camObject.AddComponent<Camera>();
            cam.orthographicSize = 6.4f;

            var events = Kit.Obj("EventSystem");
            events.AddComponent<EventSystem>();
            // The input module is present but switched off, so it does not process input itself.
            events.AddComponent<StandaloneInputModule>().enabled = false;
            events.AddComponent<StandaloneMode>();

            // The object the Java share bridge answers through UnitySendMessage; it must outlive scene 0.
            Kit.Make<UnityWrapper>("UnityWrapper", null);

            // Managers, in the order the title loads them.
            var seeds = Kit.Make<SeedManager>("SeedManager", null);
            // Fill has already run on SeedManager, but it only touches UI types and art assets, so
            // these numbers can be set after it.
            seeds.initSeed = InitSeed;
            seeds.initGem = InitGem;
            // Moves the manager's object 100 units left of the camera's x of 0.
            Kit.Make<CheezeManager>("CheezeManager", null).transform.position = new Vector3(-100f, 0f, 0f);
            // The field is built here so that its pubEntrance exists when the pub gate's locks are
            // made below.
            var areas = Field();
            var adventure = Kit.Make<AdventureManager>("AdventureManager", null);
            adventure.startStage = 1;
            Kit.Make<QuestManager>("QuestManager", null).questInterval = QuestInterval;
            Kit.Make<BonusManager>("BonusManager", null).bonusInterval = BonusInterval;
            Kit.Make<ArtifactManager>("ArtifactManager", null);
            Kit.Make<AchievementManager>("AchievementManager", null);
            Kit.Make<ItemManager>("ItemManager", null);
            Kit.Make<IAPManager>("IAPManager", null);
            // CloudManager and FBManager wait to be filled until Popups and the shop have set
            // their objectBlock, objectBackup and shopFBPanel.
            var cloud = Kit.Make<CloudManager>("CloudManager", null, fill: false);
            var fb = Kit.Make<FBManager>("FBManager", null, fill: false);

            var game = Kit.Make<GameController>("GameController", null, fill: false);
            var pub = Kit.Obj("Pub");
            pub.transform.position = new Vector3(10f, 4.5f, 0f);
            // Set before Fill, so the pub area list sits under the Pub object rather than under
            // GameController.
            game.pubAreaList = Kit.Obj("pubAreaList", pub.transform).transform;
            game.pubAreaIndex = 0;
            Kit.Fill(game);
            var pubArea = Kit.Make<PubArea>("PubArea", pub.transform, active: false, fill: false);
            // PubArea's Nest entry lists nameText and talkGroup under its canvas; when PubArea has
            // no field of that name, Kit.Container finds this child by name, so those labels take
            // the 0.01 scale.
            Kit.Obj("canvas", pubArea.transform, true).transform.localScale = new Vector3(UiScale, UiScale, 1f);

            // The UI: a canvas that follows the camera and is scaled to its view (CanvasSetWorldSpace).
            var canvas = Kit.Obj("Canvas", camObject.transform, true);
            // The camera sits at z -10, so this offset of 10 puts the canvas at world z 0.
            canvas.transform.localPosition = new Vector3(0f, 0f, 10f);
            canvas.AddComponent<CanvasSetWorldSpace>();
            Transform ui = canvas.transform;

            var uic = Kit.Make<UIController>("UIController", ui, fill: false);
            // Kit.Container puts upperBar's entries (gemText, seedText and the rest) under the
            // object of a field named upperBar, or else under this child found by name; the
            // CanvasGroup is what ShareScript gets below.
            var upperBar = Kit.Obj("upperBar", uic.transform, true).AddComponent<CanvasGroup>();
            var mainPanel = Kit.Obj("mainPanel", uic.transform, true).AddComponent<CanvasGroup>();
            uic.mainPanel = mainPanel.gameObject;
            uic.fieldModePanel = Kit.Obj("fieldModePanel", mainPanel.transform, true);
            // Make fills Navigation right away, which creates pubButton (inactive at start, per
            // Kit.Hidden) that the gate below reaches through uic.navigation.
            uic.navigation = Kit.Make<Navigation>("Navigation", uic.fieldModePanel.transform);
            // The pub gate: the entrance and the side button show a lock until the entrance's clip hides it.
            var gate = new RuntimeAnimatorController { name = "PubEntrance" };
            foreach (Transform control in new[] { areas.pubEntrance.transform, uic.navigation.pubButton.transform })
                gate.clips.Add(("PubToField", Kit.Obj("lock", control, true), false));
            // Only the entrance's Animator gets the controller, yet its clip list names the lock
            // under the side button too.
            areas.pubEntrance.runtimeAnimatorController = gate;
            // Sets uic.petModePanel before UIController is filled, so its title and area buttons
            // are nested inside that panel.
            PetMode(uic, mainPanel.transform);

            var menu = Kit.Make<MenuController>("MenuController", mainPanel.transform, fill: false);
            // The cast holds because Make gives a RectTransform to any object whose parent has
            // one, and mainPanel was made as a UI object.
            menu.rtTransform = (RectTransform)menu.transform;
            menu.page = Kit.Obj("page", menu.transform, true, active: false);
            menu.bannerBoard = Kit.Make<RectTransform>("bannerBoard", menu.transform);
            menu.bannerBoard.sizeDelta = new Vector2(720f, 112f);

            // Each sub-panel is made and filled by Make before the page itself is filled.
            var upgrade = Kit.Make<MenuUpgrade>("MenuUpgrade", menu.page.transform, active: false, fill: false);
            upgrade.basketPanel = Kit.Make<MenuUpgradeBasket>("MenuUpgradeBasket", upgrade.transform);
            upgrade.allCheezePanel = Kit.Make<MenuUpgradeAllCheeze>("MenuUpgradeAllCheeze", upgrade.transform);
            Kit.Fill(upgrade);
            var menuAdventure = Adventure(menu.page.transform, mainPanel.transform);
            adventure.menuAdventure = menuAdventure;
            var book = Book(menu.page.transform);
            var shop = Kit.Make<MenuShop>("MenuShop", menu.page.transform, active: false, fill: false);
            // Fill does not handle lists, so the three shop panels are made and added here.
            shop.shopPanels = new List<MenuShopPanel>();
            for (int i = 0; i < 3; i++) shop.shopPanels.Add(Kit.Make<MenuShopPanel>("shopPanel_" + i, shop.transform));
            fb.shopFBPanel = Kit.Obj("shopFBPanel", shop.transform, true);
            Kit.Fill(shop);
            Kit.Fill(fb);
            // Four pages in this order; Kit.Sizes gives MenuController four menuBtn entries.
            uic.menus = new[] { upgrade.gameObject, menuAdventure.gameObject, book.gameObject, shop.gameObject };
            Kit.Fill(menu);

            var basket = Kit.Make<Basket>("Basket", uic.transform, fill: false);
            // Added before Fill; ShareScript later reads this CanvasGroup through GetComponent.
            basket.gameObject.AddComponent<CanvasGroup>();
            Kit.Fill(basket);
            uic.basketPanel = basket.gameObject;

            // Set on uic before its Fill so the ticket and coin texts are nested in this panel.
            var pubPanel = Kit.Obj("pubPanel", uic.transform, true, active: false).AddComponent<CanvasGroup>();
            uic.pubPanel = pubPanel.gameObject;
            var costume = Costume(pubPanel.transform);
            pubArea.costumePanel = costume;
            // By now the canvas child and costumePanel exist, so Fill only adds PubArea's
            // remaining plain fields.
            Kit.Fill(pubArea);
            Kit.Make<MinigamePanel>("MinigamePanel", pubPanel.transform, active: false);

            uic.gameController = game;
            uic.menuController = menu;
            uic.uiCamera = cam;
            uic.pubArea = pubArea;
            // Filled last among the UI, after every panel the Nest table points into has been
            // assigned.
            Kit.Fill(uic);

            var push = Popups(ui, book, cloud);
            // Popups has just set objectBlock and objectBackup, so Fill skips them.
            Kit.Fill(cloud);

            var tutorial = Kit.Make<TutorialManager>("Tutorial", ui, fill: false);
            tutorial.gameObject.AddComponent<Animator>();
            // One controller per TutorialManager.TYPE value, so the array length follows the enum.
            tutorial.animatorController = new RuntimeAnimatorController[Enum.GetValues(typeof(TutorialManager.TYPE)).Length];
            // Every step's clip shows the step buttons; the pub tutorial's first step opens the pub's entrance.
            var step = Kit.Obj("step", tutorial.transform, true, active: false);
            for (int i = 0; i < tutorial.animatorController.Length; i++)
            {
                // The D2 format pads the index, e.g. i 3 gives "tutorial_03".
                tutorial.animatorController[i] = new RuntimeAnimatorController { name = string.Format("tutorial_{0:D2}", i) };
                tutorial.animatorController[i].clips.Add(("tutorial_", step, true));
            }
            // This is the only tutorial controller given an event.
            tutorial.animatorController[(int)TutorialManager.TYPE.PUB_OPEN].events.Add(("tutorial_13_00", "PubOpen"));
            tutorial.openSlotController = Resources.Load<RuntimeAnimatorController>("tutorial/OpenSlotEvent");
            Kit.Fill(tutorial);

            var share = Kit.Make<ShareScript>("Share", ui, fill: false);
            share.upperBar = upperBar;
            share.mainPanel = mainPanel;
            share.basketPanel = basket.GetComponent<CanvasGroup>();
            share.pubPanel = pubPanel;
            share.chzPopup = book;
            Kit.Fill(share);
            // Fill nests petShareBG inside petShare, so this must follow it; the four backgrounds
            // become its children.
            for (int i = 0; i < 4; i++) Kit.Obj("petShareBG_" + i, share.petShareBG.transform, true);

            // Make fills the minigame UI through nested containers: Container fills the holder
            // field first, so minigamePanel, then clearPanel, then clearCanvas exist before
            // clearRewardText is placed inside.
            Kit.Make<MinigameController>("Minigame", ui);

            var ad = Kit.Make<AdController>("AdController", ui, fill: false);
            ad.adInterval = AdInterval;
            ad.popupGetPush = push;
            ad.adButton = Kit.Make<Button>("adButton", ad.transform);
            // Button is a UI type, so Make gave the button a RectTransform and this cast holds.
            ad.adButtonTransform = (RectTransform)ad.adButton.transform;
            ad.chzSpine = Kit.Make<SkeletonAnimation>("chzSpine", ad.adButton.transform);
            Kit.Fill(ad);

            // The developer's panel (hidden) and log console, which logs from the start into a window it opens on demand.
            Kit.Make<DevPanel>("DevPanel", ui, active: false);
            var console = Kit.Obj("LogConsole", ui, true);
            var window = Kit.Obj("window", console.transform, true, active: false);
            // The console type is looked up by name in the game's assembly; its class name is
            // Console, so the Nest entry "Console.window" places displayLog and scroll under the
            // window object.
            Kit.Fill((MonoBehaviour)Kit.Carry(console, typeof(GameController).Assembly.GetType("Consolation.Console")));
            Kit.Make<Toggle>("visibleToggle", window.transform);
            Kit.Make<Toggle>("collapseToggle", window.transform);

            Controls.WireScene();
            // Switched off last, after WireScene has run over the built scene.
            game.gameObject.SetActive(false);
        }

        /// <summary>The field: plots (made by AreaManager from the Area prefab), the slot key and the line locks,
        /// which sit on a world canvas in UI units.</summary>
        static AreaManager Field()
        {
            var areas = Kit.Make<AreaManager>("AreaManager", null, fill: false);
            var lines = Kit.Obj("lines", areas.transform, true);
            // Children of lines count in UI units: 100 of them make one world unit.
            lines.transform.localScale = new Vector3(UiScale, UiScale, 1f);
            // Setting both locks first leaves a non-empty array, so Fill does not build lineLock
            // from its size of 2.
            areas.lineLock = new[] { Lock("lineLock_0", lines.transform), Lock("lineLock_1", lines.transform) };
            areas.lineLast = Kit.Make<Animator>("lineLast", lines.transform);
            areas.pubEntrance = Lock("pubEntrance", lines.transform);
            // 640 + 320 × 3 = 1600 UI units, which the 0.01 scale makes 16 world units above the
            // lines object.
            areas.pubEntrance.transform.localPosition = new Vector3(0f, 640f + 320f * 3, 0f);
            // Under AreaManager itself, not the scaled lines, so it is in world units; Carry gives
            // it a MeshRenderer.
            areas.slotKey = Kit.Make<SkeletonAnimation>("slotKey", areas.transform);
            Kit.Make<ParticleSystem>("particle", areas.slotKey.transform);
            Kit.Fill(areas);
            return areas;
        }

        static Animator Lock(string name, Transform parent)
        {
            var anim = Kit.Make<Animator>(name, parent);
            Kit.Make<ParticleSystem>("particle", anim.transform);
            return anim;
        }

        /// <summary>Pet mode: petModePanel's child 1 (status) and child 3 (care) are the tab toggles the code turns
        /// on; each tab toggle shows its page.</summary>
        static void PetMode(UIController uic, Transform parent)
        {
            var panel = Kit.Obj("petModePanel", parent, true, active: false);
            uic.petModePanel = panel;
            uic.petModeToggles = panel.AddComponent<ToggleGroup>();
            // Child order matters: PetModeStack is child 0, tab_status 1, tab_lvup 2, tab_care 3.
            Kit.Make<PetModeStack>("PetModeStack", panel.transform);
            Toggle status = Tab("tab_status", panel, uic.petModeToggles);
            Toggle lvup = Tab("tab_lvup", panel, uic.petModeToggles);
            Toggle care = Tab("tab_care", panel, uic.petModeToggles);

            var statusPage = Kit.Make<PetModeStatus>("PetModeStatus", panel.transform, active: false, fill: false);
            // Carry gave each toggle an Animator, which the page takes as its toggleAnimator
            // before Fill.
            statusPage.toggleAnimator = status.animator;
            Kit.Fill(statusPage);
            var lvupPage = Kit.Make<PetModeLvUp>("PetModeLvUp", panel.transform, active: false, fill: false);
            lvupPage.toggleAnimator = lvup.animator;
            Kit.Fill(lvupPage);
            var carePage = Kit.Make<PetModeCare>("PetModeCare", panel.transform, active: false, fill: false);
            carePage.toggleAnimator = care.animator;
            Kit.Fill(carePage);

            // Turning a tab on shows its page and turning it off hides it, using the bool the
            // toggle passes.
            status.onValueChanged.AddListener(statusPage.gameObject.SetActive);
            lvup.onValueChanged.AddListener(lvupPage.gameObject.SetActive);
            care.onValueChanged.AddListener(carePage.gameObject.SetActive);
        }

        static Toggle Tab(string name, GameObject parent, ToggleGroup group)
        {
            var toggle = Kit.Make<Toggle>(name, parent.transform);
            // Joining the group makes the toggles exclusive: turning one on turns the others off.
            toggle.group = group;
            return toggle;
        }

        /// <summary>The adventure menu page; its pick view lies over the field, outside the menu page, because the
        /// player picks pets on the field while it shows.</summary>
        static MenuAdventure Adventure(Transform page, Transform field)
        {
            var menu = Kit.Make<MenuAdventure>("MenuAdventure", page, active: false, fill: false);
            menu.pickBackground = Kit.Obj("pickBackground", field, true, active: false);
            // Filled at once: chzIcon gets three icons, each two boxes deep, with the outer box
            // inactive.
            menu.pickPanel = Kit.Make<MenuAdventurePick>("MenuAdventurePick", field, active: false);

            var ing = Kit.Make<MenuAdventureIng>("MenuAdventureIng", menu.transform, active: false, fill: false);
            ing.fxSeed = new List<FxSeed>();
            for (int i = 0; i < 10; i++)
            {
                var fx = Kit.Make<FxSeed>("fxSeed_" + i, ing.transform, fill: false);
                // The FxSeed's RectTransform comes from its RectTransform parent; it is set before
                // Fill so Fill leaves it alone.
                fx.rtTransform = (RectTransform)fx.transform;
                Kit.Fill(fx);
                ing.fxSeed.Add(fx);
            }
            ing.tapDmgTransform = Kit.Obj("tapDmg", ing.transform, true).transform;
            // Five damage labels, each a CanvasGroup with a Text on the same object.
            for (int i = 0; i < 5; i++) Kit.Make<CanvasGroup>("tapDmg_" + i, ing.tapDmgTransform).gameObject.AddComponent<Text>();
            Kit.Fill(ing);
            // The party and the helper start idle (their skeletons' starting animation).
            foreach (SkeletonAnimation chz in ing.chzSpine)
            {
                chz.loop = true;
                chz.AnimationName = "idle_01";
            }
            ing.helperSpine.startingAnimation = "idle_01";
            ing.helperSpine.startingLoop = true;
            menu.ingPanel = ing;

            var result = Kit.Make<MenuAdventureResult>("MenuAdventureResult", menu.transform, active: false, fill: false);
            result.boxGroup = new CanvasGroup[3];
            for (int i = 0; i < 3; i++)
            {
                result.boxGroup[i] = Kit.Make<CanvasGroup>("boxGroup_" + i, result.transform);
                // Each box group holds a line as child 0, then box_1 to box_3 as children 1 to 3.
                Kit.Obj("line", result.boxGroup[i].transform, true);
                for (int j = 1; j <= 3; j++) Kit.Make<Button>("box_" + j, result.boxGroup[i].transform);
            }
            result.item = new RectTransform[9];
            for (int i = 0; i < 9; i++)
            {
                result.item[i] = Kit.Make<RectTransform>("item_" + i, result.transform);
                Kit.Make<Image>("icon", result.item[i]);
                Kit.Make<Text>("desc", result.item[i]);
            }
            Kit.Fill(result);
            menu.resultPanel = result;

            Kit.Fill(menu);
            return menu;
        }

        /// <summary>The collection book with its two tabs (pets, artifacts).</summary>
        static MenuCollection Book(Transform page)
        {
            // Make fills MenuCollection here, creating detailPanel and the content panels that the
            // tab listeners and Popups use.
            var book = Kit.Make<MenuCollection>("MenuCollection", page, active: false);
            var group = book.gameObject.AddComponent<ToggleGroup>();
            Toggle pets = Tab("tab_chz", book.gameObject, group);
            Toggle artifacts = Tab("tab_artifact", book.gameObject, group);
            // Set before the listeners are added, so no listener runs for this initial state.
            pets.isOn = true;
            pets.onValueChanged.AddListener(on => { book.chzContentPanel.gameObject.SetActive(on); if (on) book.CheckChzBadge(); });
            artifacts.onValueChanged.AddListener(on => { book.artifactContentPanel.gameObject.SetActive(on); if (on) book.CheckArtifactBadge(); });
            return book;
        }

        /// <summary>The pub's costume panel: five tabs (costume, name tag, floor, deco, house), each showing its page.</summary>
        static CostumePanel Costume(Transform parent)
        {
            var panel = Kit.Make<CostumePanel>("CostumePanel", parent, active: false, fill: false);
            var group = panel.gameObject.AddComponent<ToggleGroup>();
            panel.btnToggle = new Toggle[5];
            var pages = new Transform[5];
            string[] names = { "costumePanel", "nametagPanel", "floorPanel", "decoPanel", "housePanel" };
            for (int i = 0; i < 5; i++)
            {
                panel.btnToggle[i] = Tab("btnToggle_" + i, panel.gameObject, group);
                // Only the first tab starts on, matching the one page created active.
                panel.btnToggle[i].isOn = i == 0;
                pages[i] = Kit.Obj(names[i], panel.transform, true, active: i == 0).transform;
                // A copy per iteration: a lambda capturing the for variable i would share one i,
                // which ends at 5.
                Transform page = pages[i];
                panel.btnToggle[i].onValueChanged.AddListener(on => { page.gameObject.SetActive(on); panel.SelectTap(); });
            }
            panel.costumePanel = pages[0];
            panel.nametagPanel = pages[1];
            panel.floorPanel = pages[2];
            panel.decoPanel = pages[3];
            panel.housePanel = pages[4];
            return panel;
        }

        /// <summary>PopupManager's nineteen popups and the push gift popup, all closed.</summary>
        static PopupGetPush Popups(Transform ui, MenuCollection book, CloudManager cloud)
        {
            var pm = Kit.Make<PopupManager>("Popups", ui, fill: false);
            Transform t = pm.transform;
            pm.popupGetCheeze = Kit.Make<PopupGetCheeze>("PopupGetCheeze", t, active: false);
            pm.popupQuest = Kit.Make<PopupQuest>("PopupQuest", t, active: false);
            pm.popupBonus = Kit.Make<PopupBonus>("PopupBonus", t, active: false);
            pm.popupAdBonus = Kit.Make<PopupAdBonus>("PopupAdBonus", t, active: false);
            pm.popupGem = Kit.Make<PopupGem>("PopupGem", t, active: false);
            var option = Kit.Make<MenuOption>("PopupOption", t, active: false);
            pm.popupOption = option.gameObject;
            // Both toggles ignore their new value and call the same ValueChanged.
            option.bgmToggle.onValueChanged.AddListener(on => option.ValueChanged());
            option.fxToggle.onValueChanged.AddListener(on => option.ValueChanged());
            cloud.objectBlock = Kit.Obj("cloudBlock", option.transform, true);
            cloud.objectBackup = Kit.Make<Button>("cloudBackup", option.transform);
            pm.popupShare = Kit.Make<PopupExit>("PopupShare", t, active: false).gameObject;
            // The book's detail panel, created by the book's Fill, doubles as this popup.
            pm.popupBookDetail = book.detailPanel;
            pm.popupCoin = Kit.Make<PopupCoin>("PopupCoin", t, active: false);
            pm.popupMinigame = Kit.Make<PopupMinigame>("PopupMinigame", t, active: false);
            pm.popupAchievement = Kit.Make<MenuAchievement>("PopupAchievement", t, active: false);
            pm.popupConstruction = Kit.Make<PopupExit>("PopupConstruction", t, active: false).gameObject;

            // The gem shop reuses MenuShop without a title or boost panels (MenuShop.OnEnable).
            var gemShop = Kit.Make<MenuShop>("PopupGemShop", t, active: false, fill: false);
            gemShop.shopPanels = new List<MenuShopPanel>();
            // Skipping titleText leaves the gem shop with no title object; its empty panel list
            // gives it no boost panels.
            Kit.Fill(gemShop, "titleText");
            gemShop.gameObject.AddComponent<PopupExit>();
            pm.popupGemShop = gemShop.gameObject;

            var tickets = Kit.Make<PopupTicketShop>("PopupTicketShop", t, active: false, fill: false);
            tickets.items = new MenuShopPanel[5];
            for (int i = 0; i < 5; i++) tickets.items[i] = Kit.Make<MenuShopPanel>("item_" + i, tickets.transform);
            pm.popupTicketShop = tickets;
            // Both fields point to the same ticket shop object.
            pm.popupTicket = tickets.gameObject;
            pm.popupMinigameGiveup = Kit.Make<PopupMinigameGiveup>("PopupMinigameGiveup", t, active: false);
            pm.popupPubLock = Kit.Make<PopupPubLock>("PopupPubLock", t, active: false);
            pm.popupLineOpen = Kit.Make<PopupLineOpen>("PopupLineOpen", t, active: false);
            pm.popupQuitGame = Kit.Make<PopupQuitGame>("PopupQuitGame", t, active: false);
            // The push popup is returned rather than stored on PopupManager; AdController takes it
            // as popupGetPush.
            return Kit.Make<PopupGetPush>("PopupGetPush", t, active: false);
        }
    }
}

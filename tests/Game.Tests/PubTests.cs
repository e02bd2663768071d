/*
 * Three scenario tests build a farm with the base class's Start, Pets and Gift helpers. The first
 * covers the collection book's pet and artifact cells, their badges and detail titles. The second
 * covers the pub's lock, its opening at the ninth pet and swiping between pets. The third covers
 * the costume panel's preview, buying with coins or gems, equipping, and the production bonus that
 * follows. Results are read both from the show text and from the live components behind it.
 */
using UnityEngine;
using Xunit;

// The collection book, the pub showroom and dressing up.
public class PubTests : PlayerTest
{
    [Fact]
    public void BookShowsOwnedAndLockedPetsAndArtifactsAndClearsTheBadgeOnceSeen()
    {
        Start();
        CallPet(1);
        Cheeze pet = AreaManager.instance.GetArea(0).cheeze;
        // n is the pet's 1-based book number; locked picks another cell, 2 when the pet is number
        // 1 and 1 otherwise, so it names a pet not owned.
        int n = CheezeManager.instance.GetIndexOfCheeze(pet) + 1, locked = n == 1 ? 2 : 1;
        var glove = ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.TAP_PRODUCT);
        glove.GetArtifact();                          // as an adventure's reward box pays it (Area.GetReward)

        string screen = player.Run("press MenuController ChangeMenu 2") + player.Run("show");
        Assert.Contains("chzContentPanel/MenuCollectionChz(Clone)/numberText: No.039", screen);
        MenuCollection book = UIController.instance.menus[2].GetComponent<MenuCollection>();
        Transform cells = book.chzContentPanel;
        GameObject menuBadge = UIController.instance.menuController.badgeBook;
        // Cells sit in the content panel in book order, hence the n - 1 and locked - 1 child
        // indices.
        MenuCollectionChz own = cells.GetChild(n - 1).GetComponent<MenuCollectionChz>();
        MenuCollectionChz other = cells.GetChild(locked - 1).GetComponent<MenuCollectionChz>();
        Assert.Same(own.animUnlock, own.button.animator.runtimeAnimatorController);
        Assert.Same(other.animLock, other.button.animator.runtimeAnimatorController);
        Assert.True(own.newBadge.activeSelf);
        Assert.False(other.newBadge.activeSelf);

        // The '#' suffix picks among the cloned cells by position; opening the owned pet's detail
        // clears that cell's badge.
        screen = player.Run("press MenuCollectionChz(Clone)#" + n + " ViewDetail") + player.Run("show");
        Assert.Contains(string.Format("detailTitle: {0:D3}.{1}", n, pet.GetName()), screen);
        Assert.False(own.newBadge.activeSelf);
        Assert.True(menuBadge.activeSelf);                                  // the artifact is still unseen
        screen = player.Run("press MenuCollectionChz(Clone)#" + locked + " ViewDetail") + player.Run("show");
        // A locked pet's title keeps its zero-padded number but masks the name.
        Assert.Contains(string.Format("detailTitle: {0:D3}.??????", locked), screen);

        Assert.True(book.badgeArtifact.activeSelf);
        // Switching to the artifact tab and letting a frame pass is all it takes to mark artifacts
        // seen, as the last assertion checks.
        player.Run("press tab_artifact isOn true");
        screen = player.Run("wait 0.1") + player.Run("show");
        // Splitting on the label and subtracting one counts its occurrences: the tab lists seven
        // artifact cells.
        Assert.Equal(7, screen.Split("MenuCollectionArtifact(Clone)/titleText:").Length - 1);
        Assert.Contains("titleText: Golden Acorn", screen);
        Assert.Contains("MenuCollectionArtifact(Clone)/countText: Owned: 1", screen);
        Assert.Contains("MenuCollectionArtifact(Clone)/descText: Tap harvest +1%", screen);
        Assert.Equal(1, screen.Split("countText").Length - 1);   // the others, none found: no count, no effect
        // Only the owned artifact, the second cell, carries a new badge; the first cell, never
        // found, has none.
        Assert.True(book.artifactContentPanel.GetChild(1).GetComponent<MenuCollectionArtifact>().newBadge.activeSelf);
        Assert.False(book.artifactContentPanel.GetChild(0).GetComponent<MenuCollectionArtifact>().newBadge.activeSelf);
        Assert.False(glove.badge || book.badgeArtifact.activeSelf || menuBadge.activeSelf);   // all seen: the badges clear
    }

    [Fact]
    public void PubOpensAtNinePetsAndSwipesBetweenThem()
    {
        Start();
        // Eight pets leave the pub locked; a gift of 2e18 seconds of the first pet's production
        // pays for every later plot and line.
        Pets(8, "2e18");
        // The press is refused while no visible button calls TransPub, so this reply shows the
        // entrance is not yet usable.
        Assert.Contains("no shown button calls GameController.TransPub", player.Run("press GameController TransPub"));
        player.Run("press PopupPubLock Show");                            // the lock over the entrance
        Assert.Contains("PopupPubLock/descText: Raise 1 more pets to open this.", player.Run("show"));
        player.Run("press PopupPubLock SetActive false");
        Pets(9, "2e18");                                                 // its PUB_OPEN tutorial opens the entrance
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial_13_end"));

        player.Run("press GameController TransPub");
        string first = AreaManager.instance.GetArea(0).cheeze.GetName();
        Assert.Contains("pubPanel/pubAreaName: " + first, player.Run("show"));
        // A leftward drag moves to a later pet; pubAreaIndex is read back rather than assumed.
        player.Run("drag -300 0");
        int index = GameController.instance.pubAreaIndex;
        Assert.True(index > 0);
        Assert.Contains("pubPanel/pubAreaName: " + AreaManager.instance.GetArea(index).cheeze.GetName(), player.Run("show"));
        // A long rightward drag comes back to the first pet.
        player.Run("drag 2000 0");
        Assert.Contains("pubPanel/pubAreaName: " + first, player.Run("show"));

        player.Run("press GameController TransMain");
        Assert.Contains("mode: FIELD", player.Run("show"));
        // Back on the field, the ninth pet must again be a child of its own area's transform.
        Assert.Same(AreaManager.instance.GetArea(8).transform, AreaManager.instance.GetArea(8).cheeze.transform.parent);
    }

    [Fact]
    public void DressingUpPaysCoinsOrGemsAndEquippedItemsRaiseProduction()
    {
        Start();
        Pets(9, "2e18");
        Gift("coin", "1000");
        // With the starting 10 gems this gift makes 40, and the coin gift makes 1000 coins, the
        // figures the purchases below draw on.
        Gift("crystal", "30");
        Assert.Contains("totalProduct: 136.09e/sec", player.Run("show"));
        player.Run("press GameController TransPub");
        player.Run("drag -3000 0");                                    // the last pet, the top earner
        player.Run("press CostumePanel SetActive true");
        Area area = UIController.instance.pubArea.area;
        Assert.Contains("costumePanel/CostumeItem(Clone)/costText: 300", player.Run("show"));
        Transform costumes = UIController.instance.pubArea.costumePanel.costumePanel;
        // Every costume cell must have its icon sprite set.
        for (int i = 0; i < costumes.childCount; i++) Assert.NotNull(costumes.GetChild(i).GetComponent<CostumeItem>().itemIcon.sprite);

        player.Run("press costumePanel/CostumeItem(Clone)#3 Preview");   // try on, then close: it comes off
        Assert.Equal("costume_003", area.cheeze.spine.skeleton.skin.name);
        player.Run("press CostumePanel SetActive false");
        Assert.Equal("costume_001", area.cheeze.spine.skeleton.skin.name);

        player.Run("press CostumePanel SetActive true");
        player.Run("press costumePanel/CostumeItem(Clone)#2 Buy");
        // Confirming the coin popup pays 300 of the 1000 coins, which is the 700 asserted below.
        player.Run("press PopupCoin ButtonCallback true");
        player.Run("press costumePanel/CostumeItem(Clone)#5 Buy");      // 50 gems, 40 held: the offer for more
        string screen = player.Run("show");
        Assert.Contains("costText_AOS: You need 10 more.", screen);
        Assert.Contains("gems 40, coins 700,", screen);
        // Declining the gem offer leaves costume 5 unbought while costume 2 stays owned.
        player.Run("press PopupGem ButtonCallback false");
        Assert.True(ItemManager.instance.HasItem(area.chzIndex, "costume", 2));
        Assert.False(ItemManager.instance.HasItem(area.chzIndex, "costume", 5));

        // Toggle 1 switches to the name tag cells used next.
        player.Run("press btnToggle_1 isOn true");
        player.Run("press nametagPanel/CostumeItem(Clone)#4 Buy");
        player.Run("press PopupGem ButtonCallback true");
        player.Run("press nametagPanel/CostumeItem(Clone)#4 Equip");
        Assert.Equal(4, area.cheeze.nametag);
        Assert.Equal(1.2f, area.GetItemBonus(), 3);                       // one item, and code 4's own bonus

        player.Run("press btnToggle_3 isOn true");
        player.Run("press decoPanel/CostumeItem(Clone)#2 Buy");
        player.Run("press PopupCoin ButtonCallback true");
        player.Run("press decoPanel/CostumeItem(Clone)#2 Equip");
        // A second equipped item raises the bonus from 1.2 to 1.3.
        Assert.Equal(1.3f, area.GetItemBonus(), 3);
        PubArea pub = UIController.instance.pubArea;
        // The decoration's sorting order is its table offset added to the pet's own order, so it
        // always layers relative to the pet.
        Assert.Equal(Google2u.ItemDecoOrder.Instance.GetRow("deco_002")._DecoOrder + area.cheeze.GetComponent<Renderer>().sortingOrder,
            pub.deco.GetComponent<Renderer>().sortingOrder);
        // The name tag cost 20 gems (40 to 20) and the decoration 200 coins (700 to 500).
        Assert.Contains("gems 20, coins 500,", player.Run("show"));
        player.Run("press GameController TransMain");
        player.Run("wait 1");
        // One second after leaving the pub, the field total has risen above the 136.09e read
        // before dressing up.
        Assert.Contains("totalProduct: 176.89e/sec", player.Run("show"));   // the field earns the bonus at once
        Assert.Empty(player.Errors);
    }
}

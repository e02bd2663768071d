/*
 * Builds and runs the collection book, which has a grid of cheese entries, a list of artifact
 * entries and a detail panel for one cheese. Awake creates every entry from a prefab once, and
 * each cheese entry calls back into ViewDetail when it is opened. Update polls the area and
 * artifact managers every frame. It rebinds the artifact entries, sets the two tab badges and
 * keeps the open detail panel's share bonus in step. The badge fields on cheeses and artifacts are
 * shared with other menus, which read the same flags.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class MenuCollection : MonoBehaviour
{
  public Text titleText;

  public RectTransform chzContentPanel;

  /// <summary>
  /// One entry per cheese in the manager's list, in the same order, so entry i always shows cheese
  /// i.
  /// </summary>
  private MenuCollectionChz[] chzItems;

  public RectTransform artifactContentPanel;

  private MenuCollectionArtifact[] artifactItems;

  public GameObject detailPanel;

  public Text detailTitle;

  public Spine.Unity.SkeletonAnimation detailView;

  public Text detailDesc;
  
  [HideInInspector]
  public MenuCollectionChz selectedItem;
  
  public GameObject badgeChz;
  
  public GameObject badgeArtifact;
  
  public GameObject shareUI;
  
  public GameObject shareShot;

  public GameObject shareBonus;

  private void Awake()
  {
    // Cheese entries go in a grid four columns wide, 10 in from the top-left, with a 15 gap plus
    // the entry's own size between cells. For a 150-wide entry, i = 5 gives column 1 and row 1, so
    // x = 10 + 1 * 165 = 175.
    chzItems = new MenuCollectionChz[CheezeManager.instance.GetList().Length];
    for (int i = 0; i < chzItems.Length; i++)
    {
      int col = i % 4;
      int row = i / 4;
      GameObject itemObject = Instantiate(Resources.Load("MenuCollectionChz")) as GameObject;
      RectTransform rt = itemObject.GetComponent<RectTransform>();
      rt.SetParent(chzContentPanel, false);
      rt.anchoredPosition = new Vector2(10f + col * (rt.sizeDelta.x+15f), -10f - row * (rt.sizeDelta.y+15f));
      chzItems[i] = itemObject.GetComponent<MenuCollectionChz>();
      chzItems[i].SetCheeze(CheezeManager.instance.GetCheeze(i));
    }

    // The artifact list starts 15 high and grows by one entry height plus 15 per artifact, so it
    // ends up just tall enough to scroll through every entry.
    artifactContentPanel.sizeDelta = new Vector2(680f, 15f);
    ArtifactManager.Artifact[] arts = ArtifactManager.instance.GetList();
    artifactItems = new MenuCollectionArtifact[arts.Length];
    for (int i = 0; i < artifactItems.Length; i++)
    {
      GameObject itemObject = Instantiate(Resources.Load("MenuCollectionArtifact")) as GameObject;
      RectTransform rt = itemObject.GetComponent<RectTransform>();
      rt.SetParent(artifactContentPanel, false);
      rt.anchoredPosition = new Vector2(0f, -15f - i * (rt.sizeDelta.y + 15f));
      artifactItems[i] = itemObject.GetComponent<MenuCollectionArtifact>();
      artifactItems[i].SetArtifact(arts[i]);
      artifactContentPanel.sizeDelta += new Vector2(0f, rt.sizeDelta.y + 15f);
    }
  }

  private void OnEnable()
  {
    TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.MENU_BOOK);
    titleText.text = I2.Loc.LocalizationManager.GetTermTranslation("menu_book");
    // The grid height is sized for (count / 4 + 1) rows of 169. For example, 10 cheeses give 3
    // rows, and 15 + 3 * 169 = 522.
    chzContentPanel.sizeDelta = new Vector2(680f, 15 + (chzItems.Length / 4 + 1) * 169);

    // Only the visible tab has its per-entry "new" badges refreshed, and opening the other tab
    // must call its Check method.
    if (chzContentPanel.gameObject.activeInHierarchy)
    {
      CheckChzBadge();
    }
    else if (artifactContentPanel.gameObject.activeInHierarchy)
    {
      CheckArtifactBadge();
    }
  }

  private void OnDisable()
  {
    detailPanel.SetActive(false);
  }

  private void Update()
  {
    bool chzBadgeActive = false;
    bool artifactBadgeActive = false;

    // The scan stops at the first empty area, so later areas never light the cheese tab badge.
    Area[] area = AreaManager.instance.GetList();
    for (int i = 0; i < area.Length; i++)
    {
      if (area[i].IsEmpty()) break;
      if (area[i].cheeze.badgeBook) chzBadgeActive = true;
    }

    ArtifactManager.Artifact[] artifacts = ArtifactManager.instance.GetList();
    // The artifact array is indexed by the entry count, so it must hold at least as many artifacts
    // as were created in Awake.
    for (int i = 0; i < artifactItems.Length; i++)
    {
      artifactItems[i].SetArtifact(artifacts[i]);
      
      if (artifacts[i].badge) artifactBadgeActive = true;
    }

    badgeChz.SetActive(chzBadgeActive);
    badgeArtifact.SetActive(artifactBadgeActive);

    // The share bonus marker shows only while the selected cheese has not been shared yet.
    if (detailPanel.activeSelf)
    {
      shareBonus.SetActive(!selectedItem.cheeze.isShared);
    }

    if (detailPanel.activeSelf)
    {
      if (Input.GetKeyDown(KeyCode.Escape))
        detailPanel.SetActive(false);
    }
  }

  /// <summary>
  /// Cheeses not found in any area are skipped, so their "new" marker keeps whatever state it
  /// already had.
  /// </summary>
  public void CheckChzBadge()
  {
    for (int i = 0; i < chzItems.Length; i++)
    {
      if (AreaManager.instance.FindCheeze(chzItems[i].cheeze) == null)
        continue;

      chzItems[i].newBadge.SetActive(chzItems[i].cheeze.badgeBook);
    }
  }
  
  /// <summary>
  /// The badge is shown and then cleared in the same pass, so each artifact's "new" marker appears
  /// for one visit only. It also stops lighting the tab badge from the next Update.
  /// </summary>
  public void CheckArtifactBadge()
  {
    for (int i = 0; i < artifactItems.Length; i++)
    {
      if (artifactItems[i].artifact.badge)
      {
        artifactItems[i].newBadge.SetActive(true);
        artifactItems[i].artifact.badge = false;
      }
      else
        artifactItems[i].newBadge.SetActive(false);
    }
  }

	public void ViewDetail(MenuCollectionChz item)
	{
    // Opening a cheese clears its book badge at the source, which also turns off the book badge in
    // MenuController.Tick.
    item.cheeze.badgeBook = false;
    item.newBadge.SetActive(false);

    selectedItem = item;
    Cheeze chz = selectedItem.cheeze;

    detailPanel.SetActive(true);
    detailView.skeletonDataAsset = chz.spine.skeletonDataAsset;
    // Initialize(true) rebuilds the skeleton from the newly assigned data asset; without it the
    // view would keep the previous cheese.
    detailView.Initialize(true);
    
    if (chz.enabled)
    {
      shareBonus.transform.parent.gameObject.SetActive(true);
      // The number is the cheese's 1-based position, padded to three digits: index 4 gives
      // "005.Name".
      detailTitle.text = string.Format("{0:D3}.{1}", CheezeManager.instance.GetIndexOfCheeze(chz) + 1, chz.GetName());
      detailView.skeleton.SetColor(Color.white);
      detailDesc.text = I2.Loc.LocalizationManager.GetTermTranslation(string.Format("{0}_afterdescription", chz.name));
    }
    else
    {
      shareBonus.transform.parent.gameObject.SetActive(false);
      // A locked cheese keeps its number but hides its name, shows a black silhouette and uses the
      // "_beforedescription" text instead of "_afterdescription".
      detailTitle.text = string.Format("{0:D3}.??????", CheezeManager.instance.GetIndexOfCheeze(chz) + 1);
      detailView.skeleton.SetColor(Color.black);
      detailDesc.text = I2.Loc.LocalizationManager.GetTermTranslation(string.Format("{0}_beforedescription", chz.name));
    }
	}
}

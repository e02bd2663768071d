/*
 * Drives the bottom menu bar. It folds and unfolds the bar, switches which menu page is open and
 * sets the badges on each button. The fold state is saved in PlayerPrefs under "MenuFold", and
 * Init restores it. Tick polls the area, achievement, artifact and adventure managers to set the
 * badges. ChangeMenu, Fold, UnFold and SetBannerBoard all place the bar from the banner's height.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
  public GameObject page;

  public Button[] menuBtn;

  public GameObject foldBtn;

  public GameObject unfoldBtn;

  public GameObject badgeFold;

  public GameObject badgeLvUp;
  
  public GameObject badgeAdventure;
  
  public GameObject badgeBook;
  
  public GameObject badgeAchievement;
  
  public RectTransform bannerBoard;
  
  public RectTransform petBoard;
  
  public RectTransform rtTransform;

  private bool isFold;

  public void Init()
  {
    // The stored value is inverted: 0 means folded and 1 means unfolded. A missing key reads as 1,
    // so the bar starts unfolded.
    isFold = PlayerPrefs.GetInt("MenuFold", 1) == 0;

    if (isFold)
      Fold();
    else
      UnFold();
  }

  public void Tick()
  {
    bool lvUpBadgeActive = false;
    bool bookBadgeActive = false;
    bool achievementBadgeActive = false;

    Area[] area = AreaManager.instance.GetList();
    for (int i = 0; i < area.Length; i++)
    {
      // The scan stops at the first empty area. The book badge is also lit by any artifact badge
      // further down.
      if (area[i].IsEmpty()) break;
      if (area[i].cheeze.badgeLvUp) lvUpBadgeActive = true;
      if (area[i].cheeze.badgeBook) bookBadgeActive = true;
    }

    AchievementManager.Achievement[] achievements = AchievementManager.instance.GetList();
    for (int i = 0; i < achievements.Length; i++)
    {
      if (achievements[i].badge) achievementBadgeActive = true;
    }

    ArtifactManager.Artifact[] artifacts = ArtifactManager.instance.GetList();
    for (int i = 0; i < artifacts.Length; i++)
    {
      if (artifacts[i].badge) bookBadgeActive = true;
    }

    badgeLvUp.SetActive(lvUpBadgeActive);
    badgeAdventure.SetActive(AdventureManager.instance.GetAdventure().state == AdventureManager.Adventure.STATE.END);
    badgeBook.SetActive(bookBadgeActive);
    badgeAchievement.SetActive(achievementBadgeActive);
    // The badge on the fold button sums up level-up, adventure and book only, and it shows only
    // while the bar is folded. The achievement badge is left out.
    badgeFold.SetActive(isFold && (badgeLvUp.activeSelf || badgeAdventure.activeSelf || badgeBook.activeSelf));
  }

  public void ChangeMenu(int menuIdx)
  {
    // Any menu change unfolds the bar first, so the chosen page is never hidden behind a folded
    // bar.
    UnFold();

    // Pressing the button that is already selected closes everything by going through the -1 path.
    if (menuIdx >= 0 && menuBtn[menuIdx].animator != null && menuBtn[menuIdx].animator.GetBool("isSelected"))
    {
      ChangeMenu(-1);
      return;
    }

    // Index 1 is the adventure menu. With no adventure running, the page stays hidden but the
    // button is still marked selected, and the adventure menu is reset.
    if (menuIdx == 1)
    {
      if (AdventureManager.instance.GetAdventure().state == AdventureManager.Adventure.STATE.EMPTY)
      {
        page.SetActive(false);

        for (int i = 0; i < menuBtn.Length; i++)
        {
          UIController.instance.menus[i].SetActive(false);
          if (menuBtn[i].animator != null)
            menuBtn[i].animator.SetBool("isSelected", i == menuIdx);
        }
        AdventureManager.instance.menuAdventure.Reset();
      }
      else
      {
        page.SetActive(true);

        for (int i = 0; i < menuBtn.Length; i++)
        {
          UIController.instance.menus[i].SetActive(i == menuIdx);
          if (menuBtn[i].animator != null)
            menuBtn[i].animator.SetBool("isSelected", i == menuIdx);
        }
        AdventureManager.instance.menuAdventure.Show(AdventureManager.instance.GetAdventure());
      }
    }
    else
    {
      // Leaving for any other menu, or for none, turns the adventure menu off.
      AdventureManager.instance.menuAdventure.Off();

      // A negative index closes the page and clears every button's selection.
      if (menuIdx < 0)
      {
        page.SetActive(false);

        for (int i = 0; i < menuBtn.Length; i++)
        {
          UIController.instance.menus[i].SetActive(false);
          if (menuBtn[i].animator != null)
            menuBtn[i].animator.SetBool("isSelected", false);
        }
      }
      else
      {
        // In PET mode the view is zoomed out before a page opens.
        if (UIController.instance.uiMode == UIController.UI_MODE.PET)
          UIController.instance.ZoomOut();

        page.SetActive(true);

        for (int i = 0; i < menuBtn.Length; i++)
        {
          UIController.instance.menus[i].SetActive(i == menuIdx);
          if (menuBtn[i].animator != null)
            menuBtn[i].animator.SetBool("isSelected", i == menuIdx);
        }
      }
    }
  }

  public void Fold()
  {
		// The folded bar sits 135 below its unfolded spot. With a banner 112 high it goes to y =
		// -135 when folded and to 0 when unfolded.
		rtTransform.anchoredPosition = new Vector2(0f, -135f + bannerBoard.sizeDelta.y - 112f);
    isFold = true;
    PlayerPrefs.SetInt("MenuFold", isFold ? 0 : 1);
		foldBtn.SetActive(false);
		unfoldBtn.SetActive(true);
  }

  public void UnFold()
  {
		rtTransform.anchoredPosition = new Vector2(0f, bannerBoard.sizeDelta.y - 112f);
    isFold = false;
    PlayerPrefs.SetInt("MenuFold", isFold ? 0 : 1);
		foldBtn.SetActive(true);
		unfoldBtn.SetActive(false);
  }

  public void SetBannerBoard(int height)
  {
    // Heights up to 112 are ignored, keeping the default layout. A folded bar stays 135 lower.
    if (height > 112)
    {
      bannerBoard.sizeDelta = new Vector2(bannerBoard.sizeDelta.x, height);
			// For a height of 150 the bar goes to 38 when unfolded or -97 when folded, and the pet
			// board goes to 38.
			rtTransform.anchoredPosition = new Vector2(0f, (isFold ? -135f : 0f) + height - 112);
			petBoard.anchoredPosition = new Vector2(0f, height - 112);
    }
  }
}

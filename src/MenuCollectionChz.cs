/*
 * Shows one cheese cell in the collection grid with an icon, a number and a locked or unlocked
 * button animation. A press plays a touch sound, and the button's ViewDetail forwards this cell to
 * the shared MenuCollection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuCollectionChz : MonoBehaviour, IPointerDownHandler
{
  /// <summary>
  /// Found once by the first cell's Awake and shared by every cell.
  /// </summary>
  private static MenuCollection menuCollection;

  public Button button;

  public Image chzIcon;

  public Text numberText;

  public RuntimeAnimatorController animUnlock;

  public RuntimeAnimatorController animLock;

  [HideInInspector]
  public Cheeze cheeze;

  public GameObject newBadge;

  private void Awake()
  {
    if (menuCollection == null)
      menuCollection = FindObjectOfType<MenuCollection>();
  }

  private void OnEnable()
  {
    // The lock look is refreshed every time the cell is shown, so a cheese unlocked elsewhere
    // shows as unlocked on the next visit.
    Validate();
  }

  public void Validate()
  {
    if (cheeze != null)
    {
      if (cheeze.enabled)
      {
        button.animator.runtimeAnimatorController = animUnlock;
      }
      else
      {
        button.animator.runtimeAnimatorController = animLock;
      }
    }
  }

  public void SetCheeze(Cheeze chz)
  {
    cheeze = chz;

    chzIcon.sprite = chz.GetIconImage();
    // The argument is a string, the name from its fifth character on, so the D3 specifier does no
    // padding here.
    numberText.text = string.Format("No.{0:D3}", chz.name.Substring(4));

    Validate();
  }

  public void ViewDetail()
  {
    menuCollection.ViewDetail(this);
  }

  /// <summary>
  /// The sound plays on press, apart from the click that opens the detail view.
  /// </summary>
  public void OnPointerDown(PointerEventData eventData)
  {
    DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("btn_touch");
  }
}

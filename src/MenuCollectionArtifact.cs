/*
 * Shows one artifact entry in the collection book with an icon, a count, a title and a
 * description. The owning menu assigns the artifact with SetArtifact, and Update redraws the entry
 * from it every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuCollectionArtifact : MonoBehaviour
{
  /// <summary>
  /// The icon cache is static and is filled once by the first entry's Awake, and every later entry
  /// reuses it.
  /// </summary>
  private static Dictionary<string, Sprite> icons;

  public Image icon;

  public Text countText;

  public Text titleText;

  public Text descText;

  public GameObject newBadge;

  public ArtifactManager.Artifact artifact;

  public void SetArtifact(ArtifactManager.Artifact _artifact)
  {
    artifact = _artifact;
  }

  private void Awake()
  {
    if (icons == null)
    {
      icons = new Dictionary<string, Sprite>();
      Sprite[] sprites = Resources.LoadAll<Sprite>("ui/uietc_0");
      foreach (Sprite sprite in sprites)
      {
        // The cache keeps the default icon plus any sprite whose name contains "icon_artifact" and
        // ends in "l". Names that repeat on the sheet are added once.
        if (sprite.name.Equals("icon_artifact_default")
          || (sprite.name.Contains("icon_artifact") && sprite.name.Substring(sprite.name.Length - 1).Equals("l")))
        {
          if (!icons.ContainsKey(sprite.name))
            icons.Add(sprite.name, sprite);
        }
      }
    }
  }

  private void Update()
  {
    if (icons != null && artifact != null)
    {
      if (artifact.count > 0)
      {
        // The icon key is built from the artifact type padded to two digits: type 3 looks up
        // "icon_artifact_03_l".
        icon.sprite = icons[string.Format("icon_artifact_{0:D2}_l", (int)artifact.type)];
        countText.gameObject.SetActive(true);
        countText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("book_artifact_count"), artifact.count);
        descText.gameObject.SetActive(true);
        descText.text = artifact.GetDesc();
      }
      else
      {
        // An artifact with a count of zero shows only its title, with no icon update, count or
        // description.
        descText.gameObject.SetActive(false);
        countText.gameObject.SetActive(false);
      }

      titleText.text = artifact.GetTitle();
    }
  }

  public void ButtonCallback()
  {
  }
}

/*
 * Runs the options screen: sound toggles, care notification toggles, the player's ID and how long
 * ago the cloud save was made. Toggles load from PlayerPrefs and AreaManager.notiType when the
 * screen opens. ValueChanged applies the mute state right away, but SaveOption is what stores it,
 * and SaveOption runs when Escape closes the screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class MenuOption : MonoBehaviour
{
  public Toggle bgmToggle;

  public Toggle fxToggle;

  public Toggle firstCareToggle;

  public Toggle lastCareToggle;

  public Text idText;

  public InputField idField;

  public Text cloudText;

  private void OnEnable()
  {
    bgmToggle.isOn = PlayerPrefs.GetInt("bgmOn", 1) == 1;
    fxToggle.isOn = PlayerPrefs.GetInt("fxOn", 1) == 1;
    // notiType is a bit mask: bit 1 is the first-care notification and bit 2 is the last-care one,
    // so 3 turns on both.
    firstCareToggle.isOn = (AreaManager.instance.notiType & 1) == 1;
    lastCareToggle.isOn = (AreaManager.instance.notiType & 2) == 2;
    BackupValidate();
    Debug.Log(System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
  }

  public void ValueChanged()
  {
    MasterAudio.PlaylistsMuted = !bgmToggle.isOn;
    MasterAudio.MixerMuted = !fxToggle.isOn;
  }

  public void SaveOption()
  {
    // Rebuilds the bit mask from the two toggles, the reverse of the read in OnEnable.
    AreaManager.instance.notiType = (firstCareToggle.isOn ? 1 : 0) | (lastCareToggle.isOn ? 2 : 0);
    PlayerPrefs.SetInt("bgmOn", bgmToggle.isOn ? 1 : 0);
    PlayerPrefs.SetInt("fxOn", fxToggle.isOn ? 1 : 0);
  }

  public void ViewFacebookPage()
  {
    Application.OpenURL("https://facebook.com/000000000000000");
  }

  private void Update()
  {
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      gameObject.SetActive(false);
      SaveOption();
    }
  }

  public void BackupValidate()
  {
    idText.text = GameController.GetUniqueID();
    idField.text = GameController.GetUniqueID();

    // The age shows in the largest unit past its threshold, cut down to a whole number. For
    // example, 30 hours gives "1 days ago", 90 minutes gives "1 hours ago", and anything over 7
    // days shows the save date instead.
    if (CloudManager.instance.IsConnected() && CloudManager.instance.isLoaded)
    {
      long deltaTick = DateTime.UtcNow.Ticks - CloudManager.instance.savedTime.Ticks;
      if (deltaTick / TimeSpan.TicksPerDay > 7)
        cloudText.text = CloudManager.instance.savedTime.ToString("yyyy-MM-dd");
      else if (deltaTick / TimeSpan.TicksPerHour > 24)
        cloudText.text = string.Format("{0} days ago", deltaTick / TimeSpan.TicksPerDay);
      else if (deltaTick / TimeSpan.TicksPerMinute > 60)
        cloudText.text = string.Format("{0} hours ago", deltaTick / TimeSpan.TicksPerHour);
      else if (deltaTick / TimeSpan.TicksPerSecond > 60)
        cloudText.text = string.Format("{0} minutes ago", deltaTick / TimeSpan.TicksPerMinute);
      else
        cloudText.text = string.Format("{0} seconds ago", deltaTick / TimeSpan.TicksPerSecond);
    }
    else
    {
      cloudText.text = "Unconnected";
    }
  }

  public void OnIdFieldSelect()
  {
    // TextEditor is used only to put the ID on the system clipboard when the field is selected.
    TextEditor txtEditor = new TextEditor();
    txtEditor.text = idField.text;
    txtEditor.SelectAll();
    txtEditor.Copy();
  }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Developer panel: shows the player ID and backs up to or restores from the cloud.
/// </summary>
public class DevPanel : MonoBehaviour {

	public GameObject backupBtn, restoreBtn;
	public Text panelDesc;

	void Awake () {
	}

	void OnEnable () {
		panelDesc.text = GameController.GetUniqueID();
	}

	/// <summary>
	/// Backup.
	/// </summary>
	public void Backup () {
		CloudManager.instance.Backup();
	}

	/// <summary>
	/// Restore: fetches the cloud copy, which is restored when it is ahead of local progress.
	/// </summary>
	public void Restore () {
		CloudManager.instance.RequestRecentData();
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every member is empty, so the panel and its buttons do nothing yet.
/// </summary>
public class DevPanel : MonoBehaviour {

	public GameObject backupBtn, restoreBtn;
	public Text panelDesc;

	void Awake () {
	}

	void OnEnable () {
	}

	/// <summary>
	/// Backup.
	/// </summary>
	public void Backup () {
	}

	/// <summary>
	/// Restore.
	/// </summary>
	public void Restore () {
	}
}

using UnityEngine;

/// <summary>
/// Back closes the exit prompt.
/// </summary>
public class PopupExit : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
        {
            gameObject.SetActive(false);
        }
	}
}

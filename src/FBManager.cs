/*
 * Wraps Facebook login, a page-like reward and image sharing, and reports share outcomes to quests
 * or Tapjoy analytics. Awake starts the SDK and hides the like offer once its reward flag is
 * stored. Like opens the page, logging in first if needed, and arms a flag; the next app pause
 * queries the user's likes, and the callback hides the offer, stores the flag and grants gems.
 * ShareFlow waits on the login fields set by LoginCallback before sharing.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FBManager : MonoBehaviour {

	#region Instance
	private static FBManager _instance;
	public static FBManager instance {
		get {
			// Unity's overloaded bool test also treats a destroyed instance as missing, so the
			// scene is searched again and the result cached.
			if (!_instance) {
				_instance = FindObjectOfType (typeof(FBManager)) as FBManager;
			}
			return _instance;
		}
	}
	#endregion

	public GameObject shopFBPanel;
	private bool checkFBPageLike;


	/*
	 * facebook
	 */
	void Awake() {
		FB.Init (OnInitComplete, null);

		checkFBPageLike = false;
		// The 1 is written by LikeCallback after the reward, so the offer stays hidden on later
		// launches.
		if (PlayerPrefs.GetInt ("FBCHZ", 0) == 1) {
			shopFBPanel.SetActive (false);
		}
	}

	void OnInitComplete() {
		Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
		FB.ActivateApp ();
	}

	public delegate void AfterFunc();
	protected AfterFunc func;

	private string lastMsg;
	private byte[] lastTex;

	private bool checkLogin;
	private int loginResult;

	void OnApplicationPause(bool pauseStatus) {
		// 페이지로 갔다가 왔는지 체크
		if (pauseStatus && checkFBPageLike) {
			Debug.Log ("Check Facebook Like");
			checkFBPageLike = false;
			FB.API ("/me/likes/YOUR_PAGE_ID", HttpMethod.GET, LikeCallback, null);
		}
	}

	public void Login(AfterFunc _func) {
		// Kept for LoginCallback to run after a successful login; ShareFlow passes null.
		func = _func;
		List<string> perms = new List<string>();
		perms.Add("public_profile");
		perms.Add("email");
		perms.Add("user_friends");

		FB.LogInWithReadPermissions (perms, LoginCallback);
	}

	private void LoginCallback(IResult result) {
		if (result == null) {
			return;
		}
		if (!string.IsNullOrEmpty(result.Error)) {
			// Errors and cancels set -1 and skip func; any non-null result sets checkLogin at the
			// end, which ends ShareFlow's wait.
			loginResult = -1;
			Debug.Log("Error Response:\n" + result.Error);
		}
		else if (result.Cancelled) {
			loginResult = -1;
			Debug.Log("Login cancelled by Player");
		}
		else if (!string.IsNullOrEmpty(result.RawResult)) {
			loginResult = 1;
			Debug.Log("Login was successful!");
			if (func != null)
				func ();
		}
		checkLogin = true;
	}

	public void Like() {
		if (FB.IsLoggedIn) {
			Application.OpenURL("https://facebook.com/YOUR_PAGE_ID");
			checkFBPageLike = true;
		}
		else {
			// Passing Like as the follow-up means a successful login re-enters this method, which
			// then opens the page.
			Login(Like);
		}
	}

	protected void LikeCallback(IResult result) {
		if (!string.IsNullOrEmpty(result.Error)) {
			Debug.Log("Error Response:\n" + result.Error);
		}
		else if (!string.IsNullOrEmpty(result.RawResult)) {
			var dict = MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
			List<object> listResult = dict ["data"] as List<object>;
			if(listResult.Count > 0)
			{
				Debug.Log ("Success Response:Like");
				shopFBPanel.SetActive (false);
				PlayerPrefs.SetInt ("FBCHZ", 1);
				SeedManager.instance.RewardGem (10);
			}
			else
			{
				Debug.Log ("Success Response:Not");
				shopFBPanel.SetActive (false);
				PlayerPrefs.SetInt ("FBCHZ", 1);
				SeedManager.instance.RewardGem (10);
			}
		} else {
			Debug.Log ("Empty Response\n");
		}
	}

	protected void FeedCallback(IShareResult result) {
		if (!string.IsNullOrEmpty(result.Error)) {
			Debug.Log("Error Response:\n" + result.Error);
		}
		else if (!string.IsNullOrEmpty(result.RawResult)) {
			Debug.Log("Success Response:\n" + result.RawResult);
			// Uses the same quest-or-analytics rule as ShareResult.
			QuestManager.Quest quest = QuestManager.instance.GetActiveQuest ();
			if (UIController.instance.uiMode == UIController.UI_MODE.FIELD) {
				if (quest != null && quest.type == QuestManager.TYPE.SHARE_FIELD) {
					quest.Doing (0);
				}
				else {
					Tapjoy.TrackEvent ("chz", "chz_share", "field");
				}
			}
			else {
				if (quest != null && quest.type == QuestManager.TYPE.SHARE_CHEEZE && UIController.instance.focusArea.GetInstanceID() == AreaManager.instance.GetArea (quest.areaIndex).GetInstanceID()) {
					quest.Doing (0);
				}
				else {
					Tapjoy.TrackEvent ("chz", "chz_share", "chz", UIController.instance.focusArea.GetItemCount().ToString ());
				}
			}
			
		} else {
			Debug.Log ("Empty Response\n");
		}
	}


	/*
	 * fb share
	 */

	public IEnumerator ShareFlow(string msg, Texture2D tex) {
		// Cleared so the wait below lasts until this login's callback; when already logged in both
		// fields are set at once and the wait is skipped.
		checkLogin = false;
		if (!FB.IsLoggedIn) {
			Login (null);
		} else {
			checkLogin = true;
			loginResult = 1;
		}

		while (!checkLogin)
			yield return new WaitForEndOfFrame ();

		if (loginResult == 1) {
            UnityWrapper.ShareToFacebook(tex, ShareResult);
		} else {
			Debug.Log ("CheckLogin : Fail");
		}
			
		yield return null;
	}

    public void ShareResult(bool isSuccess)
    {
        if (isSuccess)
        {
            // A share quest is credited only when it fits the current view: SHARE_FIELD in field
            // mode, SHARE_CHEEZE only if the focused area is the quest's area by instance id;
            // other shares are logged to Tapjoy, with the item count for area shares.
            QuestManager.Quest quest = QuestManager.instance.GetActiveQuest();
            if (UIController.instance.uiMode == UIController.UI_MODE.FIELD)
            {
                if (quest != null && quest.type == QuestManager.TYPE.SHARE_FIELD)
                {
                    quest.Doing(0);
                }
                else
                {
                    Tapjoy.TrackEvent("chz", "chz_share", "field");
                }
            }
            else
            {
                if (quest != null && quest.type == QuestManager.TYPE.SHARE_CHEEZE && UIController.instance.focusArea.GetInstanceID() == AreaManager.instance.GetArea(quest.areaIndex).GetInstanceID())
                {
                    quest.Doing(0);
                }
                else
                {
                    Tapjoy.TrackEvent("chz", "chz_share", "chz", UIController.instance.focusArea.GetItemCount().ToString());
                }
            }
        }
    }
}

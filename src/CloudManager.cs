/*
 * Keeps game progress in sync with a Google Play saved-games snapshot named "backup". Init
 * subscribes to the plugin's static events and connects. Once the player connects,
 * RequestRecentData loads the snapshot. Both load and save results go to ReceivedData, which
 * compares the snapshot's level score with the local one: a higher snapshot is restored and the
 * game reloads scene 0, and a higher local score is backed up again. Backup gathers every
 * manager's state into MiniJSON text. Save conflicts keep the snapshot with the higher level.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using System.Linq;

public class CloudManager : MonoBehaviour {
	private static CloudManager _instance = null;
	/// <summary>
	/// Lazy singleton: the first access finds the scene object and runs Init, so a CloudManager
	/// must already exist in the scene or the Init call hits a null reference.
	/// </summary>
	public static CloudManager instance {
		get {
			if(!_instance)
			{
				//오브젝트가 없을 경우 생성
				_instance = FindObjectOfType<CloudManager>();
				//초기화
				_instance.Init();
			}
			return _instance;
		}
	}

	public GameObject objectBlock;
	public Button objectBackup;
	/// <summary>
	/// Only ReceivedData sets this to true, so IsConnected reports that snapshot data arrived, not
	/// just that a connection was made.
	/// </summary>
	bool isInit;
	public bool isLoaded;
	
	public DateTime savedTime;

	void Init()
	{
		isInit = false;
		objectBlock.SetActive(true);
		objectBackup.gameObject.SetActive(false);

		// OnDestroy removes these same handlers so the static events stop calling into a destroyed
		// object.
		GooglePlaySavedGamesManager.ActionNewGameSaveRequest += ActionNewGameSaveRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
		GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
		GooglePlaySavedGamesManager.ActionConflict += ActionConflict;
		
		GooglePlayConnection.ActionPlayerConnected += RequestRecentData;

		// Connect comes after the subscriptions so the connected event finds RequestRecentData
		// already attached.
		GooglePlayConnection.Instance.Connect();
	}

	void OnDestroy()
	{
		GooglePlaySavedGamesManager.ActionNewGameSaveRequest -= ActionNewGameSaveRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded -= ActionGameSaveLoaded;
		GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
		GooglePlaySavedGamesManager.ActionConflict -= ActionConflict;
		GooglePlayConnection.ActionPlayerConnected -= RequestRecentData;
	}

	public bool IsConnected() {
		return isInit;
	}
	
	public void RequestRecentData() {
		if(objectBlock!=null) objectBlock.SetActive(false);
		if(objectBackup!=null) objectBackup.gameObject.SetActive(true);
		GooglePlaySavedGamesManager.Instance.LoadSpanshotByName("backup");
	}
	
	public string BackupData() {
		Dictionary<string, object> saveData = new Dictionary<string, object>();
		
		// The level score is clickerLv plus the cheeze level of each open area. For example,
		// clickerLv 5 with open areas at 3 and 4 gives 12. ReceivedData repeats this formula for
		// the comparison.
		int level = SeedManager.instance.clickerLv;
		for(int i=0; i<AreaManager.instance.openArea; i++)
			level += AreaManager.instance.GetArea(i).cheeze.level;
		
		saveData.Add("date", DateTime.UtcNow.Ticks.ToString());
		saveData.Add("level", level);
		saveData.Add("seed", SeedManager.instance.GetBackUpData());
		saveData.Add("cheeze", CheezeManager.instance.GetBackUpData());
		saveData.Add("area", AreaManager.instance.GetBackUpData());
		saveData.Add("adventure", AdventureManager.instance.GetBackUpData());
		saveData.Add("quest", QuestManager.instance.GetBackUpData());
		saveData.Add("bonus", BonusManager.instance.GetBackUpData());
		saveData.Add("artifact", ArtifactManager.instance.GetBackUpData());
		saveData.Add("achievement", AchievementManager.instance.GetBackUpData());
		saveData.Add("item", ItemManager.instance.GetBackUpData());
		saveData.Add("tutorial", TutorialManager.instance.GetBackUpData());

		// The keys must match what Restore reads. Seed, area, adventure and tutorial come back as
		// strings, and the rest come back as lists.
		return MiniJSON.Json.Serialize(saveData);
	}
	
	public void Backup() {
		// The button stays disabled until ReceivedData gets non-empty data and turns it on again.
		objectBackup.interactable = false;
		StartCoroutine(MakeScreenshotAndSaveGameData(BackupData()));
	}

	private IEnumerator MakeScreenshotAndSaveGameData(string jsonData)
	{
		// Wait until render thread completes rendering frame.
		yield return new WaitForEndOfFrame();
		
		// ReadPixels needs the finished frame, hence the wait above. Only the single pixel at the
		// origin is copied for the cover image.
		Texture2D Screenshot;
		Screenshot = new Texture2D(1, 1, TextureFormat.RGB24, false);
		Screenshot.ReadPixels(new Rect(0, 0, 1, 1), 0, 0);
		Screenshot.Apply();

		GooglePlaySavedGamesManager.Instance.CreateNewSnapshot("backup", "ChzFarm", Screenshot, jsonData, (long) Time.realtimeSinceStartup * 1000);
	}
	
	public void Restore(Dictionary<string, object> data) {
		SeedManager.instance.SetBackupData((string) data["seed"]);
		CheezeManager.instance.SetBackupData(Array.ConvertAll(((List<object>) data["cheeze"]).ToArray(), o => o.ToString()));
		AreaManager.instance.SetBackupData((string) data["area"]);
		AdventureManager.instance.SetBackupData((string) data["adventure"]);
		QuestManager.instance.SetBackupData(Array.ConvertAll(((List<object>) data["quest"]).ToArray(), o => o.ToString()));
		BonusManager.instance.SetBackupData(Array.ConvertAll(((List<object>) data["bonus"]).ToArray(), o => o.ToString()));
		ArtifactManager.instance.SetBackupData(Array.ConvertAll(((List<object>) data["artifact"]).ToArray(), o => o.ToString()));
		AchievementManager.instance.SetBackupData(Array.ConvertAll(((List<object>) data["achievement"]).ToArray(), o => o.ToString()));
		ItemManager.instance.SetBackupData(Array.ConvertAll(((List<object>) data["item"]).ToArray(), o => o.ToString()));
		TutorialManager.instance.SetBackupData((string) data["tutorial"]);
		
		// Once every manager has taken its data, prefs are saved and scene 1 is swapped for scene
		// 0, so the game starts again from the restored state.
		SecurePlayerPrefs.Save();
		AdController.instance.HideBanner();
		SceneManager.UnloadScene(1);
		SceneManager.LoadScene(0);
	}

	public void ReceivedData(string stringData) {
		// This is set even when the snapshot is empty, so IsConnected turns true either way.
		isInit = true;
		
		if(!string.IsNullOrEmpty(stringData)) {
			isLoaded = true;
			objectBackup.interactable = true;
			Dictionary<string, object> data = (Dictionary<string, object>) MiniJSON.Json.Deserialize(stringData);
			
			savedTime = new DateTime(long.Parse((string) data["date"]), System.DateTimeKind.Utc);
			// MiniJSON returns integers as long, so a direct int cast would fail. Hence the double
			// cast.
			int level = (int) (long) data["level"];
			int currentLevel = SeedManager.instance.clickerLv;
			for(int i=0; i<AreaManager.instance.openArea; i++)
				currentLevel += AreaManager.instance.GetArea(i).cheeze.level;
			
			// If the snapshot has 15 and local has 12, the snapshot is restored and the early
			// return skips BackupValidate. If local has 20, a backup runs. If both are equal, only
			// validation runs.
			if(level>currentLevel) { //load
				Restore(data);
				return;
			} else if(currentLevel>level) { //save
				Backup();
			}

			PopupManager.instance.popupOption.GetComponent<MenuOption>().BackupValidate();
		} else {
			// An empty snapshot means nothing has been stored yet, so the current state is
			// written.
			Backup();
		}
	}

	void ActionNewGameSaveRequest()
	{
        Debug.Log("New  Game Save Requested, Creating new save..");
	}

	/// <summary>
	/// After a save, the saved data returns through ReceivedData. If the local level hasn't changed
	/// since then, the two scores are equal and no further backup starts.
	/// </summary>
	void ActionGameSaveLoaded(GP_SpanshotLoadResult result) {
		if(result == null) {return;}

		Debug.Log("ActionGameSaveLoaded: " + result.Message);
		if(result.IsSucceeded) {
			Debug.Log("Snapshot.Title: " + result.Snapshot.meta.Title);
			Debug.Log("Snapshot.Description: " + result.Snapshot.meta.Description);
			Debug.Log("Snapshot.CoverImageUrl): " + result.Snapshot.meta.CoverImageUrl);
			Debug.Log("Snapshot.LastModifiedTimestamp: " + result.Snapshot.meta.LastModifiedTimestamp);
			Debug.Log("Snapshot.stringData: " + result.Snapshot.stringData);
			ReceivedData(result.Snapshot.stringData);
		}
	}

	void ActionGameSaveResult(GP_SpanshotLoadResult result) {
		if(result == null) {return;}
		Debug.Log("ActionGameSaveResult: " + result.Message);
		if(result.IsSucceeded) {
            ReceivedData(result.Snapshot.stringData);
		}
	}

	void ActionConflict(GP_SnapshotConflict result) {
		if(result == null) {return;}

        Debug.Log("Conflict Detected: "); 
        GP_Snapshot server_snapshot  = result.Snapshot;
        GP_Snapshot local_snapshot   = result.ConflictingSnapshot;

		Dictionary<string, object> server_data = (Dictionary<string, object>) MiniJSON.Json.Deserialize(server_snapshot.stringData);
		int server_level = (int) (long) server_data["level"];
		Dictionary<string, object> local_data = (Dictionary<string, object>) MiniJSON.Json.Deserialize(local_snapshot.stringData);
		int local_level = (int) (long) local_data["level"];
		// On a tie the server snapshot wins, because the local one is chosen only when it is
		// strictly higher.
		GP_Snapshot snapshot = local_level > server_level ? local_snapshot : server_snapshot;
		result.Resolve(snapshot);
	}

	#region IOS CLOUD



	void HandleOnStoreDidChangeExternally(List<iCloudData> changedData)  {
	}

	/// <summary>
	/// On success it fetches data the same way as after a Google Play connection.
	/// </summary>
	void OnCloundInitAction(ISN_Result result)  {
		if(result != null && result.IsSucceeded) {
			RequestRecentData();
		}
	}

	/// <summary>
	/// Non-empty iCloud data takes the same comparison path through ReceivedData.
	/// </summary>
	void OnCloudDataReceivedAction(iCloudData data) {
		if(data == null) {return;}
		
		if(!data.IsEmpty) {
			ReceivedData(data.stringValue);
		}
    }
    #endregion
}

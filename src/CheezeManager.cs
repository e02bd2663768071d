/*
 * Singleton that, on first access, spawns Const.Chz_Count cheeze objects named chz_001 onward,
 * each with its own skeleton data. It saves and restores them as one string per cheeze under the
 * SecurePlayerPrefs key "cheeze_array", matched by array index.
 */
using UnityEngine;
public class CheezeManager : MonoBehaviour
{
	private static CheezeManager _instance = null;
	/// <summary>
	/// The first access finds the scene's manager and runs Init once; later accesses reuse the
	/// cached instance.
	/// </summary>
	public static CheezeManager instance { get {
			if(!_instance) {
				_instance = FindObjectOfType<CheezeManager>();
				_instance.Init();
			}
			return _instance;
	}}

	private Cheeze[] cheezeList;

	private void Init() {
		cheezeList = new Cheeze[Const.Chz_Count];
		for (int i = 0; i < cheezeList.Length; i++) {
			// Spawned at x = i, y = -2. The D3 name, such as chz_001 for i = 0, is the prefix the
			// cheeze uses for resource paths and localization terms.
			GameObject cheezeObject = (GameObject)Instantiate(Resources.Load("Cheeze"), new Vector3(i, -2), Quaternion.identity);
			cheezeObject.name = string.Format("chz_{0:D3}", i + 1);
			cheezeObject.transform.SetParent (transform, false);
			cheezeList [i] = cheezeObject.GetComponent<Cheeze> ();
			Spine.Unity.SkeletonAnimation skeleton = cheezeObject.GetComponent<Spine.Unity.SkeletonAnimation> (); 
			skeleton.skeletonDataAsset = Resources.Load<Spine.Unity.SkeletonDataAsset> (string.Format ("{0}/{0}_SkeletonData", cheezeObject.name));
			skeleton.Initialize (true);
		}
	}

	public Cheeze[] GetList() {
		return cheezeList;
	}

	public Cheeze GetCheeze(int index) {
		return cheezeList[index];
	}

	/// <summary>
	/// Returns -1 when the cheeze isn't in the list.
	/// </summary>
	public int GetIndexOfCheeze(Cheeze chz) {
		for (int i = 0; i < cheezeList.Length; i++) {
			if(cheezeList[i].GetInstanceID() == chz.GetInstanceID()) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Only writes the strings; they reach the cheeze objects on the next LoadData.
	/// </summary>
	public void SetBackupData(string[] data) {
		SecurePlayerPrefs.SetStringArray("cheeze_array", data);
	}

	public string[] GetBackUpData() {
		string[] backup = new string[cheezeList.Length];
		for(int i = 0;i < cheezeList.Length;++i) {
			backup[i] = cheezeList[i].StringData();
		}
		return backup;
	}

	/// <summary>
	/// Entry i goes to cheeze i. Empty entries keep their cheeze as it is, and loaded ones are put
	/// back at their spawn position.
	/// </summary>
	public void LoadData() {
		
		if(SecurePlayerPrefs.HasKey("cheeze_array")) {
			string[] data = SecurePlayerPrefs.GetStringArray("cheeze_array", null);
			if(data != null && data.Length > 0) {
				for(int i = 0;i < data.Length;++i) {
					if(!string.IsNullOrEmpty(data[i])) {
						cheezeList[i].ParseData(data[i]);
						cheezeList[i].localTransform.SetParent(transform);
						cheezeList[i].localTransform.localPosition = new Vector3(i, -2);
					}
				}
			}
		}
	}

	public void SaveData() {
		SecurePlayerPrefs.SetStringArray("cheeze_array", GetBackUpData());
	}
}

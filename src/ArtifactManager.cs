/*
 * Keeps one artifact counter for each TYPE value, indexed by the enum's integer. Each counter is
 * saved as a "count@badge" string, in enum order. Other managers read effectAmount to scale
 * production and care drain.
 */
using System;
using UnityEngine;
using I2.Loc;

public class ArtifactManager : MonoBehaviour {

	private static ArtifactManager _instance;
	public static ArtifactManager instance {
		get {
			if (!_instance) {
				_instance = GameObject.FindObjectOfType<ArtifactManager>();
				_instance.Init();
			}
			return _instance;
		}
	}

	private Artifact[] artifactList; 

	public enum TYPE {
		CHZ_PRODUCT,
		TAP_PRODUCT,
		ADV_ITEM_CHZ,
		ADV_TAP_ATK,
		CHZ_STACK,
		ADV_ITEM_ARTIFACT,
		ADV_REWARD_SEED
	}

	private void Init () {
		// Creates one slot per enum value, so GetArtifact can index directly by (int)type.
		artifactList = new Artifact[Enum.GetValues(typeof(TYPE)).Length];
		for (int i = 0; i < artifactList.Length; i++) {
			artifactList[i] = new Artifact((TYPE)i);
		}
	}

	public Artifact GetArtifact (TYPE _type) {
		return artifactList[(int)_type];
	}

	public Artifact[] GetList () {
		return artifactList;
	}

	public void LoadData () {
		if (SecurePlayerPrefs.HasKey("artifact_array")) {
			string[] data = SecurePlayerPrefs.GetStringArray("artifact_array");
			if (data != null && data.Length > 0) {
				// Saved entries are matched to artifacts by position, so the stored order must
				// follow the enum order.
				for (int i = 0; i < data.Length; i++) {
					artifactList[i].ParseData(data[i]);
				}
			}
		}
	}

	public void SaveData () {
		SecurePlayerPrefs.SetStringArray("artifact_array", GetBackUpData());
	}
	
	public void SetBackupData (string[] data) {
		SecurePlayerPrefs.SetStringArray("artifact_array", data);
	}
	
	public string[] GetBackUpData () {
		string[] result = new string[artifactList.Length];
		
		for (int i = 0; i < artifactList.Length; i++) {
			result[i] = artifactList[i].StringData();
		}
		
		return result;
	}

	public class Artifact {

		public readonly TYPE type;
		public int count;
		public bool badge;
		
		public Artifact (TYPE _type) {
			this.type = _type;
			this.count = 0;
			this.badge = false;
		}

		/// <summary>
		/// Each artifact shifts the factor by 1%. Ten CHZ_STACK artifacts give 0.9, which slows
		/// care drain, while ten of any other type give 1.1.
		/// </summary>
		public float effectAmount {
			get { 
				if (type == TYPE.CHZ_STACK) {
					return (100 - count)/100f;
				} else {
					return (100 + count)/100f;
				}
			}
		}

		/// <summary>
		/// badge flags a newly gained artifact, and it is saved together with the count.
		/// </summary>
		public void GetArtifact () {
			count += 1;
			badge = true;
		}

		public string GetTitle () {
			return LocalizationManager.GetTermTranslation(string.Format("artifact_{0:D2}_name", (int)type));
		}

		public string GetDesc () {
			return string.Format(LocalizationManager.GetTermTranslation(string.Format("artifact_{0:D2}_description", (int)type)), count);
		}
		
		public void ParseData (string data) {
			// The format is "count@badge". Text without '@' makes parts[1] go out of range, and a
			// failed parse leaves 0 or false.
			string[] parts = data.Split(new char[] { '@' });

			int.TryParse(parts[0], out count);
			bool.TryParse(parts[1], out badge);
		}

		public string StringData () {
			// Example: count 3 with badge set gives "3@True", which ParseData reads back.
			return string.Format("{0}@{1}", count, badge);
		}
	}
}

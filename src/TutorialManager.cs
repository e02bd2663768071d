using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Spine.Unity;

public class TutorialManager : MonoBehaviour {
	//싱글톤
	private static TutorialManager _instance;
	
	public enum TYPE { INTRO, MENU_LVUP,
		GET_QUEST, MENU_ADV_SEND, MENU_ADV_ING, MENU_ADV_RESULT,
		MENU_SHOP, MENU_BOOK, MENU_ACHIEVEMENT, PET_MODE, NEED_CARE, SHARE_SNS, NAVIGATION,
		PUB_OPEN, PUB_INTRO, PUB_MINIGAME, PUB_COSTUME, SHARE_FIELD, SHARE_FIELD_ZOOM,
		SHARE_PET
	};

	public int tutorialIndex;
	public RuntimeAnimatorController[] animatorController;

	public RuntimeAnimatorController openSlotController;
	
	public Spine.Unity.SkeletonAnimation chzSpine;
	
	Animator animator;
	int currentIndex;

	public Text openChzName;

	[HideInInspector] public bool isShow = false;

	public GameObject touchGuard;

	public static TutorialManager instance {
		get {
			if(!_instance) {
				//오브젝트가 없을 경우 생성
				_instance = FindObjectOfType<TutorialManager>();
				//초기화
				_instance.Init();
			}
			return _instance;
		}
	}

	void Init() {
		animator = GetComponent<Animator>();
		isShow = false;
	}

	public void SetBackupData(string data) {
		string[] datas = data.Split('@');
		for(int i=0; i<datas.Length; i++) {
			if(datas[i].Length > 0 && datas[i].Equals("1"))
				PlayerPrefs.SetInt("tutorial_"+i+"_end", 1);
		}
	}

	public string GetBackUpData() {
		System.Text.StringBuilder data = new System.Text.StringBuilder();
		for(int i=0; i<System.Enum.GetValues(typeof(TYPE)).Length; i++)
			data.AppendFormat("{0}@", PlayerPrefs.GetInt("tutorial_"+i+"_end"));
		return data.ToString();
	}

	public void ShowOpenArea(string name) {
		tutorialIndex = -1;
		currentIndex = 0;
		chzSpine.Initialize(true);
		animator.runtimeAnimatorController = openSlotController;
		animator.Play("OpenEvent_00");
		openChzName.text = string.Format(I2.Loc.ScriptLocalization.Get("OpenSlotEvent_01"), name);
	}

	//튜토리얼 시작
	public void ViewTutorial(TYPE type) {
		if(isShow) return;

		tutorialIndex = (int) type;
#if !UNITY_EDITOR
		TapjoyUnity.Tapjoy.TrackEvent("tutorial", "start_"+tutorialIndex, 1);	
#endif
		if(!PlayerPrefs.HasKey("tutorial_"+tutorialIndex+"_end")) {
			UIController.instance.menuController.UnFold();
			if(TYPE.GET_QUEST == type && UIController.instance.uiMode == UIController.UI_MODE.PET)
				UIController.instance.ZoomOut();

			isShow = true;
			chzSpine.Initialize(true);
			animator.runtimeAnimatorController = animatorController[tutorialIndex];
			currentIndex = 0;
			animator.Play("tutorial_"+tutorialIndex.ToString("D2") + "_" + currentIndex.ToString("D2"));
		}
	}

	//튜토리얼 끝
	public void EndTutorial() {
#if !UNITY_EDITOR
		TapjoyUnity.Tapjoy.TrackEvent("tutorial", "end_"+tutorialIndex, 1);	
#endif
		isShow = false;
		PlayerPrefs.SetInt("tutorial_"+tutorialIndex+"_end", 1);
		PlayerPrefs.Save();
	}

	//다음 애니메이션
	public void NextAnimation() {
		currentIndex++;
		animator.Play("tutorial_"+tutorialIndex.ToString("D2") + "_" + currentIndex.ToString("D2"));
	}

	public void PlayCheeze(string anim) {
		StartCoroutine(PlaySpine(anim));
	}

	IEnumerator PlaySpine(string anim) {
		while(chzSpine.state==null) yield return null;
		chzSpine.state.SetAnimation(0, anim, true);
		yield return null;
	}

	public void CheezeColorOut(float sec) {
		StartCoroutine(CheezeColor(false, sec));
	}

	public void CheezeColorIn(float sec) {
		StartCoroutine(CheezeColor(true, sec));
	}

	IEnumerator CheezeColor(bool fadeIn, float sec) {
		float delta = sec>0 ? Time.deltaTime / sec : 1f;
		float c = (chzSpine.skeleton.r + chzSpine.skeleton.g + chzSpine.skeleton.b) / 3f;
		while((fadeIn&&c<1) || (!fadeIn&&c>0)) {
			if(fadeIn) {if(c+delta>1) c=1; else c+=delta;}
			else {if(c-delta<0) c=0; else c-=delta;}
			chzSpine.skeleton.SetColor(new Color(c, c, c));
			yield return new WaitForEndOfFrame();
		}
	}

	public void Scroll(float y) {
		GameController.instance.Navigate(new Vector2(0, y));
	}

	public void PubOpen() {
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("line_open");
		AreaManager.instance.pubEntrance.Play("PubToFieldEvent");
		ParticleSystem particle = AreaManager.instance.pubEntrance.GetComponentInChildren<ParticleSystem>();
		particle.Play();
	}
}

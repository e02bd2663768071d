/*
 * Animates one pooled seed sprite along an arc from a start point until it falls below a landing
 * height, then fades it out and deactivates it. Throw sets up a player tap throw with a floating
 * "+amount" label and a sound, while ThrowByCheeze sets up a label-less throw starting at either
 * screen side. Update drives the THROW and DROP phases, and a user throw credits production and
 * achievements at the moment it lands. STAY marks the object idle, so SeedManager can reuse it,
 * and callers run Reset before either throw method.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class Seed : MonoBehaviour {
	public enum STATE {
		THROW,
		DROP,
		STAY
	}
	public enum TYPE {
		USER,
		CHEEZE
	}

	public float height;
	public float delay;

	public STATE state;
	public TYPE type;

	public Unit pdAmount;
	public CanvasGroup textGroup;

	#region BEGIN/DROP_POSITION
	
	Vector2 begin;
	Vector2 end;
	Vector2 dir;

	#endregion

	#region COMPONENT

	Transform localTrans;
	Image image;
	RectTransform imgTrans;
	Text text;
	RectTransform txtTrans;

	#endregion

	#region TEXT_POSITION_COLOR

	/// <summary>
	/// t is the time since the current phase began; check is the time since the last user throw and
	/// is read by IsClicker.
	/// </summary>
	float t;
	float check;

	Color textColor = new Color(246 / 255f, 1, 0, 1);
	
	#endregion

	void Awake () {
		localTrans = transform;
		image = GetComponentInChildren<Image>();
		imgTrans = image.rectTransform;
		text = GetComponentInChildren<Text>();
		txtTrans = text.rectTransform;
		// Starting in STAY lets the pool treat a freshly instantiated seed as free.
		state = STATE.STAY;
	}

	void Update () {
		check += Time.deltaTime;
		if(state == STATE.THROW) {
			t += Time.deltaTime;
			// With delay 1 and t 0.5, d is 0.5 and sin(PI*0.5) is 1, so the sprite sits at begin.y
			// + height*100, the top of the arc.
			float d = t / delay;
			if(d > 1) d = 1;
			imgTrans.anchoredPosition = new Vector2(begin.x + (dir.x * d), begin.y + Mathf.Sin(Mathf.PI * d) * height * 100);

			imgTrans.eulerAngles = new Vector3(0, 0, imgTrans.eulerAngles.z + 720 * Time.deltaTime);

			if(textGroup.alpha > 0) {
				// The label stays fully opaque for 0.3 s, then fades at 5 per second, which takes
				// 0.2 s.
				if(t > 0.3f) textGroup.alpha -= Time.deltaTime * 5;
				// At alpha 1 the whole offset is subtracted from textColor, and as alpha falls the
				// colour moves back toward textColor.
				text.color = textColor - (new Color(100, 44, -43, 0) / 255 * textGroup.alpha);
				txtTrans.anchoredPosition =  txtTrans.anchoredPosition + new Vector2(53, 64) * Time.deltaTime * 2;
			}

			// The start y (200) is always below the landing height (425 to 470), so without the
			// halfway check the seed would land on its first frame.
			if(d > 0.5f) {
				if(imgTrans.anchoredPosition.y < end.y) {
					t = 0;
					state = STATE.DROP;
					// Only user throws credit production, because cheese throws carry a zero
					// amount.
					if(type == TYPE.USER) {
						SeedManager.instance.ProductSeed(pdAmount);
                        AchievementManager.instance.GetAchievement(AchievementManager.TYPE.TAP_COUNT).Doing(Unit.one);
                        AchievementManager.instance.GetAchievement(AchievementManager.TYPE.TAP_PRODUCT).Doing(pdAmount);
					}
				}
			}
		}
		else if(state == STATE.DROP) {
			t += Time.deltaTime;
			// Alpha drops by 1.25 per second, so 0.8 s removes a full 1.0.
			if(t < 0.8f) image.color = new Color(1, 1, 1, image.color.a - Time.deltaTime * 1.25f);
			else {
				gameObject.SetActive(false);
				state = STATE.STAY;
			}
		}
	}

	public void SetParent(Transform parent, bool worldPositionStays) {
		localTrans.SetParent(parent, worldPositionStays);
	}

	public void Throw() {
		type = TYPE.USER;
		state = STATE.THROW;

		image.sprite = SeedManager.instance.GetSeedImage();
		image.SetNativeSize();

		t = 0;
		check = 0;
		// The tap product is multiplied by the player-product bonus while that bonus is active.
		pdAmount = SeedManager.instance.GetProductAmount();
		if(BonusManager.instance.IsActive(BonusManager.TYPE.PLAYER_PRODUCT)) {
			pdAmount *= BonusManager.instance.GetBonus(BonusManager.TYPE.PLAYER_PRODUCT).effectAmount;
		}

		txtTrans.anchoredPosition = new Vector2(218, 433);
		text.text = string.Format("+{0}", pdAmount.ToUnitString());
		textGroup.alpha = 1;
		text.color = textColor - (new Color(100, 44, -43, 0) / 255 * textGroup.alpha);

		imgTrans.eulerAngles = new Vector3(0, 0, Random.Range(0, 360));
		float s = Random.Range(0.6f, 0.7f);
		imgTrans.localScale = new Vector2(s, s);

		// Both x values fall between -200 and 240, and the landing height falls between 425 and
		// 470.
		begin = new Vector2(Random.Range(-2f, 2.4f) * 100, 200);
		end = new Vector2(Random.Range(-2f, 2.4f) * 100, Random.Range(4.25f, 4.7f) * 100);
		dir = end - begin;
		
		if(!UIController.instance.IsMenu())
        MasterAudio.PlaySoundAndForget("clicker_touch");
	}

	public void ThrowByCheeze(Cheeze chz) {
		type = TYPE.CHEEZE;
		state = STATE.THROW;

		image.sprite = SeedManager.instance.GetSeedImage(chz);
		image.SetNativeSize();

		t = 0;
		pdAmount = Unit.zero;
		textGroup.alpha = 0;

		imgTrans.eulerAngles = new Vector3(0, 0, Random.Range(0, 360));
		imgTrans.localScale = Vector3.one;

		// The start x is 480 to 500 and is mirrored to the left side for about half of the throws.
		begin = new Vector2(Random.Range(4.8f, 5f) * 100, 200);
		if(Random.Range(-1f, 1f) >= 0) begin.x *= -1;
		end = new Vector2(Random.Range(-2f, 2.4f) * 100, Random.Range(4.25f, 4.7f) * 100);
		dir = end - begin;
	}

	/// <summary>
	/// Holds for the first second after a user throw while the object is active, and SeedManager
	/// sums the pdAmount of these seeds.
	/// </summary>
	public bool IsClicker() {
		return (isActiveAndEnabled && type == TYPE.USER && check < 1f);
	}

	/// <summary>
	/// Clears the fade, position and scale left by a previous throw and reactivates the object that
	/// DROP switched off.
	/// </summary>
	public void Reset() {
		gameObject.SetActive(true);
		state = STATE.STAY;
		image.color = Color.white;
		imgTrans.anchoredPosition = Vector2.zero;
		imgTrans.localScale = Vector3.one;
	}
}

/*
 * Animates a seed icon thrown in an arc across the UI with an amount label, then fades it and
 * hides the object; Throw starts a run and Update steps it from THROW to DROP to STAY.
 */
using UnityEngine;
using UnityEngine.UI;

public class FxSeed : MonoBehaviour {

	public RectTransform rtTransform;

	public Image img;
	public Text text;
	public CanvasGroup textGroup;

	private Vector2 beginPos, endPos;
	private Vector2 delta;
	public float moveX;

	private float tick;

	public enum STATE {
		THROW, DROP, STAY
	}
	public STATE state;

	public void Throw (Unit amount) {
		gameObject.SetActive (true);
		img.color = Color.white;
		text.text = amount.ToUnitString ();
		textGroup.alpha = 0.0f;
		beginPos = new Vector2 (200.0f, -120.0f);
		// Landing x is random in [-250, 250] from a fixed start; delta.x also sets the spin rate
		// in degrees per second.
		endPos = new Vector2 (Random.Range(-250.0f, 250.0f), -160.0f);
		delta = endPos - beginPos;
		tick = 0.0f;
		moveX = 0.0f;
		state = STATE.THROW;
	}

	public void Reset () {
		state = STATE.STAY;
		rtTransform.anchoredPosition = beginPos;
		textGroup.alpha = 0.0f;
		gameObject.SetActive (false);
	}

	void Update () {
		tick += Time.deltaTime;
		if (state == STATE.THROW) {
			img.rectTransform.Rotate (new Vector3 (0.0f, 0.0f, Time.deltaTime * delta.x));
			if (tick > 1.0f) {
				tick = 1.0f;
				state = STATE.DROP;
				textGroup.alpha = 1.0f;
			}
			// Both halves meet at tick 0.5: -120 + 200 = 80 and -160 + 240 = 80; at tick 1 the y
			// is -160, the landing height.
			if (tick < 0.5f) {
				rtTransform.anchoredPosition = new Vector2 (moveX + beginPos.x + delta.x * tick, beginPos.y + Mathf.Sin (Mathf.PI * tick) * 200.0f);
			} else {
				rtTransform.anchoredPosition = new Vector2 (moveX + beginPos.x + delta.x * tick, endPos.y + Mathf.Sin (Mathf.PI * tick) * 240.0f);
			}
		} else if (state == STATE.DROP) {
			rtTransform.anchoredPosition = new Vector2 (moveX + endPos.x, endPos.y);
			img.color = new Color (1.0f, 1.0f, 1.0f, img.color.a - Time.deltaTime * 2.0f);
			textGroup.alpha -= Time.deltaTime;
			if (textGroup.alpha <= 0.0f) {
				state = STATE.STAY;
				rtTransform.anchoredPosition = beginPos;
				gameObject.SetActive (false);
			}
		}
	}

}

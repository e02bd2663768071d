/*
 * Drives the basket UI on each Tick. It fades the canvas group to match the UI mode and keeps the
 * particle alpha in step with the public alpha field. It also switches the bonus animation and
 * particles when the PLAYER_PRODUCT bonus starts or ends. BasketAnimate plays the tap animation,
 * choosing the bonus variant while that bonus is active.
 */
using UnityEngine;

public class Basket : MonoBehaviour {

	private static Basket _instance;
	public static Basket instance {
		get {
			if (!_instance) {
				_instance = GameObject.FindObjectOfType<Basket>();
				_instance.Init();
			}
			return _instance;
		}
	}
	public Animator basketAnimator;
	public ParticleSystem basketParticle;
	public Transform seedGroup;

	private CanvasGroup canvasGroup;
	public float alpha;

	private Renderer particleRenderer;
	
	private void Init () {
		canvasGroup = GetComponent<CanvasGroup>();
		particleRenderer = basketParticle.GetComponent<Renderer>();
		particleRenderer.sortingLayerName = "UI";
		particleRenderer.sortingOrder = -9;
	}
	
	public void Tick () {
		// The basket fades out in PET mode and fades in in FIELD mode, at twice the zoom speed.
		if (canvasGroup.alpha > 0 && UIController.instance.uiMode == UIController.UI_MODE.PET) {
			canvasGroup.alpha -= Time.deltaTime * Const.zoomSpeed * 2f;
		} else if (canvasGroup.alpha < 1 && UIController.instance.uiMode == UIController.UI_MODE.FIELD) {
			canvasGroup.alpha += Time.deltaTime * Const.zoomSpeed * 2f;
		}

		if (basketParticle.isPlaying) {
			// Only the alpha channel is replaced, taken from the alpha field; the color channels
			// are kept.
			particleRenderer.material.color = new Color(particleRenderer.material.color.r, particleRenderer.material.color.g, particleRenderer.material.color.b, alpha);
		}

		if (BonusManager.instance.IsActive(BonusManager.TYPE.PLAYER_PRODUCT)) {
			// The animator bool also serves as the stored state, so Play and Stop run once per
			// bonus change rather than every frame.
			if (!basketAnimator.GetBool("isBonus")) {
				basketAnimator.SetBool("isBonus", true);
				basketParticle.Play();
			}
		} else if (!BonusManager.instance.IsActive(BonusManager.TYPE.PLAYER_PRODUCT) && basketAnimator.GetBool("isBonus")) {
			basketAnimator.SetBool("isBonus", false);
			basketParticle.Stop();
		}
	}

	public void BasketAnimate () {
		var bonus = BonusManager.instance.GetBonus(BonusManager.TYPE.PLAYER_PRODUCT);
		if (bonus.IsActive()) {
			// Layer -1 with time 0 restarts the clip from its beginning, even if it is already
			// playing.
			basketAnimator.Play("basket_touch_tapbonus", -1, 0f);
		} else {
			basketAnimator.Play("basket_touch", -1, 0f);
		}
	}
}

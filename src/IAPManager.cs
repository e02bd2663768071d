using UnityEngine;

/// <summary>
/// Buys the six gem packs through the store. A paid pack grants its gems and removes the ads;
/// the gem reward saves the game.
/// </summary>
public class IAPManager : MonoBehaviour {
	private static IAPManager _instance;
	public static IAPManager instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType<IAPManager>();
			}
			return _instance;
		}
	}

	// Store order: the shop's buttons, the product IDs gem_1..gem_6 and the Const.IAP_* arrays.
	public enum ITEM { GEM_1, GEM_2, GEM_3, GEM_4, GEM_5, GEM_6 }

	void OnEnable() {
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinished;
	}

	void OnDisable() {
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= OnPurchaseFlowFinished;
	}

	public void BuyItem(ITEM item) {
		UM_InAppPurchaseManager.instance.Purchase(ProductId(item));
	}

	static string ProductId(ITEM item) {
		return string.Format("gem_{0}", (int)item + 1);
	}

	void OnPurchaseFlowFinished(UM_PurchaseResult result) {
		if (!result.isSuccess) return;

		for (int i = 0; i < Const.IAP_GET.Length; i++) {
			if (ProductId((ITEM)i) == result.product.id) {
				SeedManager.instance.removeAd = true;
				AdController.instance.HideBanner();
				SeedManager.instance.RewardGem(Const.IAP_GET[i]);
			}
		}
	}
}

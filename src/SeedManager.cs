/*
 * Holds the player's seed Unit, gems, coins and tickets, the clicker level, and a growing pool of
 * Seed objects. Tick is called from outside each frame: it advances the tap cooldown,
 * auto-collects while the auto bonus is on, totals the production of seeds thrown within the last
 * second, and recharges tickets. CollectSeed and CollectSeedFromCheeze pick a pool slot
 * round-robin and launch it, and the Seed calls ProductSeed when it lands. Skip converts time
 * spent away into production and tickets. State is saved as one '@'-joined string through
 * SecurePlayerPrefs, and LoadData then fetches the basket rows that GetProductAmount and
 * LevelUpCost read.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class SeedManager : MonoBehaviour {

	static SeedManager _instance;
	/// <summary>
	/// Init runs only on the first access that finds no cached instance, resetting all currencies
	/// to their starting values.
	/// </summary>
	public static SeedManager instance { 
		get {
			if(!_instance) {
				_instance = FindObjectOfType<SeedManager>();
                _instance.Init();
            }

			return _instance;
		}
	}

    public double initSeed;
	public int initGem;

    public Unit seedAmount;
	int gemAmount;
	int coinAmount;
	int ticketAmount;
	float ticketTimer;
	public bool removeAd;

	public int clickerLv;

	[HideInInspector]
	public int adCount;
	List<Seed> seedList;
	int seedIndex;
	float timer;

	/// <summary>
	/// Static, so the sprite table is shared and only filled once.
	/// </summary>
	static Dictionary<string, Sprite> seedImage;

	public Unit totalPdAmount;

	float delay;

    Data.BasketData currentData;
    Data.BasketData nextData;

    void Init() {
        seedList = new List<Seed>();
        seedIndex = 0;

        if(seedImage == null) {
            seedImage = new Dictionary<string, Sprite>();
            for(int i = 1; i <= 2; i++) {
                var sprites = Resources.LoadAll<Sprite>(string.Format("layout/obj_clicker", i));
                for(int j = 0; j < sprites.Length; j++) {
                    if(sprites[j].name.Contains("seed_")) {
                        // When two sprites share a name, the first one loaded is kept.
                        if(!seedImage.ContainsKey(sprites[j].name)) {
                            seedImage.Add(sprites[j].name, sprites[j]);
                        }
                    }
                }
            }
        }

        seedAmount = Unit.Parse(initSeed);
        gemAmount = initGem;
        clickerLv = 1;
        adCount = 0;
        coinAmount = 0;
        // Tickets start full, so the recharge in Tick stays idle until one is spent.
        ticketAmount = Const.Ticket_Max;
        ticketTimer = Const.Ticket_Charge_Timer;
    }

    public void Tick() {
        delay += Time.deltaTime;

        if(BonusManager.instance.IsActive(BonusManager.TYPE.AUTO_PRODUCT)) {
            timer += Time.deltaTime;
            // Allows at most one automatic collect per 0.1 s, and the timer only advances while
            // the bonus is active.
            if(timer >= 0.1f) {
                timer = 0;
                instance.CollectSeed(true);
            }
        }

        // Recomputed from scratch every frame, counting only seeds for which IsClicker holds.
        totalPdAmount = Unit.zero;
        for(int i=0 ; i<seedList.Count ; i++) {
            if(seedList[i].IsClicker()) {
                totalPdAmount += seedList[i].pdAmount;
            }
        }

        // Tickets recharge one per charge interval, and only while below the maximum.
        if(ticketAmount < Const.Ticket_Max) {
            ticketTimer -= Time.deltaTime;
            if(ticketTimer < 0) {
                ticketTimer = Const.Ticket_Charge_Timer;
                ticketAmount++;
            }
        }
    }

    /// <summary>
    /// 실행 떠나서 기다린 시간을 환산하여 보상 모아두고 티켓 충전
    /// </summary>
    /// <param name="dt"></param>
    public void Skip(float dt) {
        var effectBonus = BonusManager.instance.GetBonus(BonusManager.TYPE.PLAYER_PRODUCT);
        if(effectBonus.IsActive()) {
            // One simulated tap per 0.33 s, credited only while i*0.33 is within effectTick; with
            // dt 1 and effectTick 0.5, i = 0 and 1 credit and i = 2 and 3 do not.
            float time = dt / 0.33f;
            for(int i = 0 ; i < time ; ++i) {
                if(effectBonus.IsActive() && effectBonus.effectTick >= (i * 0.33f)) {
                    Unit amount = GetProductAmount();
                    amount *= effectBonus.effectAmount;
                    instance.ProductSeed(amount);
                }
            }
        }

        if(ticketAmount < Const.Ticket_Max) {
            if(ticketTimer - dt > 0) {
                ticketTimer -= dt;
            } else {
                // With a 300 s interval, ticketTimer 100 and dt 700: elapsed is 600, amount is 2+1
                // = 3, and the timer restarts at 300; the total is then capped at the maximum.
                float elapsedTime = dt - ticketTimer;
                int amount = Mathf.FloorToInt(elapsedTime / Const.Ticket_Charge_Timer) + 1;
                ticketTimer = Const.Ticket_Charge_Timer - (elapsedTime % Const.Ticket_Charge_Timer);

                ticketAmount += amount;
                if(ticketAmount >= Const.Ticket_Max) {
                    ticketAmount = Const.Ticket_Max;
                    ticketTimer = Const.Ticket_Charge_Timer;
                }
            }            
        }
    }

    public void CollectSeed(bool isAuto = false) {
        if(!isAuto) {
            // Manual taps closer together than Touch_Delay are dropped; automatic collects skip
            // this gate as well as the animation and the quest progress.
            if(delay < Const.Touch_Delay) return;
            else {
                Basket.instance.BasketAnimate();

                delay = 0.0f;

                QuestManager.Quest q;
                q = QuestManager.instance.GetActiveQuest();
                if(q != null && q.type == QuestManager.TYPE.PLAYER_PRODUCT)
                    q.Doing(1.0);
            }
        }

		if(seedList.Count > 0) seedIndex = (seedIndex + 1) % seedList.Count;

		// If the chosen slot is still in flight, a new seed is inserted at that index, so the pool
		// only grows when needed.
		if(seedList.Count == 0 || seedList[seedIndex].state != Seed.STATE.STAY) {
			GameObject seedObject = (GameObject) Instantiate(Resources.Load("SeedPrefab"));
			seedList.Insert(seedIndex, seedObject.GetComponent<Seed>());
		}
		seedList[seedIndex].SetParent(Basket.instance.seedGroup, false);
        // Reset must come before the throw so that a seed deactivated by DROP becomes active
        // again.
        seedList[seedIndex].Reset();
		seedList[seedIndex].Throw();
	}

	/// <summary>
	/// Uses the same pool selection as CollectSeed, without the tap delay or the quest progress.
	/// </summary>
	public void CollectSeedFromCheeze(Cheeze chz) {
		if(seedList.Count > 0) seedIndex = (seedIndex + 1) % seedList.Count;

		if(seedList.Count == 0 || seedList[seedIndex].state != Seed.STATE.STAY) {
			GameObject seedObject = (GameObject) Instantiate(Resources.Load("SeedPrefab"));
			seedList.Insert(seedIndex, seedObject.GetComponent<Seed>());
		}
		seedList[seedIndex].SetParent(Basket.instance.seedGroup, false);
        seedList[seedIndex].Reset();
		seedList[seedIndex].ThrowByCheeze(chz);
	}

    public void ProductSeed(Unit amount) {
		seedAmount += amount;
	}

	/// <summary>
	/// All or nothing: nothing is deducted when the balance is too small.
	/// </summary>
	public bool ConsumeSeed(Unit amount) {
		if(seedAmount < amount) return false;

		seedAmount -= amount;
		return true;
	}

	public int GetGemAmount() {
		// The stored value is clamped to 0 to 99999 as it is read, so the field itself is changed.
		if(gemAmount < 0) gemAmount = 0;
		else if(gemAmount > 99999) gemAmount = 99999;
		return gemAmount;
	}

	/// <summary>
	/// Gem changes are saved immediately, while coin and ticket changes are not.
	/// </summary>
	public void RewardGem(int amount) {
		gemAmount += amount;
		GameController.instance.SaveData();
	}

	public bool ConsumeGem(int amount) {
		if(gemAmount < amount) return false;

		gemAmount -= amount;
		GameController.instance.SaveData();
		return true;
	}

	public int GetCoinAmount() {
		if(coinAmount < 0) coinAmount = 0;
		else if(coinAmount > 999999) coinAmount = 999999;
		return coinAmount;
	}

	public bool ConsumeCoin(int amount) {
		if(coinAmount < amount) return false;

		coinAmount -= amount;
		return true;
	}

	public void RewardCoin(int amount) {
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("coin_get");
		coinAmount += amount;
	}

	public int GetTicketAmount() {
		if(ticketAmount < 0) ticketAmount = 0;
		else if(ticketAmount > 999) ticketAmount = 999;
		return ticketAmount;
	}

	public bool ConsumeTicket() {
		if(ticketAmount <= 0) return false;
		
		ticketAmount--;
		return true;
	}

	public void RewardTicket(int amount) {
		// Rewards may push the count past the maximum, and reaching it resets the charge timer.
		ticketAmount += amount;
		if(ticketAmount >= Const.Ticket_Max) {
			ticketTimer = Const.Ticket_Charge_Timer;
		}
	}

	public string GetTicketTimer() {
		if(ticketAmount >= Const.Ticket_Max) {
			return "MAX";
		}
		else {
			// For ticketTimer 125.7, sec is 5 and min is 2, which gives "02:05".
			int sec = (int)(ticketTimer % 60);
			int min = (int)(ticketTimer / 60);
			return string.Format("{0:D2}:{1:D2}", min, sec);
		}
	}

    /// <summary>
    /// Refreshes both the current and next basket rows for the new level.
    /// </summary>
    public bool LevelUp(int level = 1) {
        clickerLv += level;

        currentData = Data.Instance.GetBasketData(clickerLv);
        nextData = Data.Instance.GetBasketData(clickerLv + 1);
        return true;
    }

    public Unit LevelUpCost() {
        return currentData.Cost;
    }
    

	public Unit GetProductAmount(int value = 0) {
        if(value > 0) {
            // A positive value previews the next level's product; both results are scaled by the
            // tap-product artifact.
            return nextData.Product * ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.TAP_PRODUCT).effectAmount;
        }
        return currentData.Product * ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.TAP_PRODUCT).effectAmount;
	}

    public Sprite GetSeedImage(Cheeze chz = null) {
        if(chz != null) {
            // The key uses the cheese name from its fifth character on, and "seed_000" is the
            // fallback.
            string key = string.Format("seed_{0}", chz.name.Substring(4));
            if(seedImage.ContainsKey(key))
                return seedImage[key];
        }
        return seedImage["seed_000"];
    }

	public string GetBackUpData() {
        // The field order must match the indices that LoadData parses.
        return string.Format("{0}@{1}@{2}@{3}@{4}@{5}@{6}@{7}", seedAmount.StringData(), gemAmount, clickerLv, adCount, coinAmount, ticketAmount, ticketTimer, removeAd);
    }

	public void SetBackupData(string data) {
		// The string is stored without being parsed and only takes effect on the next LoadData.
		SecurePlayerPrefs.SetString("seed_array", data);
	}

	public void SaveData() {
		SecurePlayerPrefs.SetString("seed_array", GetBackUpData());
	}

	public void LoadData() {
		if(SecurePlayerPrefs.HasKey("seed_array")) {
			string value = SecurePlayerPrefs.GetString("seed_array", null);

			if(!string.IsNullOrEmpty(value)) {
                string[] split = value.Split('@');

                seedAmount = Unit.Parse(split[0]);
                // A missing field keeps its current value, while a field that fails to parse is
                // set to 0 (or false) by TryParse; both cases log a warning.
                if(split.Length <= 1 || !int.TryParse(split[1], out gemAmount)) {
                    Debug.LogWarning(string.Format("SeedManager Parse Error!!! Data[{0}] = '{1}'", 1, split.ToString()));
                }
                if(split.Length <= 2 || !int.TryParse(split[2], out clickerLv)) {
                    Debug.LogWarning(string.Format("SeedManager Parse Error!!! Data[{0}] = '{1}'", 2, split.ToString()));
                }
                if(split.Length <= 3 || !int.TryParse(split[3], out adCount)) {
                    Debug.LogWarning(string.Format("SeedManager Parse Error!!! Data[{0}] = '{1}'", 3, split.ToString()));
                }
                if(split.Length <= 4 || !int.TryParse(split[4], out coinAmount)) {
                    Debug.LogWarning(string.Format("SeedManager Parse Error!!! Data[{0}] = '{1}'", 4, split.ToString()));
                }
                if(split.Length <= 5 || !int.TryParse(split[5], out ticketAmount)) {
                    Debug.LogWarning(string.Format("SeedManager Parse Error!!! Data[{0}] = '{1}'", 5, split.ToString()));
                }
                if(split.Length <= 6 || !float.TryParse(split[6], out ticketTimer)) {
                    Debug.LogWarning(string.Format("SeedManager Parse Error!!! Data[{0}] = '{1}'", 6, split.ToString()));
                }
                if(split.Length <= 7 || !bool.TryParse(split[7], out removeAd)) {
                    Debug.LogWarning(string.Format("SeedManager Parse Error!!! Data[{0}] = '{1}'", 7, split.ToString()));
                }
            }
		}
        // Runs even when nothing was saved, so the basket rows always match clickerLv.
        currentData = Data.Instance.GetBasketData(clickerLv);
        nextData = Data.Instance.GetBasketData(clickerLv + 1);
    }
}

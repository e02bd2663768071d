/*
 * Keeps one progress record for each achievement kind, with a level, an accumulated value and a
 * badge flag, and derives each record's goal and gem reward from its kind and level. The scene's
 * single manager is found lazily and builds the records in enum order, so an array index equals
 * the kind's enum value. Game code adds progress through Doing and pays out through GetReward. The
 * whole list round-trips through SecurePlayerPrefs as '@'-joined strings under one key.
 */
using System;
using UnityEngine;


public class AchievementManager : MonoBehaviour
{
    /// <summary>
    /// Values run consecutively from zero, which Init and GetAchievement rely on to use a value
    /// directly as an array index. Reordering members changes which saved entry each record loads.
    /// </summary>
    public enum TYPE
    {
        TAP_COUNT, TAP_PRODUCT, CHZ_PRODUCT, CHZ_COUNT, CHZ_ADVENTURE, CHZ_CARE, CHZ_FORK, ADV_ITEM, ADV_SEED, QUEST_COUNT, REWARD_COUNT
    }

    private static AchievementManager _instance;

    Achievement[] achievementList;

    /// <summary>
    /// Finds the manager in the scene and runs Init on first access, or again after the cached
    /// object is destroyed, because Unity objects then test false. Either way the records exist
    /// before any caller touches them.
    /// </summary>
    public static AchievementManager instance
    {
        get
        {
            if (!_instance)
            {
                _instance = (AchievementManager)FindObjectOfType(typeof(AchievementManager));
                _instance.Init();
            }
            return _instance;
        }
    }

    private void Init()
    {
        // Every record starts at level 1 with zero progress. Running Init again discards whatever
        // progress was held in memory.
        achievementList = new Achievement[Enum.GetValues(typeof(TYPE)).Length];

        for (int i = 0; i < achievementList.Length; ++i)
        {
            achievementList[i] = new Achievement((TYPE)i);
        }
    }

    public Achievement GetAchievement(TYPE _type)
    {
        return achievementList[(int)_type];
    }

    public Achievement[] GetList()
    {
        return achievementList;
    }

    /// <summary>
    /// Entry i goes to the record of enum value i, so the saved order must match the enum order. A
    /// missing key or an empty array leaves the records at their Init defaults.
    /// </summary>
    public void LoadData()
    {

        if (SecurePlayerPrefs.HasKey("achievement_array"))
        {
            string[] data = SecurePlayerPrefs.GetStringArray("achievement_array");

            if (data != null && data.Length > 0)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    achievementList[i].ParseData(data[i]);
                }
            }
        }
    }

    public void SaveData()
    {
        SecurePlayerPrefs.SetStringArray("achievement_array", GetBackUpData());
    }

    /// <summary>
    /// Writes the array straight to storage without touching the records in memory, so it only
    /// takes effect when LoadData runs afterward.
    /// </summary>
    public void SetBackupData(string[] data)
    {
        SecurePlayerPrefs.SetStringArray("achievement_array", data);
    }

    public string[] GetBackUpData()
    {
        string[] data = new string[achievementList.Length];

        for (int i = 0; i < achievementList.Length; ++i)
        {
            data[i] = achievementList[i].StringData();
        }

        return data;
    }



    /// <summary>
    /// goal and reward are recomputed from level on every read. level only grows through GetReward.
    /// </summary>
    public class Achievement
    {
        public readonly TYPE type;
        public int level;

        public Unit value;
        public bool badge;

        public Achievement(TYPE _type)
        {
            type = _type;
            level = 1;
            value = Unit.zero;
            badge = false;
        }

        /// <summary>
        /// Kinds with a level &lt; 3 branch step up by powers of ten and then stay flat: TAP_COUNT
        /// needs 100, then 1000, then 10000 from level 3 on. Pure power kinds keep growing, so
        /// TAP_PRODUCT needs 10^4, 10^8, 10^12. CHZ_COUNT grows linearly: 3, 6, 9.
        /// </summary>
        public Unit goal
        {
            get
            {
                switch (type)
                {
                    case TYPE.TAP_COUNT:
                        if (level < 3)
                            return Unit.Pow(10, level + 1);
                        else
                            return Unit.Parse(1e4f);

                    case TYPE.TAP_PRODUCT:
                        return Unit.Pow(10, 4 * level);

                    case TYPE.CHZ_PRODUCT:
                        return Unit.Pow(10, 5 * level);
                    case TYPE.CHZ_COUNT:
                        return Unit.Parse(3 * level);
                    case TYPE.CHZ_ADVENTURE:
                        if (level < 3)
                            return Unit.Pow(10, level);
                        else
                            return Unit.Parse(3e2f);
                    case TYPE.CHZ_CARE:
                        if (level < 3)
                            return Unit.Pow(10, level);
                        else
                            return Unit.Parse(3e2f);
                    case TYPE.CHZ_FORK:
                        if (level < 3)
                            return Unit.Pow(10, level + 1);
                        else
                            return Unit.Parse(1e4f);

                    case TYPE.ADV_ITEM:
                        return Unit.Parse(3 * level);
                    case TYPE.ADV_SEED:
                        return Unit.Pow(10, 6 * level);

                    case TYPE.QUEST_COUNT:
                        if (level < 3)
                            return Unit.Pow(10, level);
                        else
                            return Unit.Parse(500);

                    case TYPE.REWARD_COUNT:
                        if (level < 3)
                            return Unit.Pow(10, level);
                        else
                            return Unit.Parse(1000);
                }

                return Unit.one;
            }
        }

        /// <summary>
        /// Most kinds rise by two per level and then cap: TAP_PRODUCT pays 1, 3, 5, 7 for levels 1
        /// to 4 and 7 after that, and CHZ_ADVENTURE pays 3, 5, then 7. CHZ_COUNT uses its own table
        /// from 50 up to 100, and ADV_ITEM pays a flat 10.
        /// </summary>
        public int reward
        {
            get
            {
                switch (type)
                {
                    case TYPE.TAP_COUNT:
                        if (level < 3)
                            return -1 + 2 * level;
                        else
                            return 5;

                    case TYPE.TAP_PRODUCT:
                        if (level <= 4)
                            return 2 * level - 1;
                        else
                            return 7;

                    case TYPE.CHZ_PRODUCT:
                        if (level <= 4)
                            return 2 * level - 1;
                        else
                            return 7;
                    case TYPE.CHZ_COUNT:
                        switch (level)
                        {
                            case 1:
                                return 50;
                            case 2:
                                return 60;
                            case 3:
                                return 70;
                            case 4:
                                return 90;
                            default:
                                return 100;
                        }
                    case TYPE.CHZ_ADVENTURE:
                        if (level < 3)
                            return 1 + 2 * level;
                        else
                            return 7;
                    case TYPE.CHZ_CARE:
                        if (level < 3)
                            return -1 + 2 * level;
                        else
                            return 5;

                    case TYPE.CHZ_FORK:
                        if (level < 3)
                            return 1 + 2 * level;
                        else
                            return 7;


                    case TYPE.ADV_ITEM:
                        return 10;
                    case TYPE.ADV_SEED:
                        if (level <= 4)
                            return 2 * level - 1;
                        else
                            return 7;


                    case TYPE.QUEST_COUNT:
                        if (level < 3)
                            return 1 + 2 * level;
                        else
                            return 7;

                    case TYPE.REWARD_COUNT:
                        if (level < 3)
                            return 1 + 2 * level;
                        else
                            return 7;
                }
                return 1;
            }
        }

        /// <summary>
        /// Raises the badge only on the call that first crosses the goal, so repeated calls on a
        /// badged or complete record don't raise it again.
        /// </summary>
        public void Doing(Unit _value)
        {
            if (!badge && !isComplete() && value + _value >= goal)
            {
                badge = true;
            }

            value += _value;

            // Each call for CHZ_COUNT unlocks game-service achievements line1 up to openArea / 3,
            // using integer division. With 7 open areas, line1 and line2 are unlocked.
            if (type == TYPE.CHZ_COUNT)
            {
                for (int i = 0; i < AreaManager.instance.openArea / 3; ++i)
                {
                    UM_GameServiceManager.Instance.UnlockAchievement(string.Format("line{0}", i + 1));
                }
            }

        }

        public bool isComplete()
        {
            if (value >= goal)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pays the reward before incrementing the level, so the payout uses the tier just
        /// finished.
        /// </summary>
        public void GetReward()
        {
            SeedManager.instance.RewardGem(reward);
            level++;
            badge = false;

            // Cumulative kinds keep their running total, so the next, larger goal is measured
            // against everything earned so far. All other kinds start the new level from zero.
            if (type != TYPE.TAP_PRODUCT && type != TYPE.CHZ_PRODUCT && type != TYPE.ADV_ITEM && type != TYPE.CHZ_COUNT && type != TYPE.ADV_SEED)
                value = Unit.zero;
        }

        /// <summary>
        /// Expects the StringData format level@value@badge.
        /// </summary>
        public void ParseData(string data)
        {
            string[] splitData = data.Split('@');

            level = int.Parse(splitData[0]);
            value = Unit.Parse(splitData[1]);
            badge = bool.Parse(splitData[2]);

            // The stored CHZ_COUNT value is replaced by the current open-area count, so that
            // record mirrors AreaManager after loading.
            if (type == TYPE.CHZ_COUNT)
                value = Unit.Parse(AreaManager.instance.openArea);
        }

        public string StringData()
        {
            return string.Format("{0}@{1}@{2}",
                level,
                value.StringData(),
                badge);
        }
    }
}

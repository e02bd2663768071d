/*
 * Runs a one-quest-at-a-time system over the farm's plots. Once the per-frame timer passes
 * questInterval and nothing is outstanding, CheckLoop offers a random quest type on a random
 * eligible creature, and the player can accept it, give it up or complete it for a gem reward.
 * QuestManager holds one Quest per TYPE value in an array indexed by the enum's integer. Each
 * Quest keeps its own status, plot index, progress value and goal. Game code reports progress
 * through Doing, CheckLoop keeps creature quest markers in sync and raises the result popup, and
 * SaveData/LoadData round-trip the quests and the timer through SecurePlayerPrefs.
 */
using UnityEngine;

public class QuestManager : MonoBehaviour
{
    ////////////// Enum

    public enum STATUS
    {
        /// <summary>
        /// NONE leaves a quest free to be offered, NOTICE means it is offered on a creature and
        /// waiting, and ACTIVE means it was accepted and is counting progress; these integer values
        /// are what StringData saves.
        /// </summary>
        NONE,
        NOTICE,
        ACTIVE
    }

    /// <summary>
    /// Each value's integer is the quest's slot in questList, its position in the saved array and
    /// the number in its localization and preference keys, so inserting or reordering values shifts
    /// all of them.
    /// </summary>
    public enum TYPE
    {       
        PLAYER_PRODUCT,             //  플레이어 수확 횟수
        PLAYER_CONSUME,             //  플레이어 소비
        PLAYER_REVIEW,              //  플레이어 평가
        PLAYER_REWARD,              //  플레이어 리워드 받기
        
        ADVENTURE_GET_SEED,         //  모험 씨앗 얻기
        ADVENTURE_SEND_1,            //  모험 보내기 1회 완료
        ADVENTURE_SEND_3,            //  모험 보내기 3회 완료
        ADVENTURE_SEND_LINE,        //  모험 보내기 한 줄 완료

        CHEEZE_STACK,               //  정체 적립                   /////////////// 제외 
        CHEEZE_LEVELUP_10,          //  정체 레벨업 10회 이상       ///////////////
        CHEEZE_LEVELUP_1,           //  정체 레벨업 1회 이상
        CHEEZE_ITEM_GET,            //  정체 열매 획득              ///////////////
        CHEEZE_ITEM_COLLECT,        //  정체 열매 도감 수집         ///////////////

        SHARE_FIELD,                //  필드 공유  
        SHARE_CHEEZE,               //  정체 공유

        PUB_MINIGAME,               //  광고 보고 미니게임
        PUB_SHARE                   //  광고 보고 공유
    }

    /// <summary>
    /// Saved by its integer value; GetReward only pays the GEM case, and NoticeQuest always assigns
    /// GEM.
    /// </summary>
    public enum REWARD
    {
        SEED,
        GEM,
        TICKET,
        COIN
    }


    /////////////// 클래스

    public class Quest
    {
        /// <summary>
        /// Fixed at construction; Init creates exactly one Quest per type, so the type also
        /// identifies the array slot.
        /// </summary>
        public readonly TYPE type;

        public STATUS status;

        /// <summary>
        /// Index of the plot whose creature received the offer; it is looked up through AreaManager
        /// on accept, give-up, mission text and some progress checks.
        /// </summary>
        public int areaIndex;
        public double value;
        /// <summary>
        /// Target for isComplete; Reset sets 1 so a fresh quest is not complete at value 0.
        /// </summary>
        double goal;

        public REWARD rewardType;
        public double rewardAmount;


        /// <summary>
        /// Calls Reset so every field starts from the NONE defaults.
        /// </summary>
        public Quest(QuestManager.TYPE _type)
        {
            type = _type;

            Reset();
        }

        /// <summary>
        /// 퀘스트 초기화
        /// </summary>
        public void Reset()
        {
            status = QuestManager.STATUS.NONE;
            areaIndex = 0;
            value = 0;
            goal = 1;

            rewardType = QuestManager.REWARD.GEM;
            rewardAmount = 0;
        }

        /// <summary>
        /// 해당 정체에서 퀘스트 제안,  Area 클래스에서 호출함.
        /// </summary>
        public void NoticeQuest(Area area)
        {
            status = QuestManager.STATUS.NOTICE;
            areaIndex = area.areaIndex;


            // Raises the creature's quest marker to show the offer; Accept and GiveUp clear it
            // again, and CheckLoop keeps it in sync while the offer is open.
            area.cheeze.haveQuest = true;
            area.cheeze.SetAnimation();

            // Progress restarts from zero on each new offer, except CHEEZE_ITEM_COLLECT below,
            // which starts from the plot's current item count.
            value = 0;

            rewardType = QuestManager.REWARD.GEM;

            switch (type)
            {
                case QuestManager.TYPE.PLAYER_PRODUCT:                      //  플레이어 100회 이상 수확
                    goal = 100;
                    rewardAmount = 3;
                    break;
                case QuestManager.TYPE.PLAYER_CONSUME:                      //  플레이어 1회 이상 소비
                    goal = 1;
                    rewardAmount = 1;
                    break;
                case QuestManager.TYPE.PLAYER_REVIEW:                       //  플레이어 레이팅 서포트     << 리워드 10
                    goal = 1;
                    rewardAmount = 10;
                    break;
                case QuestManager.TYPE.PLAYER_REWARD:                       //  플레이어 리워드 3회
                    goal = 3;
                    rewardAmount = 3;
                    break;
                case QuestManager.TYPE.ADVENTURE_GET_SEED:                  //  모험 - 씨앗 획득
                    goal = 1;
                    rewardAmount = 3;
                    break;
                case QuestManager.TYPE.ADVENTURE_SEND_1:                    //  모험 한 번 보내기
                    goal = 1;
                    rewardAmount = 3;
                    break;
                case QuestManager.TYPE.ADVENTURE_SEND_3:                    //  모험 세 번 보내기
                    goal = 3;
                    rewardAmount = 3;
                    break;
                case QuestManager.TYPE.ADVENTURE_SEND_LINE:                 //  모험 한 줄 보내기
                    goal = 0;
                    rewardAmount = 0;

                    // Plots are grouped in rows of three: for areaIndex 7 the row is 7 / 3 = 2,
                    // covering plots 6, 7 and 8, and goal becomes the number of occupied plots
                    // among them, e.g. 2 if plot 7 and one neighbour hold creatures.
                    int areaLine = areaIndex / 3;
                    for(int i = areaLine * 3; i < areaLine * 3 + 3; i++)
                    {
                        Area lineArea = AreaManager.instance.GetArea(i);
                        if(!lineArea.IsEmpty())
                        {
                            goal++;
                        }
                    }

                    rewardAmount = 3;
                    break;
                case QuestManager.TYPE.CHEEZE_STACK:                        //  정체 적립  "제외 리스트입니다."
                    goal = 1;
                    rewardAmount = 1;
                    break;
                case QuestManager.TYPE.CHEEZE_LEVELUP_10:                   //  정체 레벨업 10회 이상 "제외 리스트입니다."
                    goal = 10;
                    rewardAmount = 2;
                    break;
                case QuestManager.TYPE.CHEEZE_LEVELUP_1:                    //  정체 레벨업 1회 이상
                    goal = 1;
                    rewardAmount = 3;
                    break;
                case QuestManager.TYPE.CHEEZE_ITEM_GET:                     //  정체 열매 획득 1개 이상 "제외 리스트입니다."
                    goal = 1;
                    rewardAmount = 2;
                    break;
                case QuestManager.TYPE.CHEEZE_ITEM_COLLECT:                 //  정체 열매 도감 수집 4개 "제외 리스트입니다."
                    // Starts from the items the creature already has, so a creature holding 2
                    // needs only 2 more to reach the goal of 4.
                    value = AreaManager.instance.GetArea(areaIndex).GetItemCount();
                    goal = 4;
                    rewardAmount = 3;
                    break;

                case QuestManager.TYPE.SHARE_FIELD:                        //  필드 공유 하기
                    goal = 1;
                    rewardAmount = 10;
                    break;
                case QuestManager.TYPE.SHARE_CHEEZE:                       //  정체 공유 하기
                    goal = 1;
                    rewardAmount = 10;
                    break;
                case QuestManager.TYPE.PUB_MINIGAME:                       //  광고 보고 미니게임
                    goal = 3;
                    rewardAmount = 3;
                    break;
                case QuestManager.TYPE.PUB_SHARE:                          //  광고 보고 공유
                    goal = 1;
                    rewardAmount = 10;
                    break;
            }
        }

        /// <summary>
        /// 퀘스트 수락
        /// QuestManager에서 수락 버튼이 눌릴 때 호출됨.
        /// </summary>
        public void Accept()
        {
            status = QuestManager.STATUS.ACTIVE;

            // The review quest opens the store rating page and calls Doing right away, which sets
            // value to goal and stamps the review time, so it is complete as soon as it is
            // accepted.
            if (type == QuestManager.TYPE.PLAYER_REVIEW)
            {
                AN_PoupsProxy.OpenAppRatePage("market://details?id=com.jalneria.cheezefarm");
                Doing();
            }

            // Clears the offer marker on the creature; the quest stays ACTIVE and tracks progress
            // through Doing.
            AreaManager.instance.GetArea(areaIndex).cheeze.haveQuest = false;
            AreaManager.instance.GetArea(areaIndex).cheeze.SetAnimation();
        }

        /// <summary>
        /// 퀘스트 중지.
        /// </summary>
        public void GiveUp()
        {
            // Zeroing the shared timer makes CheckLoop wait a full questInterval before the next
            // offer; GetReward does the same.
            QuestManager.instance.questTermTick = 0;

            status = QuestManager.STATUS.NONE;

            AreaManager.instance.GetArea(areaIndex).cheeze.haveQuest = false;
            AreaManager.instance.GetArea(areaIndex).cheeze.SetAnimation();
        }

        /// <summary>
        /// 퀘스트 완료.
        /// </summary>
        public void GetReward()
        {
            // Sends an analytics event tagged with the quest type name before paying out.
            TapjoyUnity.Tapjoy.TrackEvent("quest", "quest_success", type.ToString(), null, 0);

            // Only the GEM case pays, with rewardAmount truncated to int, e.g. 3.0 gives 3 gems.
            switch (rewardType)
            {
                case QuestManager.REWARD.GEM:
                    SeedManager.instance.RewardGem((int)(rewardAmount));
                    break;
            }

            QuestManager.instance.questTermTick = 0;

            // Back to NONE frees this type to be offered again.
            status = QuestManager.STATUS.NONE;

            // Each completed quest adds one to the quest-count achievement.
            AchievementManager.instance.GetAchievement(AchievementManager.TYPE.QUEST_COUNT).Doing(Unit.one);
        }

        public void ParseData(string data)
        {
            // These types save as "0@" in StringData and are skipped here, so after loading they
            // keep the NONE defaults from Reset.
            if (type == TYPE.PLAYER_CONSUME
                || type == TYPE.CHEEZE_STACK
                || type == TYPE.CHEEZE_LEVELUP_10
                || type == TYPE.CHEEZE_ITEM_GET
                || type == TYPE.CHEEZE_ITEM_COLLECT)
            {
                return;
            }

            // Expects the StringData layout status@areaIndex@value@goal@rewardType@rewardAmount@;
            // the trailing '@' yields one extra empty element that is ignored, while a short or
            // malformed entry throws from the index or the Parse calls.
            string[] dataArray = data.Split('@');

            status = (STATUS)(int.Parse(dataArray[0]));

            areaIndex = int.Parse(dataArray[1]);
            value = double.Parse(dataArray[2]);
            goal = double.Parse(dataArray[3]);

            rewardType = (REWARD)(int.Parse(dataArray[4]));
            rewardAmount = double.Parse(dataArray[5]);
        }

        /// <summary>
        /// Serialises one quest for GetBackUpData; for example an ACTIVE PLAYER_REWARD quest on
        /// plot 4 at 1 of 3 paying 3 gems becomes "2@4@1@3@1@3@".
        /// </summary>
        public string StringData()
        {
            // always 0 quest
            if (type == TYPE.PLAYER_CONSUME
                || type == TYPE.CHEEZE_STACK
                || type == TYPE.CHEEZE_LEVELUP_10
                || type == TYPE.CHEEZE_ITEM_GET
                || type == TYPE.CHEEZE_ITEM_COLLECT)
            {
                return "0@";
            }

            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.AppendFormat("{0}@{1}@{2}@{3}@{4}@{5}@", (int)status, areaIndex, value, goal, (int)rewardType, rewardAmount);
            return stringBuilder.ToString();
        }



        // 퀘스트 타이틀 => 퀘스트 팝업 참조용.
        public string GetTitle()
        {
            // The key uses the type's integer padded to three digits, so PLAYER_REWARD (3) reads
            // "quest_003_title".
            return I2.Loc.LocalizationManager.GetTermTranslation(string.Format("quest_{0:D3}_title", (int)type));
        }

        public string GetDescription()
        {
            return I2.Loc.LocalizationManager.GetTermTranslation(string.Format("quest_{0:D3}_description", (int)type));
        }

        // 퀘스트 미션 => 정체관리 페이지 상단 진행 텍스트 참조용.
        public string GetMission()
        {
            // Looked up for every type; each case picks its own term and fills its placeholders
            // with the creature name and/or progress and goal formatted with "n0".
            Area area = AreaManager.instance.GetArea(areaIndex);

            switch(type)
            {
                case QuestManager.TYPE.PLAYER_PRODUCT: 
                    return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("quest_000_mission"), value.ToString("n0"), goal.ToString("n0"));

                case QuestManager.TYPE.PLAYER_CONSUME: 
                    // Overwrites value and goal with 1, so the text always reads as one of one.
                    value = goal = 1;
                    return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("quest_001_mission"), value.ToString("n0"), goal.ToString("n0"));

                case QuestManager.TYPE.PLAYER_REVIEW: 
                    return I2.Loc.LocalizationManager.GetTermTranslation("quest_002_mission");

                case QuestManager.TYPE.PLAYER_REWARD: 
                    return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("quest_003_mission"), value.ToString("n0"), goal.ToString("n0"));

                case QuestManager.TYPE.ADVENTURE_GET_SEED: 
                    return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("quest_004_mission"), area.cheeze.GetName());

                case QuestManager.TYPE.ADVENTURE_SEND_1: 
                    return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("quest_005_mission"), area.cheeze.GetName());

                case QuestManager.TYPE.ADVENTURE_SEND_3: 
                    return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("quest_006_mission"), area.cheeze.GetName(), value.ToString("n0"), goal.ToString("n0"));

                case QuestManager.TYPE.ADVENTURE_SEND_LINE: 
                    return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("quest_007_mission"), area.cheeze.GetName(), value.ToString("n0"), goal.ToString("n0"));

                case QuestManager.TYPE.CHEEZE_STACK: 
                    return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("quest_008_mission"), area.cheeze.GetName());

                case QuestManager.TYPE.CHEEZE_LEVELUP_10: 
                    return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("quest_009_mission"), area.cheeze.GetName(), value.ToString("n0"), goal.ToString("n0"));

                case QuestManager.TYPE.CHEEZE_LEVELUP_1: 
                    return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("quest_010_mission"), area.cheeze.GetName());

                case QuestManager.TYPE.CHEEZE_ITEM_GET: 
                    return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("quest_011_mission"), area.cheeze.GetName());

                case QuestManager.TYPE.CHEEZE_ITEM_COLLECT: 
                    return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("quest_012_mission"), area.cheeze.GetName(), value.ToString("n0"), goal.ToString("n0"));

                case QuestManager.TYPE.SHARE_FIELD: 
                    return I2.Loc.LocalizationManager.GetTermTranslation("quest_013_mission");

                case QuestManager.TYPE.SHARE_CHEEZE: 
                    return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("quest_014_mission"), area.cheeze.GetName());

                case QuestManager.TYPE.PUB_MINIGAME: 
                    return I2.Loc.LocalizationManager.GetTermTranslation("quest_015_mission");

                case QuestManager.TYPE.PUB_SHARE: 
                    return I2.Loc.LocalizationManager.GetTermTranslation("quest_016_mission");
                
                default: 
                    return null;
            }
        }

        /// <summary>
        /// 이 퀘스트 가능한가?
        /// </summary>
        public bool isPossible(Area area = null)
        {
            // CheckLoop passes the candidate plot; only ADVENTURE_SEND_LINE reads area, so a null
            // area is only acceptable for the other types.
            switch (type)
            {
                case QuestManager.TYPE.PLAYER_PRODUCT:      // 수확
                case QuestManager.TYPE.PLAYER_REWARD:       // 리워드
                case QuestManager.TYPE.ADVENTURE_GET_SEED:  // 모험 씨앗
                case QuestManager.TYPE.ADVENTURE_SEND_1:    // 모험 한 번 보내기
                case QuestManager.TYPE.ADVENTURE_SEND_3:    // 모험 세 번 보내기
                case QuestManager.TYPE.CHEEZE_LEVELUP_1:    // 정체 레벨업 한 번 이상
                    return true;

                case QuestManager.TYPE.PLAYER_CONSUME:  //  플레이어 소비
                case QuestManager.TYPE.CHEEZE_STACK:    //  정체 적립
                case QuestManager.TYPE.CHEEZE_LEVELUP_10:   //  정체 레벨업 10회 이상
                case QuestManager.TYPE.CHEEZE_ITEM_GET:     //  정체 열매 획득
                case QuestManager.TYPE.CHEEZE_ITEM_COLLECT:     //  정체 열매 도감 수집
                    return false;

                // Needs at least two occupied plots in the candidate plot's row.
                case QuestManager.TYPE.ADVENTURE_SEND_LINE:     //  모험 한 줄 보내기
                    int cheezeCount = 0;
                    int areaLine = area.areaIndex / 3;
                    for (int i = areaLine * 3; i < areaLine * 3 + 3; i++)
                    {
                        Area lineArea = AreaManager.instance.GetArea(i);
                        if (!lineArea.IsEmpty())
                        {
                            cheezeCount++;
                        }
                    }

                    if (cheezeCount > 1)
                    {
                        return true;
                    }
                    return false;

                case QuestManager.TYPE.PLAYER_REVIEW:       //  플레이어 평가
                    // The first check stores the current time as the reference, so the review
                    // quest becomes possible only 7 whole days after that first check or after the
                    // last review stamped by Doing; the division truncates, so 6.9 days counts as
                    // 6.
                    long lastReviewedTick;
                    if (SecurePlayerPrefs.HasKey(string.Format("quest_{0:D3}_reviewed", (int)type)))
                    {
                        lastReviewedTick = SecurePlayerPrefs.GetLong(string.Format("quest_{0:D3}_reviewed", (int)type), 0);
                    }
                    else
                    {
                        lastReviewedTick = System.DateTime.UtcNow.Ticks;
                        SecurePlayerPrefs.SetLong(string.Format("quest_{0:D3}_reviewed", (int)type), lastReviewedTick);
                    }
                    long termReview = (System.DateTime.UtcNow.Ticks - lastReviewedTick) / System.TimeSpan.TicksPerDay;
                    if (termReview >= 7)
                    {
                        return true;
                    }
                    return false;

                case QuestManager.TYPE.SHARE_FIELD:         //        필드 공유
                    long utcTicksField = System.DateTime.UtcNow.Ticks;
                    // With no stored share time the default is one day ago, giving 24 hours and
                    // allowing the first offer; after Doing stamps a share, the quest waits 12
                    // whole hours.
                    long lastShareTicksField = SecurePlayerPrefs.GetLong(string.Format("quest_{0:D3}_shareField", (int)type), utcTicksField - System.TimeSpan.TicksPerDay);
                    long termField = (utcTicksField - lastShareTicksField) / System.TimeSpan.TicksPerHour;
                    if (termField >= 12)
                    {
                        return true;
                    }
                    return false;

                case QuestManager.TYPE.SHARE_CHEEZE:        //        정체 공유
                    long utcTicksCheeze = System.DateTime.UtcNow.Ticks;
                    // Same 12-hour rule as SHARE_FIELD, but with its own stored timestamp.
                    long lastShareTicksCheeze = SecurePlayerPrefs.GetLong(string.Format("quest_{0:D3}_shareCheeze", (int)type), utcTicksCheeze - System.TimeSpan.TicksPerDay);
                    long termCheeze = (utcTicksCheeze - lastShareTicksCheeze) / System.TimeSpan.TicksPerHour;
                    if (termCheeze >= 12)
                    {
                        return true;
                    }
                    return false;

                case QuestManager.TYPE.PUB_MINIGAME:    //              광고 보고 미니게임
                    // Ad quests only unlock after the PUB_INTRO tutorial end flag is 1; this flag
                    // lives in plain PlayerPrefs.
                    if (PlayerPrefs.GetInt(string.Format("tutorial_{0}_end", (int)TutorialManager.TYPE.PUB_INTRO)) == 1)
                    {
                        return true;
                    }
                    return false;

                case QuestManager.TYPE.PUB_SHARE:       //              광고 보고 공유
                    // Needs both the finished ad tutorial and 12 hours since the last ad share
                    // stamped by Doing.
                    if (PlayerPrefs.GetInt(string.Format("tutorial_{0}_end", (int)TutorialManager.TYPE.PUB_INTRO)) == 1)
                    {
                        long utcTicksPub = System.DateTime.UtcNow.Ticks;
                        long lastShareTicksPub = SecurePlayerPrefs.GetLong(string.Format("quest_{0:D3}_sharePub", (int)type), utcTicksPub - System.TimeSpan.TicksPerDay);
                        long termPub = (utcTicksPub - lastShareTicksPub) / System.TimeSpan.TicksPerHour;
                        if (termPub >= 12)
                        {
                            return true;
                        }
                    }
                    return false;

                default:
                    return false;
            }
        }


        /// <summary>
        /// Gameplay code reports progress here; _value is the amount for counting types and is
        /// ignored by types that set value directly or recount it.
        /// </summary>
        public void Doing(double _value = 0)
        {
            switch (type)
            {
                case QuestManager.TYPE.PLAYER_PRODUCT:      // 수확
                    value += _value;
                    break;
                case QuestManager.TYPE.PLAYER_REVIEW:       // 평가
                    SecurePlayerPrefs.SetLong(string.Format("quest_{0:D3}_reviewed", (int)type), System.DateTime.UtcNow.Ticks);
                    value = goal;
                    break;
                case QuestManager.TYPE.PLAYER_REWARD:       // 리워드
                    value += _value;
                    break;
                case QuestManager.TYPE.ADVENTURE_GET_SEED:  // 씨앗 얻기
                    value = goal;
                    break;
                case QuestManager.TYPE.ADVENTURE_SEND_1:    // 모험 1회 보내기
                    // Assigns instead of adding, so a single report of 1 completes it.
                    value = _value;
                    break;
                case QuestManager.TYPE.ADVENTURE_SEND_3:    // 모험 3회 보내기
                    value += _value;
                    break;
                case QuestManager.TYPE.ADVENTURE_SEND_LINE: // 모험 한 줄 보내기
                    // Recounts the row on each call: goal is the number of occupied plots and
                    // value those whose creature is on ADVENTURE, so with plots 6 and 8 occupied
                    // and plot 6 away, goal is 2 and value is 1.
                    goal = 0;
                    value = 0;
                    int areaLine = areaIndex / 3;
                    for (int i = areaLine * 3; i < areaLine * 3 + 3; i++)
                    {
                        Area area = AreaManager.instance.GetArea(i);
                        if (!area.IsEmpty())
                        {
                            goal++;

                            if (area.cheeze.status == Cheeze.STATUS_TYPE.ADVENTURE)
                            {
                                value++;
                            }
                        }
                    }

                    break;
                case QuestManager.TYPE.CHEEZE_STACK:        // 적립    //////// 제외합니다.
                    Area questArea = AreaManager.instance.GetArea(areaIndex);
                    // Sets progress to 1 once careTick reaches 90% of the level's StackDelay, e.g.
                    // a delay of 100 needs at least 90; otherwise it drops back to 0.
                    if (questArea != null && questArea.cheeze.careTick >= Data.Instance.GetAreaData(questArea, questArea.cheeze.level).StackDelay * 0.9f)
                    {
                        value = 1;
                    }
                    else
                    {
                        value = 0;
                    }
                    break;
                case QuestManager.TYPE.CHEEZE_LEVELUP_10:   // 레벨업 10회 //// 제외합니다.
                    value += _value;
                    break;
                case QuestManager.TYPE.CHEEZE_LEVELUP_1:    // 레벨업 1회
                    value += _value;
                    break;
                case QuestManager.TYPE.CHEEZE_ITEM_GET:     // 정체 열매 획득     제외
                    value = AreaManager.instance.GetArea(areaIndex).GetItemCount();
                    break;
                case QuestManager.TYPE.CHEEZE_ITEM_COLLECT: // 현재 정체의 열매 개수    제외
                    value = AreaManager.instance.GetArea(areaIndex).GetItemCount();
                    break;
                case QuestManager.TYPE.SHARE_FIELD:        //        필드 공유
                    // Sharing completes at once and stamps the time that the 12-hour check in
                    // isPossible reads.
                    value = goal;
                    SecurePlayerPrefs.SetLong(string.Format("quest_{0:D3}_shareField", (int)type), System.DateTime.UtcNow.Ticks);
                    break;
                case QuestManager.TYPE.SHARE_CHEEZE:        //        정체 공유
                    value = goal;
                    SecurePlayerPrefs.SetLong(string.Format("quest_{0:D3}_shareCheeze", (int)type), System.DateTime.UtcNow.Ticks);
                    break;
                case QuestManager.TYPE.PUB_MINIGAME:    //              광고 보고 미니게임
                    value += _value;
                    break;
                case QuestManager.TYPE.PUB_SHARE:       //              광고 보고 공유
                    value = goal;
                    SecurePlayerPrefs.SetLong(string.Format("quest_{0:D3}_sharePub", (int)type), System.DateTime.UtcNow.Ticks);
                    break;
            }
        }

        public bool isComplete()
        {
            // Uses >= so overshooting counts, e.g. 105 harvests against a goal of 100.
            return value >= goal;
        }

    }
    /////////////// 클래스

    private static QuestManager _instance;
    /// <summary>
    /// One Quest per TYPE, indexed by the enum's integer.
    /// </summary>
    Quest[] questList;
    /// <summary>
    /// Plot array from AreaManager, indexed by the areaIndex values that quests store.
    /// </summary>
    Area[] areaList;

    /// <summary>
    /// Seconds accumulated by Tick since the last reward or give-up; saved by SaveData and zeroed
    /// by Quest.GiveUp and Quest.GetReward.
    /// </summary>
    private float questTermTick;

    /// <summary>
    /// Number of seconds questTermTick must exceed before CheckLoop tries a new offer.
    /// </summary>
    public float questInterval;

    ///////////// QuestManager의 퀘스트

    /// <summary>
    /// 퀘스트 매니저 인스턴스화...
    /// Getter에서 생성한다...?
    /// </summary>
    public static QuestManager instance
    {
        get
        {
            // First access finds the scene instance and runs Init, so the quest array exists only
            // after this property is read, and AreaManager.instance must already resolve.
            if (!_instance)
            {
                _instance = FindObjectOfType<QuestManager>();
                _instance.Init();
            }
            return _instance;
        }
    }

    public QuestManager.TYPE qIdx;

    /// <summary>
    /// QuestManager를 초기화 한다.
    /// </summary>
    private void Init()
    {
        // Sized from the enum so slot i holds the Quest of type i.
        questList = new Quest[System.Enum.GetValues(typeof(QuestManager.TYPE)).Length];

        for (int i = 0; i < questList.Length; i++)
        {
            questList[i] = new Quest((QuestManager.TYPE)i);
        }

        areaList = AreaManager.instance.GetList();
    }

    public void CheckLoop()
    {
        // No marker syncing, popups or offers happen while a share is in progress.
        if (ShareScript.instance.isSharing)
        {
            return;
        }

        // Counts quests in NOTICE or ACTIVE, including a notice withdrawn in this same pass, so no
        // new offer is rolled before the next call.
        int activeQuestCount = 0;
        for (int i = 0; i < questList.Length; i++)
        {
            if (questList[i].status != STATUS.NONE)
            {
                if (questList[i].status == STATUS.NOTICE)
                {
                    // An offer is withdrawn once its creature leaves FIELD status, e.g. when sent
                    // on adventure.
                    if (areaList[questList[i].areaIndex].cheeze.status == Cheeze.STATUS_TYPE.FIELD)
                    {
                        // Re-raises the marker if something cleared it while the offer is still
                        // open.
                        if (!areaList[questList[i].areaIndex].cheeze.haveQuest)
                        {
                            areaList[questList[i].areaIndex].cheeze.haveQuest = true;
                            areaList[questList[i].areaIndex].cheeze.SetAnimation();
                        }
                        
                    }
                    else
                    {
                        areaList[questList[i].areaIndex].cheeze.haveQuest = false;
                        areaList[questList[i].areaIndex].cheeze.SetAnimation();
                        questList[i].status = STATUS.NONE;
                    }
                }
                else
                {
                    // A completed active quest is not paid here; its result popup is shown on any
                    // pass when no popup, menu or minigame is open, and it stays ACTIVE until
                    // GetReward resets it.
                    if (questList[i].status == STATUS.ACTIVE && questList[i].isComplete())
                    {
                        //퀘스트 팝업 강제 호출.
                        if (PopupManager.instance.isPopup() == false && UIController.instance.IsMenu() == false && MinigameController.instance.isPlay() == false)
                        {
                            PopupManager.instance.popupQuest.ShowResult(questList[i]);
                        }
                        
                    }
                }

                activeQuestCount++;
            }
        }

        // The timer is not reset when an offer is made, so after a withdrawn notice another roll
        // can happen on the next call.
        if (activeQuestCount == 0 && questTermTick > questInterval)
        {
            // One random type and one random plot are drawn per call; if the type is busy or any
            // check fails, nothing is offered and the draw repeats on a later call, e.g. an
            // excluded type such as CHEEZE_STACK always fails isPossible.
            int selIdx = UnityEngine.Random.Range(0, questList.Length);
            if (questList[selIdx].status == STATUS.NONE)
            {
                // openArea is the exclusive upper bound, so only plots 0 to openArea - 1 can be
                // chosen.
                int selAreaIdx = UnityEngine.Random.Range(0, AreaManager.instance.openArea);
                // Skips the plot currently open in the PET view.
                if (UIController.instance.uiMode == UIController.UI_MODE.PET
                    && UIController.instance.focusArea.GetInstanceID() == areaList[selAreaIdx].GetInstanceID())
                {
                    return;
                }

                // The creature must be present, in FIELD status and without another marker, the
                // type must pass isPossible, and the plot's adventure group object must be hidden.
                if (areaList[selAreaIdx].IsEmpty() == false
                    && areaList[selAreaIdx].cheeze.status == Cheeze.STATUS_TYPE.FIELD
                    && areaList[selAreaIdx].cheeze.haveQuest == false
                    && questList[selIdx].isPossible(areaList[selAreaIdx])
                    && areaList[selAreaIdx].advGroup.gameObject.activeSelf == false)
                {
                    questList[selIdx].NoticeQuest(areaList[selAreaIdx]);
                }
            }
        }
    }

    public void Tick()
    {
        // Only accumulates time; the offer check itself runs in CheckLoop.
        questTermTick += Time.deltaTime;
    }

    /// <summary>
    /// 현재 진행중인 퀘스트...
    /// </summary>
    public Quest GetActiveQuest()
    {
        // Returns the first ACTIVE quest in enum order, or null when none is accepted.
        for (int i = 0; i < questList.Length; i++)
        {
            Quest quest = questList[i];
            if (quest.status == STATUS.ACTIVE)
            {
                return quest;
            }
        }

        return null;
    }

    public Quest GetQuest(int index)
    {
        // index is the TYPE integer; out-of-range values throw.
        return questList[index];
    }

    public Quest[] GetList()
    {
        return questList;
    }

    public void LoadData()
    {
        // A missing timer defaults to 0.
        questTermTick = SecurePlayerPrefs.GetFloat("questTermTick", 0);

        if (SecurePlayerPrefs.HasKey("quest_array"))
        {
            string[] dataArray = SecurePlayerPrefs.GetStringArray("quest_array", null);
            if (dataArray != null && dataArray.Length > 0)
            {
                // Entry i is parsed into slot i, matching the order GetBackUpData writes.
                for (int i = 0; i < dataArray.Length; i++)
                {
                    questList[i].ParseData(dataArray[i]);
                }
            }
        }
    }

    public void SaveData()
    {
        SecurePlayerPrefs.SetFloat("questTermTick", questTermTick);
        // Both the timer and all quests are rewritten on every save.
        SecurePlayerPrefs.SetStringArray("quest_array", GetBackUpData());
    }

    public void SetBackupData(string[] data)
    {
        // Replaces only the stored array; the in-memory quests change only after the next
        // LoadData.
        SecurePlayerPrefs.SetStringArray("quest_array", data);
    }

    public string[] GetBackUpData()
    {
        // One entry per quest in slot order; StringData gives excluded types "0@".
        string[] dataArray = new string[questList.Length];

        for (int i = 0; i < questList.Length; i++)
        {
            dataArray[i] = questList[i].StringData();
        }
        return dataArray;
    }
}

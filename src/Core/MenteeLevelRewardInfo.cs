/*
 * Describes the rewards for a mentee's level-up, with one separate preset for the mentor and one
 * for the mentee. In each preset the amounts start at zero, while the item and monster fields
 * start at -1 or MonsterRoleType.None.
 */
namespace Core {
    public class MenteeLevelUpRewardPresetInfo {
        public int energy;
        public int ticket; // 초대권(소환권이 아님)
        public int gold;
        public int crystal;
        public int honorPoint;
        public int itemType;
        public int itemNum;
        public int monsterRaceType;
        public int monsterRoleType;
        public int monsterGrade;
        public int monsterGotchaMinGrade;
        public int monsterGotchaMaxGrade;

        public MenteeLevelUpRewardPresetInfo() {
            energy = 0;
            ticket = 0;
            gold = 0;
            crystal = 0;
            honorPoint = 0;
            // The item type and monster selectors start at -1 rather than the zero used for the
            // amounts above.
            itemType = -1;
            itemNum = 0;
            monsterRaceType = -1;
            monsterGrade = -1;
            monsterRoleType = (int)MonsterRoleType.None;
            monsterGotchaMinGrade = -1;
            monsterGotchaMaxGrade = -1;
        }
    }

    public class MenteeLevelUpRewardInfo {
        public MenteeLevelUpRewardPresetInfo mentorReward;		// 멘토 보상.
        public MenteeLevelUpRewardPresetInfo menteeReward;		// 멘티 보상.

        public MenteeLevelUpRewardInfo() {
            // Both presets are created here, so neither reference is null after construction.
            mentorReward = new MenteeLevelUpRewardPresetInfo();
            menteeReward = new MenteeLevelUpRewardPresetInfo();
        }
    }
}

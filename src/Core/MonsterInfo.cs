/*
 * Keeps a monster's stored stats (identity, grade, race, level, experience, equipped items and
 * extra skills) and derives its battle abilities from balance tables reached through
 * BalanceManager. applyAndCalcAll is the entry point. It creates or resets a Context, fills
 * initial abilities and race attributes, and merges race and extra skills. It then stacks point
 * and percent modifiers from set buffs, strengthen, race bonuses, passive and leader skills and
 * items into a per-ability map, and finally computes every ability and max HP. Until that call,
 * most context getters return 0, null or race-table fallbacks. During battle, addBuffDebuff and
 * updateBuffDebuff layer timed modifiers over the computed values, and the hexagon and
 * distribution queries calculate on a clone so this instance stays unchanged.
 */
using System;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

using JsonFx.Json;

namespace Core {
    /// <summary>
    /// Marked serializable and cloneable; Clone copies the stored fields but none of the computed
    /// state, so a clone has to go through applyAndCalcAll before its abilities mean anything.
    /// </summary>
    [Serializable]
    public class MonsterInfo : ICloneable {
        /// <summary>
        /// Per-calculation state that exists only after applyAndCalcAll or makeEquipSkills succeeds
        /// for a known race. Every getter and setter on the outer class checks it for null first.
        /// </summary>
        private class Context {
            public int maxHp;

            public int defaultDamageType;
            public int battleType;
            public int magicAttrType;
            public int specialAttrType;
            /// <summary>
            /// Pairs in which x is the skill type and y is the skill level. makeEquipSkills
            /// rebuilds the list in place, so references handed out by getEquipSkills see each
            /// rebuild.
            /// </summary>
            public readonly List<Tuple2> equipSkills;

            /// <summary>
            /// A pair of -1 values means the monster is off the tactics grid; isInTactics tests
            /// both coordinates against -1.
            /// </summary>
            public int tacticsPosX;
            public int tacticsPosY;
            public int tacticsAggressionStep;
            public int tacticsAttackPriorityStep;

            public int fixedCurHp;
            /// <summary>
            /// When positive, replaces the computed max HP at the end of applyAndCalcAll; zero or
            /// negative lets BattleParameter.calcMaxHp decide.
            /// </summary>
            public int fixedMaxHp;

            public bool isBoss;

            public readonly List<MonsterShield> shields;

            public int defaultMoveSpeed;

            /// <summary>
            /// These nine fields hold the initial abilities. setInitialAbility and
            /// getInitialAbility map them to ability types: stamina to BaseAbilityStart, meleeAtk
            /// to BattleAbilityStart, and the rest by their matching names.
            /// </summary>
            public int stamina;
            public int defense;
            public int agility;
            public int perception;
            public int meleeAtk;
            public int rangeAtk;
            public int magicAtk;
            public int heal;
            public int intelligence;

            public Context() {
                shields = new List<MonsterShield>();
                equipSkills = new List<Tuple2>();

                // Starting at -1 means a new context counts as unplaced until tactics data is
                // applied.
                tacticsPosX = -1;
                tacticsPosY = -1;
            }

            /// <summary>
            /// Called on each recalculation because distributeInitialAbilities skips types whose
            /// step is 0. Without this reset, a value from an earlier race or grade would survive
            /// in those fields.
            /// </summary>
            public void resetInitialAbilities() {
                stamina = 0;
                defense = 0;
                agility = 0;
                perception = 0;
                meleeAtk = 0;
                rangeAtk = 0;
                magicAtk = 0;
                heal = 0;
                intelligence = 0;
            }
        }


        /// <summary>
        /// Stored in ObscuredString and ObscuredInt wrappers, which convert implicitly to and from
        /// string and int through the public properties below.
        /// </summary>
        private ObscuredString __id;
        /// <summary>
        /// Defaults to -1 in the constructor. The Max calculation preset also sets it back to -1.
        /// </summary>
        private ObscuredInt _randSeed;
        private ObscuredString _teamName;

        
        private ObscuredInt _grade;
        private ObscuredInt _raceType;
        
        private ObscuredInt _roleType;
        private ObscuredInt _style;

        private ObscuredInt _strengthenLevel;
        private ObscuredInt _strengthenFailExp;

        private ObscuredInt _level;
        private ObscuredInt _maxLevel;

        private ObscuredInt _exp;

        private ObscuredInt _curCondition;

        private ObscuredInt _transcendExp;
        private ObscuredInt _evolutionExp;

        public bool isLocked = false;
        private ObscuredInt _remodelLevel;
        /// <summary>
        /// Skills added on top of the race skill list. When an entry has the same type as a race
        /// skill, makeEquipSkills keeps only this entry and its level.
        /// </summary>
        public List<SkillSlotInfo> exSkills;

        /// <summary>
        /// An itemType of -1 marks an empty slot, which applyEquipItems skips. The constructor puts
        /// a fresh ItemSchema in each slot, so the slots start non-null.
        /// </summary>
        public ItemSchema equipWeapon;
        public ItemSchema equipArmor;
        public ItemSchema equipAcc;

        /// <summary>
        /// The JsonIgnore attribute keeps this flag and fixDefaultSkillLevel out of JsonFx
        /// serialization.
        /// </summary>
        [JsonIgnore]
        public bool isNew = false;

        [JsonIgnore]
        public bool fixDefaultSkillLevel;


        /// <summary>
        /// Null until a calculation finds the race in the table; it is then kept and reused by
        /// later recalculations.
        /// </summary>
        private Context _context;
        /// <summary>
        /// Accumulated static modifiers keyed by ability type index, each with separate point and
        /// percent parts. Cleared at the start of every full recalculation so repeated calls do not
        /// stack.
        /// </summary>
        private readonly Dictionary<int, StaticBuffDebuff> _staticBuffDebuffMap;
        /// <summary>
        /// One entry per MonsterAbilityType below Max. Each holds the final value and an optional
        /// MutableBuffDebuff for timed battle modifiers.
        /// </summary>
        private readonly MonsterFinalAbility[] _finalAbilities;
        /// <summary>
        /// Cached flags read by hasAnyBuff and hasAnyDebuff. Only updateBuffDebuff sets them;
        /// applyAndCalcAll clears them.
        /// </summary>
        private bool _hasAnyBuff;
        private bool _hasAnyDebuff;


        /// <summary>
        /// Builds an uncalculated monster with an empty id, zeroed stats, empty item slots and no
        /// context.
        /// </summary>
        public MonsterInfo() {
            _id = string.Empty;

            // Every slot is filled in the loop below, so getAbility and calcAbility never meet a
            // null entry.
            _finalAbilities = new MonsterFinalAbility[(int)MonsterAbilityType.Max];
            _staticBuffDebuffMap = new Dictionary<int, StaticBuffDebuff>();
            for (int idx = 0; idx < (int)MonsterAbilityType.Max; idx++) {
                _finalAbilities[idx] = new MonsterFinalAbility();
            }

            _randSeed = -1;

            _grade = 0;
            _raceType = 0;

            _roleType = 0;
            _style = 0;

            _strengthenFailExp = 0;
            _strengthenLevel = 0;

            _level = 0;
            _exp = 0;
            
            _curCondition = 0;

            _transcendExp = 0;
            _evolutionExp = 0;

            exSkills = new List<SkillSlotInfo>();

            equipWeapon = new ItemSchema();
            equipArmor = new ItemSchema();
            equipAcc = new ItemSchema();

            // remodelLevel starts at 1, so calcRemodelAbility adds one remodel increment even for
            // a monster that was never remodeled.
            _remodelLevel = 1;
        }

        public string _id {
            get { return __id; }
            set { __id = value; }
        }

        public int randSeed {
            get { return _randSeed; }
            set { _randSeed = value; }
        }

        public string teamName {
            get { return _teamName; }
            set { _teamName = value; }
        }

        public int grade {
            get { return _grade; }
            set { _grade = value; }
        }

        public int raceType {
            get { return _raceType; }
            set { _raceType = value; }
        }

        public int roleType {
            get { return _roleType; }
            set { _roleType = value; }
        }

        public int strengthenLevel {
            get { return _strengthenLevel; }
            set { _strengthenLevel = value; }
        }
        
        public int strengthenFailExp {
            get { return _strengthenFailExp; }
            set { _strengthenFailExp = value; }
        }

        public int level {
            get { return _level; }
            set { _level = value; }
        }

        public int maxLevel
        {
            get { return _maxLevel; }
            set { _maxLevel = value; }
        }

        public int exp {
            get { return _exp; }
            set { _exp = value; }
        }

        public int transcendExp {
            get { return _transcendExp; }
            set { _transcendExp = value; }
        }

        public int evolutionExp {
            get { return _evolutionExp; }
            set { _evolutionExp = value; }
        }

        public int remodelLevel {
            get { return _remodelLevel; }
            set { _remodelLevel = value; }
        }

        /// <summary>
        /// Copies the stored fields and builds new item schemas and skill slots through their own
        /// Clone calls, so changing the copy's equipment or skills leaves this instance alone. The
        /// context, static map and final abilities keep their constructor state.
        /// </summary>
        public object Clone() {
            MonsterInfo itemInfo = new MonsterInfo();

            itemInfo._id = _id;
            itemInfo.randSeed = randSeed;
            itemInfo.teamName = teamName;
            itemInfo.grade = grade;
            itemInfo.raceType = raceType;
            itemInfo.roleType = roleType;

            itemInfo.strengthenLevel = strengthenLevel;
            itemInfo.strengthenFailExp = strengthenFailExp;
            itemInfo.level = level;
            itemInfo.maxLevel = maxLevel;
            itemInfo.exp = exp;
            itemInfo.isLocked = isLocked;

            itemInfo.transcendExp = transcendExp;
            itemInfo.evolutionExp = evolutionExp;

            itemInfo.equipWeapon = equipWeapon.Clone() as ItemSchema;
            itemInfo.equipArmor = equipArmor.Clone() as ItemSchema;
            itemInfo.equipAcc = equipAcc.Clone() as ItemSchema;

            itemInfo.remodelLevel = remodelLevel;

            exSkills.ForEach(val => {
                itemInfo.exSkills.Add(val.Clone() as SkillSlotInfo);
            });

            return itemInfo;
        }

        /// <summary>
        /// Returns 0 until applyAndCalcAll has run; after that it returns the fixed or computed max
        /// HP.
        /// </summary>
        public int getMaxHp() {
            if (_context == null) {
                return 0;
            }

            return _context.maxHp;
        }

        /// <summary>
        /// Before calculation the value is read straight from the race table, and it is 0 when the
        /// race is unknown. After calculation the copy stored in the context is returned. The three
        /// getters that follow work the same way.
        /// </summary>
        public int getDefaultDamageType() {
            if (_context == null) {
                MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
                if (raceInfo == null) {
                    return 0;
                }
                return raceInfo.damageType;
            }

            return _context.defaultDamageType;
        }

        public int getBattleType() {
            if (_context == null) {
                MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
                if (raceInfo == null) {
                    return 0;
                }
                return raceInfo.battleType;
            }

            return _context.battleType;
        }

        public int getMagicAttrType() {
            if (_context == null) {
                MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
                if (raceInfo == null) {
                    return 0;
                }
                return raceInfo.magicAttrType;
            }

            return _context.magicAttrType;
        }

        public int getSpecialAttrType() {
            if (_context == null) {
                MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
                if (raceInfo == null) {
                    return 0;
                }
                return raceInfo.specialAttrType;
            }

            return _context.specialAttrType;
        }

        /// <summary>
        /// Returns the live context list, not a copy, or null before calculation.
        /// </summary>
        public List<Tuple2> getEquipSkills() {
            if (_context == null) {
                return null;
            }

            return _context.equipSkills;
        }

        /// <summary>
        /// With no context this returns GridPos.Zero, not (-1, -1), so callers cannot tell "no
        /// context" from a real zero position; isInTactics is the explicit placement test.
        /// </summary>
        public GridPos getTacticsPos() {
            if (_context == null) {
                return GridPos.Zero;
            }

            return new GridPos(_context.tacticsPosX, _context.tacticsPosY);
        }

        /// <summary>
        /// if x == -1 && y == -1, this monster is not placed on tactics grid. 
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void setTacticsPos(int x, int y) {
            // Without a context the call does nothing, so tactics set before the first calculation
            // are lost. Each tactics and HP setter below behaves the same way.
            if (_context == null) {
                return;
            }

            _context.tacticsPosX = x;
            _context.tacticsPosY = y;
        }

        public int getTacticsAggressionStep() {
            if (_context == null) {
                return 0;
            }

            return _context.tacticsAggressionStep;
        }

        public void setTacticsAggressionStep(int val) {
            if (_context == null) {
                return;
            }

            _context.tacticsAggressionStep = val;
        }

        public void setTacticsAttackPriorityStep(int val) {
            if (_context == null) {
                return;
            }

            _context.tacticsAttackPriorityStep = val;
        }

        public int getTacticsAttackPriorityStep() {
            if (_context == null) {
                return 0;
            }

            return _context.tacticsAttackPriorityStep;
        }

        public int getFixedCurHp() {
            if (_context == null) {
                return 0;
            }

            return _context.fixedCurHp;
        }

        public void setFixedCurHp(int val) {
            if (_context == null) {
                return;
            }

            _context.fixedCurHp = val;
        }

        public int getFixedMaxHp() {
            if (_context == null) {
                return 0;
            }

            return _context.fixedMaxHp;
        }

        public void setFixedMaxHp(int val) {
            if (_context == null) {
                return;
            }

            _context.fixedMaxHp = val;
        }

        public List<MonsterShield> getShields() {
            if (_context == null) {
                return null;
            }

            return _context.shields;
        }

        /// <summary>
        /// Returns null when there is no context or when idx is negative or past the end of the
        /// shield list, so callers can probe indices without catching exceptions.
        /// </summary>
        public MonsterShield getShield(int idx) {
            if (_context == null) {
                return null;
            }

            if (idx < 0) {
                return null;
            }

            if (idx >= _context.shields.Count) {
                return null;
            }

            return _context.shields[idx];
        }

        public int getDefaultMoveSpeed() {
            if (_context == null) {
                return 0;
            }

            return _context.defaultMoveSpeed;
        }

        public void setDefaultMoveSpeed(int val) {
            if (_context == null) {
                return;
            }

            _context.defaultMoveSpeed = val;
        }

        /// <summary>
        /// False before calculation. The flag is only set through setBoss, never by
        /// applyAndCalcAll.
        /// </summary>
        public bool isBoss() {
            if (_context == null) {
                return false;
            }

            return _context.isBoss;
        }

        public void setBoss(bool val) {
            if (_context == null) {
                return;
            }

            _context.isBoss = val;
        }

        /// <summary>
        /// Indexes the array directly, so a type outside 0 to Max-1 throws. The value is 0 until a
        /// calculation or a buff sets it.
        /// </summary>
        public int getAbility(MonsterAbilityType abilityType) {
            return _finalAbilities[(int)abilityType].value;
        }

        /// <summary>
        /// Only the first damage op of each equipped skill is checked, with a bitwise AND. For
        /// example, a skill with damage type 6 matches a query of 2 because 6 &amp; 2 = 2. With no
        /// context or no equipped skills the result is false.
        /// </summary>
        public bool hasSkillAsDamageType(int damageType) {
            if (_context == null) {
                return false;
            }

            for (int idx = 0; idx < _context.equipSkills.Count; idx++) {
                int skillType = _context.equipSkills[idx].x;

                SkillInfo skillInfo = BalanceManager.getSkillTable().getInfo(skillType);

                if (skillInfo.damageOp.Count > 0) {
                    if ((skillInfo.damageOp[0].damageType & damageType) != 0) {
                        return true;
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Rebuilds the equipped skill list: race skills first, unless an extra skill has the same
        /// type, then every extra skill with its own level. Example: race skills (10,1),(11,1) and
        /// extra skill 11 at level 3 give (10,1),(11,3). Creates the context if needed; an unknown
        /// race leaves everything unchanged.
        /// </summary>
        private void makeEquipSkills() {
            MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
            if (raceInfo == null) {
                return;
            }

            if (_context == null) {
                _context = new Context();
            }

            _context.equipSkills.Clear();

            foreach (Tuple2 raceSkill in raceInfo.skillList) {
                // race적 의거해서 주어지는 스킬이 
                // 개별 스킬세트에 의해 중복됐는지 체크한다.

                bool isAlreadyExist = false;
                foreach (SkillSlotInfo exSkill in exSkills) {
                    // 직접 추가한 스킬에 이미 있는 스킬이라면 무시한다.
                    if (exSkill.skillType == raceSkill.x) {
                        isAlreadyExist = true;
                        break;
                    }
                }

                // 중복되지 않은 스킬만 장착한다.
                if (isAlreadyExist == false) {
                    _context.equipSkills.Add(new Tuple2(raceSkill.x, raceSkill.y));
                }
            }


            // 개별 스킬세트
            for (int idx = 0; idx < exSkills.Count; idx++) {
                _context.equipSkills.Add(new Tuple2(exSkills[idx].skillType, exSkills[idx].level));
            }
        }

        /// <summary>
        /// Calculates on a clone so this instance's context, buffs and level are not touched, then
        /// lets BattleParameter turn the clone into hexagon values.
        /// </summary>
        public MonsterHexagonAbilities calcHexagonAbilities(MonsterInfoApplyAndCalcType calcType) {
            MonsterInfo cloneMonsterInfo = this.Clone() as MonsterInfo;

            cloneMonsterInfo.applyAndCalcAll(calcType);

            return BalanceManager.getBattleParameter().calcHexagonAbilities(cloneMonsterInfo);
        }

        /// <summary>
        /// Returns the calculated clone itself, leaving this instance unchanged.
        /// </summary>
        public MonsterInfo distributeAbilities(MonsterInfoApplyAndCalcType calcType) {
            MonsterInfo cloneMonsterInfo = this.Clone() as MonsterInfo;

            cloneMonsterInfo.applyAndCalcAll(calcType);
            return cloneMonsterInfo;
        }

        /// <summary>
        /// Maps a preset to the flag overload with no team, so tactics, set buffs and leader skills
        /// are never applied here. The flags are strengthen, race bonus, condition, items, passive
        /// skills: All and Max turn them all on; Naked only strengthen; RaceNaked adds race bonus;
        /// RaceEquip adds items; RaceSkill adds passive skills. A value not listed does nothing.
        /// </summary>
        public void applyAndCalcAll(MonsterInfoApplyAndCalcType calcType) {
            switch (calcType) {
                case MonsterInfoApplyAndCalcType.All: {
                    applyAndCalcAll(null, true, true, true, true, true);
                }
                break;

                case MonsterInfoApplyAndCalcType.Pure: {
                    // Pure overwrites the stored level on this instance before calculating, so
                    // growth is taken at level 1. The clone-based callers keep the original level.
                    level = 1;
                    applyAndCalcAll(null, false, false, false, false, false);
                }
                break;

                case MonsterInfoApplyAndCalcType.Naked: {
                    applyAndCalcAll(null, true, false, false, false, false);
                }
                break;

                case MonsterInfoApplyAndCalcType.RaceNaked: {
                    applyAndCalcAll(null, true, true, false, false, false);
                }
                break;

                case MonsterInfoApplyAndCalcType.RaceEquip: {
                    applyAndCalcAll(null, true, true, false, true, false);
                }
                break;

                case MonsterInfoApplyAndCalcType.RaceSkill: {
                    applyAndCalcAll(null, true, true, false, false, true);
                }
                break;

                case MonsterInfoApplyAndCalcType.Max: {
                    randSeed = -1;
                    applyAndCalcAll(null, true, true, true, true, true);
                }
                break;
            }
        }

        /// <summary>
        /// Rebuilds every derived value from scratch, in a fixed order. Initial abilities come
        /// first, then race attributes and equipped skills, tactics placement, the static buff map
        /// and final values are reset, and then the team's set buffs, strengthen, race bonus,
        /// passive and leader skills, items and condition are applied. A full recalculation and the
        /// max HP come last. If the race is not in the table, nothing is changed, including an
        /// existing context.
        /// </summary>
        public void applyAndCalcAll(MonsterTeamInfo teamInfo = null, bool doApplyStrengthen = true, bool doApplyRaceBonusAbility = true, bool doApplyCondition = true, bool doApplyEquipItem = true, bool doApplyPassiveSkill = true) {
            MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
            if (raceInfo == null) {
                return;
            }

            if (_context == null) {
                _context = new Context();
            } else {
                // Reusing the context keeps tactics and fixed HP values from earlier calls; only
                // the initial abilities are zeroed before being redistributed.
                _context.resetInitialAbilities();
            }

            distributeInitialAbilities();

            _context.battleType = raceInfo.battleType;
            _context.magicAttrType = raceInfo.magicAttrType;
            _context.specialAttrType = raceInfo.specialAttrType;
            _context.defaultDamageType = raceInfo.damageType;

            // Runs after the race attributes are set and before any passive skill is applied,
            // because applyPassiveSkills walks the list built here.
            makeEquipSkills();

            // With no team, the tactics fields keep whatever the context already held from earlier
            // calls or setters.
            if (teamInfo != null) {
                // 배치 정보 set
                MonsterTacticsInfo tacticsInfo = teamInfo.tactics.findMonsterTactics(_id);
                if (tacticsInfo != null) {
                    _context.tacticsPosX = tacticsInfo.posx;
                    _context.tacticsPosY = tacticsInfo.posy;
                    _context.tacticsAggressionStep = tacticsInfo.aggressionStep;
                    _context.tacticsAttackPriorityStep = tacticsInfo.attackPriorityStep;
                } else {
                    _context.tacticsPosX = -1;
                    _context.tacticsPosY = -1;
                    _context.tacticsAggressionStep = 0;
                    _context.tacticsAttackPriorityStep = 0;
                }
            }

            // addStaticBuffDebuff adds onto existing entries, so the map and flags are cleared
            // before any modifier is re-added.
            _staticBuffDebuffMap.Clear();
            _hasAnyBuff = false;
            _hasAnyDebuff = false;

            // Dropping mutableBuffDebuff here discards any timed battle buffs, so calling this
            // during battle removes them.
            for (int abilityType = 0; abilityType < (int)MonsterAbilityType.Max; abilityType++) {
                _finalAbilities[abilityType].value = 0;
                _finalAbilities[abilityType].mutableBuffDebuff = null;
            }

            // Set buffs depend on the whole team, so they are only looked up when team tactics
            // exist.
            if (teamInfo != null && teamInfo.tactics != null) {
                List<MonsterSetBuffOp> setBuffs = BalanceManager.getMonsterParameter().findSetBuff(teamInfo);
                if (setBuffs != null) {
                    applySetBuffs(setBuffs);
                }
            }

            // 각성의 경우에는 특수하게 증가한다.
            if (doApplyStrengthen) {
                applyStrengthen();
            }

            if (doApplyRaceBonusAbility) {
                applyRaceBonusAbilities();
            }


            // 스킬 중 Form, Item은 항상 in access 상태에 놓여 있다.
            // 그러므로, static inc에 항상 영향을 받으므로
            // passive skill을 반드시 먼저 적용해야 inAccSkill에 의해 영향을 받지 않는다.
            if (doApplyPassiveSkill) {
                applyPassiveSkills(teamInfo);
            }

            if (doApplyEquipItem) {
                // monster item에 의한 static inc는 나중에 적용...
                applyEquipItems();
            }

            // 각종 상태 처리
            if (doApplyCondition) {
                applyCondition();
            }


            // 최종적으로 능력치 계산
            calcAllAbilities();
            
            // Max HP is computed last because calcMaxHp receives this monster after all abilities
            // and the move speed are final.
            _context.defaultMoveSpeed = raceInfo.moveSpeed;

            if (_context.fixedMaxHp > 0) {
                _context.maxHp = _context.fixedMaxHp;
            } else {
                _context.maxHp = BalanceManager.getBattleParameter().calcMaxHp(this);
            }            
        }

        /// <summary>
        /// Entries whose role or race limit does not match this monster are skipped. The amountType
        /// of each remaining entry decides whether its amount goes to the point or the percent
        /// part.
        /// </summary>
        private void applySetBuffs(List<MonsterSetBuffOp> setBuffs) {
            foreach (MonsterSetBuffOp setBuff in setBuffs) {
                if (MonsterRoleTypeUtil.isCompatible((MonsterRoleType)roleType, (MonsterRoleType)setBuff.limitRoleType) == false) {
                    // 역할군이 맞지 않는 경우...
                    continue;
                }

                if (MonsterRaceTypeUtil.isCompatible(raceType, setBuff.limitRaceType) == false) {
                    // 인종 및 속성이 맞지 않는 경우...
                    continue;
                }

                int _amount = setBuff.amountBase;
                addStaticBuffDebuff(setBuff.abilityType, _amount, setBuff.amountType);
            }
        }

        /// <summary>
        /// Placed only when both coordinates differ from -1; false before calculation.
        /// </summary>
        public bool isInTactics() {
            if (_context == null) {
                return false;
            }

            return _context.tacticsPosX != -1 && _context.tacticsPosY != -1;
        }

        /// <summary>
        /// Answers without changing anything. It uses the same gate as addBuffDebuff; when the
        /// ability already has a timed buff, that buff decides whether this value and type can
        /// change it.
        /// </summary>
        public bool canApplyBuffDebuff(int abilityType, int val, int valType) {
            if (checkBuffDebuffAvaiable((MonsterAbilityType)abilityType) == false) {
                return false;
            }

            if (_finalAbilities[abilityType].mutableBuffDebuff == null) {
                return true;
            } else {
                return _finalAbilities[abilityType].mutableBuffDebuff.canChangeBuffDebuff(val, valType);
            }
        }

        /// <summary>
        /// 배틀 초기시에만 적용된다.
        /// </summary>
        /// <param name="abilityType"></param>
        /// <param name="val"></param>
        /// <param name="valType">1: point, 2: percent</param>
        private bool addStaticBuffDebuff(int abilityType, int val, int valType) {
            // Out-of-range ability types are rejected with false. Otherwise a zero entry is
            // created on first use and the amount is added to its percent or point field. Example:
            // +10 points then +20 percent gives point 10 and percent 20. A valType matching
            // neither adds nothing but still recalculates and returns true.
            if (abilityType < 0 || abilityType >= (int)MonsterAbilityType.Max) {
                return false;
            }

            if (_staticBuffDebuffMap.ContainsKey(abilityType) == false) {
                _staticBuffDebuffMap.Add(abilityType, new StaticBuffDebuff(0, 0));
            }

            StaticBuffDebuff staticBuffDebuff = _staticBuffDebuffMap[abilityType];

            if (valType == (int)ValueType.Percent) {
                staticBuffDebuff.percent += val;
            } else if (valType == (int)ValueType.Point) {
                staticBuffDebuff.point += val;
            }

            // Recalculates just this ability so its final value reflects the new modifier right
            // away; applyAndCalcAll still recomputes everything at its end.
            calcAbility(abilityType);
            return true;
        }

        /// <summary>
        /// Blocks modifiers on abilities the monster lacks. A monster with 0 initial range attack
        /// gets no RangeAtk modifiers. The physical rate types are blocked only when both melee and
        /// range attack are 0. The magic rate types need an equipped skill whose first damage op
        /// shares a bit with 4032. No context means false.
        /// </summary>
        private bool checkBuffDebuffAvaiable(MonsterAbilityType abilityType) {
            if (_context == null) {
                return false;
            }

            // 기초능력치 값이 0이면 적용될 수 없는 버프디버프 
            if (abilityType == MonsterAbilityType.BattleAbilityStart && getInitialAbility(MonsterAbilityType.BattleAbilityStart) == 0) {
                return false;
            }

            if (abilityType == MonsterAbilityType.RangeAtk && getInitialAbility(MonsterAbilityType.RangeAtk) == 0) {
                return false;
            }

            if (abilityType == MonsterAbilityType.MagicAtk && getInitialAbility(MonsterAbilityType.MagicAtk) == 0) {
                return false;
            }

            if (abilityType == MonsterAbilityType.Heal && getInitialAbility(MonsterAbilityType.Heal) == 0) {
                return false;
            }

            if (abilityType == MonsterAbilityType.AllPhysicalDamRate && getInitialAbility(MonsterAbilityType.BattleAbilityStart) == 0 && getInitialAbility(MonsterAbilityType.RangeAtk) == 0) {
                return false;
            }

            if (abilityType == MonsterAbilityType.AllPhysicalDefIgnoreRate && getInitialAbility(MonsterAbilityType.BattleAbilityStart) == 0 && getInitialAbility(MonsterAbilityType.RangeAtk) == 0) {
                return false;
            }

            if (abilityType == MonsterAbilityType.AllMagicDamRate && hasSkillAsDamageType(4032) == false) {
                return false;
            }

            if (abilityType == MonsterAbilityType.AllMagicResIgnoreRate && hasSkillAsDamageType(4032) == false) {
                return false;
            }

            if (abilityType == MonsterAbilityType.HealAmtRate && getInitialAbility(MonsterAbilityType.Heal) == 0) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// On the first timed modifier for an ability, the current final value becomes the base of
        /// a new MutableBuffDebuff. Each accepted add stores calc(-1) as the final value. Returns
        /// false for out-of-range types, blocked types, or when add rejects the modifier.
        /// </summary>
        public bool addBuffDebuff(int abilityType, int val, int valType, int keepTime, int keepType, bool isNewType = false) {
            if (abilityType < 0 || abilityType >= (int)MonsterAbilityType.Max) {
                return false;
            }

            if (checkBuffDebuffAvaiable((MonsterAbilityType) abilityType) == false) {
                return false;
            }

            if (_finalAbilities[abilityType].mutableBuffDebuff == null) {
                int _preAmount = _finalAbilities[abilityType].value;
                _finalAbilities[abilityType].mutableBuffDebuff = new MutableBuffDebuff(_preAmount);
            }

            MutableBuffDebuff mutableBuffDebuff = _finalAbilities[abilityType].mutableBuffDebuff;
            if (mutableBuffDebuff.add(val, valType, keepTime, keepType, isNewType)) {
                _finalAbilities[abilityType].value = mutableBuffDebuff.calc(-1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The grade's base value and the step's range y go through Global.MultRatio; the range x
        /// is then added, plus the remodel value once per remodel level. Example: if MultRatio gave
        /// 120, with x 5, remodel value 3 and remodel level 2, the result is 120 + 5 + 6 = 131.
        /// </summary>
        private int calcRemodelAbility(int grade, int step, int remodelLevel) {
            int baseAbilityVal = BalanceManager.getMonsterParameter().getGradeInfo(grade).baseAbilityVal;
            Tuple2 rangeGenerateAbilityValPerStep = BalanceManager.getMonsterParameter().getGenerateAbilityValRangePerStep(step);
            int remodelAbilityVal = BalanceManager.getMonsterParameter().getRemodelAbilityVal();

            int v0 = Global.MultRatio(baseAbilityVal, rangeGenerateAbilityValPerStep.y);
            int v1 = v0 + rangeGenerateAbilityValPerStep.x;
            int v2 = v1 + remodelAbilityVal * remodelLevel;

            return v2;
        }

        /// <summary>
        /// Walks the types from BaseAbilityStart through Intelligence inclusive. Types whose race
        /// step is 0 keep the 0 left by resetInitialAbilities.
        /// </summary>
        private void distributeInitialAbilities() {
            // All 은 능력치가 아니다...
            for (int abilityType = (int)MonsterAbilityType.BaseAbilityStart; abilityType <= (int)MonsterAbilityType.Intelligence; abilityType++) {
                // step = 0 이면, 기초 스킬 능력치 분배를 하지 않는다.
                int step = BalanceManager.getMonsterParameter().getAbilityStep(raceType, abilityType);
                if (step == 0) {
                    continue;
                }

                setInitialAbility(abilityType, calcRemodelAbility(grade, step, remodelLevel));
            }
        }

        /// <summary>
        /// Types other than the nine initial abilities are ignored, as is any call made before a
        /// context exists.
        /// </summary>
        public void setInitialAbility(int abilityType, int value) {
            if (_context == null) {
                return;
            }

            switch (abilityType) {
            case (int)MonsterAbilityType.BaseAbilityStart: _context.stamina = value; break;
            case (int)MonsterAbilityType.Defense: _context.defense = value; break;
            case (int)MonsterAbilityType.Agility: _context.agility = value; break;
            case (int)MonsterAbilityType.Perception: _context.perception = value; break;
            case (int)MonsterAbilityType.BattleAbilityStart: _context.meleeAtk = value; break;
            case (int)MonsterAbilityType.RangeAtk: _context.rangeAtk = value; break;
            case (int)MonsterAbilityType.MagicAtk: _context.magicAtk = value; break;
            case (int)MonsterAbilityType.Heal: _context.heal = value; break;
            case (int)MonsterAbilityType.Intelligence: _context.intelligence = value; break;
            }
        }


        /// <summary>
        /// Returns 0 for types without an initial ability field and for an uncalculated monster.
        /// </summary>
        public int getInitialAbility(MonsterAbilityType abilityType) {
            if (_context == null) {
                return 0;
            }

            switch (abilityType) {
            case MonsterAbilityType.BaseAbilityStart: return _context.stamina;
            case MonsterAbilityType.Defense: return _context.defense;
            case MonsterAbilityType.Agility: return _context.agility;
            case MonsterAbilityType.Perception: return _context.perception;
            case MonsterAbilityType.BattleAbilityStart: return _context.meleeAtk;
            case MonsterAbilityType.RangeAtk: return _context.rangeAtk;
            case MonsterAbilityType.MagicAtk: return _context.magicAtk;
            case MonsterAbilityType.Heal: return _context.heal;
            case MonsterAbilityType.Intelligence: return _context.intelligence;
            }

            return 0;
        }

        /// <summary>
        /// Ages timed modifiers whose keep type is 0; the method name ties this keep type to
        /// elapsed time.
        /// </summary>
        public bool updateBuffDebuffByTime() {
            return updateBuffDebuff(0);
        }

        /// <summary>
        /// Each ability with a timed modifier is updated for the given keep type; when that changes
        /// something, the final value is recomputed. The buff and debuff flags are rebuilt across
        /// all abilities after each update, so they reflect the state after expiry. Returns true if
        /// at least one ability changed.
        /// </summary>
        public bool updateBuffDebuff(int keepType) {
            int numChanged = 0;

            _hasAnyBuff = false;
            _hasAnyDebuff = false;


            for (int abilityType = 0; abilityType < (int)MonsterAbilityType.Max; abilityType++) {

                if (_finalAbilities[abilityType].mutableBuffDebuff != null && _finalAbilities[abilityType].mutableBuffDebuff.updateAndRemove(keepType)) {
                    _finalAbilities[abilityType].value = _finalAbilities[abilityType].mutableBuffDebuff.calc(-1);
                    numChanged++;
                }

                if (_hasAnyBuff == false) {
                    _hasAnyBuff = this.hasBuff(abilityType);
                }

                if (_hasAnyDebuff == false) {
                    _hasAnyDebuff = this.hasDebuff(abilityType);
                }
            }

            if (numChanged > 0) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Computes one final value. Offering races get 1 for every ability. Otherwise: initial
        /// ability plus level growth, plus static points, clamped at 0 for types below 14; then the
        /// static percent is applied and the sum clamped again. Example following the formula
        /// comment: 50 + 30 + 20 points = 100, and 10 percent gives 110. An unknown race leaves the
        /// value untouched.
        /// </summary>
        private void calcAbility(int abiltyType) {
            MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
            if (raceInfo == null) {
                return;
            }

            // 식자재면 모든 능력치는 1이다... 
            if (raceInfo.isOffering) {
                _finalAbilities[abiltyType].value = 1;
                return;
            }

            int _defaultBase = getInitialAbility((MonsterAbilityType)abiltyType);

            int _grBase = 0;
            _grBase = BalanceManager.getMonsterParameter().calcAbilityGrowingIncVal(raceType, 0, abiltyType, level);


            int _pointAdd = 0;
            int _percentAdd = 0;
            if (_staticBuffDebuffMap.ContainsKey(abiltyType)) {
                _pointAdd = _staticBuffDebuffMap[abiltyType].point;
                _percentAdd = _staticBuffDebuffMap[abiltyType].percent;
            }
            
            int _beforePercent = _defaultBase + _grBase;
            int _pointSum = _beforePercent + _pointAdd;

            if (abiltyType < 14) {
                if (_pointSum <= 0) {
                    _pointSum = 0;
                }
            }

            // Percent를 통해 얻어지는 값은 Base를 바탕으로 하며, 소수점이 남는 경우에는 반올림 처리한다.
            // 공식) 최종 value = ROUND(값*인크리스수치/100)+인크리스값
            int _permanentPercentValue = Global.CalcRatio(_percentAdd, 100);
            _pointSum += Global.MultRatio(_pointSum, _permanentPercentValue);

            if (abiltyType < 14) {
                if (_pointSum <= 0) {
                    _pointSum = 0;
                }
            }

            int i_percentValue = _pointSum;

            // A timed modifier replaces the computed value with its own result, calculated from
            // the new sum, so static changes during battle still reach buffed abilities.
            if (_finalAbilities[abiltyType].mutableBuffDebuff != null) {
                // 최종 값은 구간화된 버프 디버프를 검사해서 나온 값을 사용한다.
                i_percentValue = _finalAbilities[abiltyType].mutableBuffDebuff.calc(_pointSum);
            }

            _finalAbilities[abiltyType].value = i_percentValue;
        }

        /// <summary>
        /// Covers every type below Max, including those without an initial ability, which then get
        /// only growth and static modifiers.
        /// </summary>
        private void calcAllAbilities() {
            for (int idx = 0; idx < (int)MonsterAbilityType.Max; idx++) {
                calcAbility(idx);
            }
        }

        private bool hasBuff(int abilityType) {
            if (_finalAbilities[abilityType].mutableBuffDebuff != null) {
                return _finalAbilities[abilityType].mutableBuffDebuff.hasBuff();
            }

            return false;
        }

        private bool hasDebuff(int abilityType) {
            if (_finalAbilities[abilityType].mutableBuffDebuff != null) {
                return _finalAbilities[abilityType].mutableBuffDebuff.hasDebuff();
            }

            return false;
        }

        /// <summary>
        /// Returns the cached flag, which is only as current as the last updateBuffDebuff call;
        /// before any such call it is false.
        /// </summary>
        public bool hasAnyBuff() {
            return _hasAnyBuff;
        }

        public bool hasAnyDebuff() {
            return _hasAnyDebuff;
        }

        /// <summary>
        /// Rebuilds the leader's equipped skills, then applies every leader skill with mark bit 1
        /// as a static modifier with this monster as invoker. Skills with applyTargetType 0 apply
        /// only when the leader is this same object. No team or no leader means nothing is applied.
        /// </summary>
        private void applyPassiveLeaderSkills(MonsterTeamInfo teamInfo) {
            if (teamInfo == null) {
                return;
            }

            MonsterInfo leaderMonsterInfo = teamInfo.getLeader();
            if (leaderMonsterInfo == null) {
                return;
            }

            leaderMonsterInfo.makeEquipSkills();

            // leader의 skill list
            List<Tuple2> leaderSkillList = leaderMonsterInfo._context.equipSkills;
            for (int skillIdx = 0; skillIdx < leaderSkillList.Count; skillIdx++) {
                // skill type
                int skillType = leaderSkillList[skillIdx].x;
                int skillLevel = leaderSkillList[skillIdx].y;

                SkillInfo skillInfo = BalanceManager.getSkillTable().getInfo(skillType);
                if (skillInfo == null) {
                    continue;
                }

                // leader skill의 경우
                if (skillInfo.header.isLeaderSkill == false) {
                    continue;
                }

                // static일 경우...
                if ((skillInfo.header.skillMarkType & 1) == 0) {
                    continue;
                }

                if (skillInfo.header.applyTargetType == 0) {
                    // 오직 리더에게만 적용되는 스킬인데, this가 리더가 아니면...
                    if (leaderMonsterInfo != this) {
                        continue;
                    }
                }

                // 항상 발동하는 스킬은 바로 적용한다.
                internalApplySkillBuffOp(this, skillLevel, skillInfo.buffOp, true);
                internalApplySkillDebuffOp(this, skillLevel, skillInfo.debuffOp, true);
            }
        }

        /// <summary>
        /// Applies this monster's own non-leader skills that carry mark bit 1 to the static map,
        /// then the team leader's skills. Runs only after makeEquipSkills has filled the context
        /// list.
        /// </summary>
        private void applyPassiveSkills(MonsterTeamInfo teamInfo) {

            for (int skillIdx = 0; skillIdx < _context.equipSkills.Count; skillIdx++) {
                SkillInfo skillInfo = BalanceManager.getSkillTable().getInfo(_context.equipSkills[skillIdx].x);
                if (skillInfo == null) {
                    continue;
                }

                // leader는 for문에서 처리하지 않는다.
                if (skillInfo.header.isLeaderSkill) {
                    continue;
                }

                // static이 아니면 처리하지 않는다.
                if ((skillInfo.header.skillMarkType & 1) == 0) {
                    continue;
                }

                internalApplySkillBuffOp(this, _context.equipSkills[skillIdx].y, skillInfo.buffOp, true);
                internalApplySkillDebuffOp(this, _context.equipSkills[skillIdx].y, skillInfo.debuffOp, true);
            }

            // also apply leader skill!!!
            applyPassiveLeaderSkills(teamInfo);
        }

        /// <summary>
        /// Returns 0 when the strengthen level is 0. Otherwise the initial ability plus growth at
        /// the grade's maximum level goes through Global.MultRatio with a ratio of 0.
        /// </summary>
        private int calcStrengthenIncAbility(int abilityType) {
            if (strengthenLevel == 0) {
                return 0;
            }

            int maxLevel = BalanceManager.getMonsterParameter().getMaxMonsterLevel(grade);
            int _defaultBase = getInitialAbility((MonsterAbilityType)abilityType);
            int _percentAdd = BalanceManager.getMonsterParameter().calcAbilityGrowingIncVal(raceType, 0, abilityType, maxLevel);

            int _pointSum = _defaultBase + _percentAdd;
            int _permanentPercentValue = 0;

            int v = Global.MultRatio(_pointSum, _permanentPercentValue);

            return v;
        }

        /// <summary>
        /// Adds one point modifier per type from index 0 through Intelligence, with each call
        /// recalculating that ability.
        /// </summary>
        private void applyStrengthen() {
            if (strengthenLevel == 0) {
                return;
            }

            // All 은 능력치가 아니다...
            for (int abilityType = 0; abilityType <= (int)MonsterAbilityType.Intelligence; abilityType++) {
                addStaticBuffDebuff(abilityType, calcStrengthenIncAbility(abilityType), (int)ValueType.Point);
            }
        }

        /// <summary>
        /// Each filled slot is rebuilt into an ItemInfo from its seed, type and level. Its buff
        /// ops, then its debuff ops, go into the static map; a slot whose ItemInfo cannot be
        /// created is skipped.
        /// </summary>
        private void applyEquipItems() {
            if (equipWeapon.itemType != -1) {
                ItemInfo itemInfo = BalanceManager.getItemTable().createItemInfo(equipWeapon.randSeed, equipWeapon.itemType, equipWeapon.itemLevel);
                if (itemInfo != null) {
                    applyItemBuffOp(itemInfo.buffOp);
                    applyItemDebuffOp(itemInfo.debuffOp);
                }
            }

            if (equipArmor.itemType != -1) {
                ItemInfo itemInfo = BalanceManager.getItemTable().createItemInfo(equipArmor.randSeed, equipArmor.itemType, equipArmor.itemLevel);
                if (itemInfo != null) {
                    applyItemBuffOp(itemInfo.buffOp);
                    applyItemDebuffOp(itemInfo.debuffOp);
                }
            }

            if (equipAcc.itemType != -1) {
                ItemInfo itemInfo = BalanceManager.getItemTable().createItemInfo(equipAcc.randSeed, equipAcc.itemType, equipAcc.itemLevel);
                if (itemInfo != null) {
                    applyItemBuffOp(itemInfo.buffOp);
                    applyItemDebuffOp(itemInfo.debuffOp);
                }
            }
        }

        /// <summary>
        /// The race bonus map uses string keys, converted with ToInt into ability types. Bonuses go
        /// only to abilities whose initial value is positive, so a race bonus never gives a monster
        /// an ability it lacks.
        /// </summary>
        private void applyRaceBonusAbilities() {
            MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
            if (raceInfo == null) {
                return;
            }

            foreach(KeyValuePair<string, int> keyValuePair in raceInfo.bonusAbilityMap)  {
                int abilityType = keyValuePair.Key.ToInt();
                int amount = keyValuePair.Value;

                // 해당 능력이 0인 경우는 적용하지 않는다.
                if (getInitialAbility((MonsterAbilityType)abilityType) <= 0) {
                    continue;
                }

                addStaticBuffDebuff(abilityType, amount, (int)ValueType.Point);
            }
        }

        /// <summary>
        /// Applies only the ops whose role and race limits match this monster, and returns how many
        /// the static map accepted.
        /// </summary>
        private int applyItemBuffOp(List<ItemBuffOpInfo> buffOpInfoVec) {
            int numApplied = 0;

            for (int idx = 0; idx < buffOpInfoVec.Count; idx++) {
                ItemBuffOpInfo buffOpInfo = buffOpInfoVec[idx];

                if (MonsterRoleTypeUtil.isCompatible((MonsterRoleType)roleType, (MonsterRoleType)buffOpInfo.limitRoleType) == false) {
                    // 역할군이 맞지 않는 경우...
                    continue;
                }

                if (MonsterRaceTypeUtil.isCompatible(raceType, buffOpInfo.limitRaceType) == false) {
                    // 인종 및 속성이 맞지 않는 경우...
                    continue;
                }

                int _amount = buffOpInfo.amountBase;
                if (addStaticBuffDebuff(buffOpInfo.abilityType, _amount, buffOpInfo.amountType)) {
                    numApplied++;
                }
            }

            return numApplied;
        }

        /// <summary>
        /// Unlike item buffs, item debuffs have no role or race filter; every op is tried and the
        /// accepted ones are counted.
        /// </summary>
        private int applyItemDebuffOp(List<ItemDebuffOpInfo> debuffOpInfoVec) {
            int numApplied = 0;

            for (int idx = 0; idx < debuffOpInfoVec.Count; idx++) {
                ItemDebuffOpInfo debuffOpInfo = debuffOpInfoVec[idx];

                int _amount = debuffOpInfo.amountBase;
                if (addStaticBuffDebuff(debuffOpInfo.abilityType, _amount, debuffOpInfo.amountType)) {
                    numApplied++;
                }
            }

            return numApplied;
        }

        /// <summary>
        /// deprecated.
        /// </summary>
        /// <param name="invoker"></param>
        /// <param name="skillLevel"></param>
        /// <param name="buffOpInfoVec"></param>
        /// <returns></returns>
        public int applySkillBuffOp(MonsterInfo invoker, int skillLevel, List<SkillBuffOpInfo> buffOpInfoVec) {
            // Applies the ops as timed modifiers through addBuffDebuff, not as static ones.
            return internalApplySkillBuffOp(invoker, skillLevel, buffOpInfoVec, false);
        }

        private void applyCondition() {

        }

        /// <summary>
        /// Each op's calc fills the target ability, value type, amount, duration and keep type from
        /// the invoker and skill level. With toStatic the amount goes to the static map and the
        /// duration and keep type are ignored; otherwise it becomes a timed modifier. Returns the
        /// number of accepted ops.
        /// </summary>
        private int internalApplySkillBuffOp(MonsterInfo invoker, int skillLevel, List<SkillBuffOpInfo> buffOpInfoVec, bool toStatic) {
            int numApplied = 0;

            for (int idx = 0; idx < buffOpInfoVec.Count; idx++) {
                SkillBuffOpInfo buffOpInfo = buffOpInfoVec[idx];

                int _touchTarget = 0;
                int _buffType = 0;
                int _amount = 0;
                int _time = 0;
                int _keepType = 0;
                buffOpInfo.calc(invoker, skillLevel, out _touchTarget, out _buffType, out _amount, out _time, out _keepType);

                bool isApplyable = false;
                if (toStatic) {
                    isApplyable = addStaticBuffDebuff(_touchTarget, _amount, _buffType);
                } else {
                    isApplyable = addBuffDebuff(_touchTarget, _amount, _buffType, _time, _keepType);
                }

                if (isApplyable) {
                    numApplied++;
                }
            }

            return numApplied;
        }

        /// <summary>
        /// deprecated.
        /// </summary>
        /// <param name="invoker"></param>
        /// <param name="skillLevel"></param>
        /// <param name="debuffOpInfoVec"></param>
        /// <returns></returns>
        public int applySkillDebuffOp(MonsterInfo invoker, int skillLevel, List<SkillDebuffOpInfo> debuffOpInfoVec) {
            return internalApplySkillDebuffOp(invoker, skillLevel, debuffOpInfoVec, false);
        }

        /// <summary>
        /// Same flow as the buff version, for debuff ops.
        /// </summary>
        private int internalApplySkillDebuffOp(MonsterInfo invoker, int skillLevel, List<SkillDebuffOpInfo> debuffOpInfoVec, bool toStatic) {
            int numApplied = 0;

            for (int idx = 0; idx < debuffOpInfoVec.Count; idx++) {
                SkillDebuffOpInfo debuffOpInfo = debuffOpInfoVec[idx];

                int _touchTarget = 0;
                int _buffType = 0;
                int _amount = 0;
                int _time = 0;
                int _keepType = 0;

                debuffOpInfo.calc(invoker, skillLevel, out _touchTarget, out _buffType, out _amount, out _time, out _keepType);

                bool isApplyable = false;
                if (toStatic) {
                    isApplyable = addStaticBuffDebuff(_touchTarget, _amount, _buffType);
                } else {
                    isApplyable = addBuffDebuff(_touchTarget, _amount, _buffType, _time, _keepType);
                }

                if (isApplyable) {
                    numApplied++;
                }                
            }

            return numApplied;
        }

        /// <summary>
        /// Appends (ability type, net timed change) for every ability whose timed modifier has a
        /// non-zero net change; the list is not cleared first.
        /// </summary>
        public void getMutableBuffDebuffList(ref List<Tuple2> outList) {
            for (int idx = 0; idx < (int)MonsterAbilityType.Max; idx++) {
                if (_finalAbilities[idx].mutableBuffDebuff != null) {
                    if (_finalAbilities[idx].mutableBuffDebuff.getPureIncDecValue() != 0) {
                        Tuple2 t = new Tuple2() {
                            x = idx,
                            y = _finalAbilities[idx].mutableBuffDebuff.getPureIncDecValue()
                        };

                        outList.Add(t);
                    }
                }
            }
        }

        public int getBattlePower() {
            return BalanceManager.getBattleParameter().calcMonsterBattlePower(this);
        }

        /// <summary>
        /// Averages the positive final values of the types from BattleAbilityStart through Heal,
        /// with integer division. Example: values 100, 0, 50, 0 give 150 / 2 = 75. Returns 0 with
        /// no context or no positive value.
        /// </summary>
        public int getPower() {
            if (_context == null) {
                return 0;
            }

            int power = 0;
            int cnt = 0;

            for (int idx = (int)MonsterAbilityType.BattleAbilityStart; idx <= (int)MonsterAbilityType.Heal; idx++) {
                int ability = getAbility((MonsterAbilityType) idx);

                if (ability > 0) {
                    power += ability;
                    cnt++;
                }
            }

            if (cnt == 0) {
                return 0;
            }

            return power / cnt;
        }

        /// <summary>
        /// Sell price depends only on grade and level, not on items or skills.
        /// </summary>
        public int getPrice() {
            return BalanceManager.getMonsterParameter().calcSellGoldPrice(grade, level);
        }

        /// <summary>
        /// Works like calcHexagonAbilities, calculating on a clone so this instance is unchanged.
        /// </summary>
        public MonsterHexagonAbilities getHexagonAbilities(MonsterInfoApplyAndCalcType type) {

            MonsterInfo cloneInfo = Clone() as MonsterInfo;
            cloneInfo.applyAndCalcAll(type);

            
            return BalanceManager.getBattleParameter().calcHexagonAbilities(cloneInfo);
        }

        /// <summary>
        /// Looks at the extra skills, then the race skill list; it needs no context, so it works
        /// before any calculation.
        /// </summary>
        public bool hasSkill(int skillType) {
            foreach (SkillSlotInfo exSkillInfo in exSkills) {
                if (exSkillInfo.skillType == skillType) {
                    return true;
                }
            }

            MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
            if (raceInfo != null) {
            	foreach (Tuple2 raceSkill in raceInfo.skillList) {
                	if (raceSkill.x == skillType) {
                    	return true;
                	}
            	}
			}
			
            return false;
        }

        /// <summary>
        /// An extra skill is returned as the stored object, so changes to it affect this monster. A
        /// default skill is returned as a new object built from the race list.
        /// </summary>
        public SkillSlotInfo getSkill(int skillType) {
            foreach (SkillSlotInfo exSkillInfo in exSkills) {
                if (exSkillInfo.skillType == skillType) {
                    return exSkillInfo;
                }
            }

            var defSkillVec = getDefaultSkillList();
            foreach (SkillSlotInfo defSkill in defSkillVec) {
                if (defSkill.skillType == skillType) {
                    // skill을 감염시키면 안되므로, 새로 복사한다.
                    return new SkillSlotInfo() {
                        skillType = defSkill.skillType,
                        level = defSkill.level
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// Extra skills are searched before race defaults. A default result comes from
        /// getDefaultSkillList, so it is a new object each call.
        /// </summary>
        public SkillSlotInfo findLeaderSkill() {
            foreach (SkillSlotInfo exSkillInfo in exSkills) {
                SkillInfo skillInfo = BalanceManager.getSkillTable().getInfo(exSkillInfo.skillType);
                if (skillInfo != null && skillInfo.header.isLeaderSkill) {
                    return exSkillInfo;
                }
            }

            var defSkillVec = getDefaultSkillList();
            foreach (SkillSlotInfo defSkill in defSkillVec) {
                SkillInfo skillInfo = BalanceManager.getSkillTable().getInfo(defSkill.skillType);
                if (skillInfo != null && skillInfo.header.isLeaderSkill) {
                    return defSkill;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new slot per race skill. For skills without mark bit 131072, and only when
        /// fixDefaultSkillLevel is set, the level becomes grade + 1, capped at the skill's max
        /// level. Example: grade 4 with max level 3 gives 5, capped to 3. An unknown race gives an
        /// empty list.
        /// </summary>
        public List<SkillSlotInfo> getDefaultSkillList() {
            List<SkillSlotInfo> retVec = new List<SkillSlotInfo>();

            MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
            if (raceInfo != null) {
                foreach (Tuple2 raceSkill in raceInfo.skillList) {
                    SkillInfo skillInfo = BalanceManager.getSkillTable().getInfo(raceSkill.x);

                    int skillType = raceSkill.x;
                    int skillLevel = raceSkill.y;

                    // 기본 스킬의 경우...
                    if ((skillInfo.header.skillMarkType & 131072) == 0) {
                        // 식자재 등급과 레벨을 만드는 툴에서 동일하게 레벨이 부여되어야 하는 경우는 다음과 같다.
                        if (fixDefaultSkillLevel) {
                            skillLevel = grade + 1;
                            if (skillLevel > skillInfo.header.maxLevel) {
                                skillLevel = skillInfo.header.maxLevel;
                            }
                        }
                        
                    }

                    SkillSlotInfo defSkill = new SkillSlotInfo() {
                        skillType = skillType,
                        level = skillLevel
                    };

                    retVec.Add(defSkill);
                }
            }

            return retVec;
        }

        /// <summary>
        /// Returns the live list, so callers who change it change this monster's skills.
        /// </summary>
        public List<SkillSlotInfo> getExSkillList() {
            return exSkills;
        }

        public bool deleteExSkill(int skillType) {
            foreach (SkillSlotInfo exSkillInfo in exSkills) {
                if (exSkillInfo.skillType == skillType) {
                    // Returning right after Remove stops the foreach before it advances over the
                    // changed list, which would otherwise throw. Only the first match is removed.
                    exSkills.Remove(exSkillInfo);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 식자재라면 0 리턴
        /// </summary>
        /// <returns></returns>
        public int getRemainExSkillSlot() {
            if (isOffering()) {
                return 0;
            }

            // Extra skills that duplicate a race default do not use a slot. Example: 3 allowed
            // slots and two extra skills, one of them a default, give 3 - 1 = 2. The result has no
            // lower bound.
            int serverNum = exSkills.Count;

            foreach (SkillSlotInfo exSkillInfo in exSkills) {
                if (isDefaultSkill(exSkillInfo.skillType)) {
                    serverNum--;
                }
            }

            int rtn = BalanceManager.getMonsterParameter().getMaxNumExSkills(grade, raceType) - serverNum;
            return rtn;
        }

        /// <summary>
        /// Builds the full default list on each call and compares skill types only.
        /// </summary>
        public bool isDefaultSkill(int skillType) {
            var defSkillVec = getDefaultSkillList();
            foreach (SkillSlotInfo defSkill in defSkillVec) {
                if (defSkill.skillType == skillType) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// False when the race is not in the table.
        /// </summary>
        public bool isOffering() {
            MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
            if (raceInfo != null) {
                return raceInfo.isOffering;
            }

            return false;
        }

        /// <summary>
        /// A value of -1 is passed through. Otherwise the first set bit in the fixed order 128, 2,
        /// 1024, 16, 8192, 65536 is returned, or 0 if none is set. Example: type 18 (2 | 16)
        /// returns 2, because 2 is checked before 16.
        /// </summary>
        public int getStrongMagicAttrType() {
            int type = getMagicAttrType();

            if (type == -1) {
                return type;
            }

            if ((type & 128) != 0) {
                return 128;
            }
            if ((type & 2) != 0) {
                return 2;
            }
            if ((type & 1024) != 0) {
                return 1024;
            }
            if ((type & 16) != 0) {
                return 16;
            }
            if ((type & 8192) != 0) {
                return 8192;
            }
            if ((type & 65536) != 0) {
                return 65536;
            }

            return 0;
        }

        /// <summary>
        /// Returns the initial ability, not the final value from getAbility.
        /// </summary>
        public int getAbilityById(int id) {
            return getInitialAbility((MonsterAbilityType)id);
        }

        /// <summary>
        /// Returns the stored schema itself, or null for any other item kind.
        /// </summary>
        public ItemSchema getEquipItem(ItemKindType slot) {
            switch (slot) {
            case ItemKindType.Weapon: return equipWeapon;
            case ItemKindType.Armor: return equipArmor;
            case ItemKindType.Accessory: return equipAcc;
            }

            return null;
        }
    }
}

/*
 * Scene identifiers and the monster roles chosen in training selection. SceneType counts up from
 * Camp = 1; test scenes start at 10000, which TestGroupBegin shares with BattleTest.
 */
using UnityEngine;

public enum SceneType
{
	Prev = 0,
	Camp = 1,
	Login,
	MonsterInfo,
	MonsterList,
	Battle,
	Achievement,
	Intro,
	MonsterCollection,
	Tactics,
	Mail,
	Friend,
	Pub,
	SelectTrainingMonster,
	TrainingCenter,
	TeamInfo,
	Colosseum,
	WorldBoss,
	Bag,
	Survival,
	Gotcha,
	BattleReport,
	Raid,
	MonsterCompare,
	Reserved01,
	Reserved02,
	WorldMap,
	BlackSmith,
	Guild,
	SkillLearn,
	FriendCamp,
	MercSelect,
	Gotcha10,
	DailyQuest,

	TestGroupBegin = 10000,
	BattleTest = 10000,

	Unknown = -99999
}

public enum SelectTrainingMonsterType
{
	MainMonster,
	StrengthenOfferingMonster,
	MixSecondMonster,
	EvolutionOfferingMonster,
}

/*
 * Picks a random battle stage type and instantiates that type's prefab for a level from Resources,
 * placing it by grid size.
 */
using UnityEngine;
using System;
using System.Text;

public static class BattleStage
{
	const string RootPath = "BackGround/BattleStage/";

	static readonly BattleStageType[] Stages = (BattleStageType[]) Enum.GetValues (typeof(BattleStageType));

	public static BattleStageType GetRandomType ()
	{
		// Uniform over every enum value, with a new Random per call.
		BattleStageType type = Stages [new System.Random().Next (0, Stages.Length)];
		return type;
	}

	public static GameObject Load (BattleStageType type, int level, int width, int height)
	{
		StringBuilder fileName = new StringBuilder ();
		fileName.Append (RootPath);
		
		// For type T and level 3 the path is BackGround/BattleStage/T/BattleStage_T_3_Prefab; a
		// missing prefab is logged and gives null.
		fileName.AppendFormat ("{0}/BattleStage_{1}_{2}_Prefab",
		                       type.ToString (),
		                       type.ToString (),
		                       level);
		
		var obj = Resources.Load (fileName.ToString ());
		if (obj == null) {
			Logger.Log ("Stage Load failed. path:" + fileName.ToString ());
			return null;
		}
		
		var battleStageObject = GameObject.Instantiate (obj) as GameObject;
		if (battleStageObject == null) {
			return null;
		}
		battleStageObject.transform.rotation = Quaternion.Euler (0, 180, 0);
		// Turned 180 degrees about Y; a grid wider than 16 or taller than 7 sits at z 11 instead
		// of 5.
		if (width > 16 || height > 7)
			battleStageObject.transform.position = new Vector3 (7.0f, 0.0f, 11.0f);
		else
			battleStageObject.transform.position = new Vector3 (7.0f, 0.0f, 5.0f);

		return battleStageObject;
	}
}

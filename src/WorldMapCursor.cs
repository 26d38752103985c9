/*
 * Stores a stage id and a level index. ToString writes them as "stage,level", and Parse reads that
 * form back.
 */
using System;

using UnityEngine;

public class WorldMapCursor
{
	// internal data
	int _stageId = -1, _levelIdx = -1;
	
	// exposed members
	public int StageId
	{
		get { return _stageId; }
		// Setting the stage resets the level index to -1, so the stage must be set before the
		// level.
		set {
			_stageId = value;
			_levelIdx = -1;
		}
	}
	
	public int LevelIdx
	{
		get { return _levelIdx; }
		set {
			_levelIdx = value;
		}
	}
	
	public override string ToString()
	{
		return string.Format("{0},{1}", _stageId, _levelIdx);
	}
	
	public static WorldMapCursor Parse(string str)
	{
		// Any failure, such as a null string, a missing second token or a non-numeric token,
		// returns null. For example, "12,3" parses and "12" gives null.
		try {
			string[] tokens = str.Split(new char[] { ',' });
			
			int stageId = System.Convert.ToInt32(tokens[0]), levelIdx = System.Convert.ToInt32(tokens[1]);
			// The initializer sets StageId before LevelIdx; in the other order, the StageId setter
			// would reset LevelIdx to -1.
			return new WorldMapCursor() { StageId = stageId, LevelIdx = levelIdx };
		}
        catch(System.Exception)
        {
			return null;
		}
	}
}

/*
 * Runs an adventure battle for testing: it keeps every adventure stage lookup and cost but reports
 * the TestAdventure battle type, returns to the test group scene and creates its own test handler.
 */
using UnityEngine;

public class TestAdventureBattleSceneParam : AdventureBattleSceneParam
{    
    public TestAdventureBattleSceneParam()
    {}

    public override Core.BattleType battleType
    {
        get 
        {
            return Core.BattleType.TestAdventure;
        }
    }

    public override SceneType nextScene 
    {
        get
        {
            return SceneType.TestGroupBegin;
        }
    }

    public override bool canUseFastMode
    {
        get { return true; }
    }

    public override BattleWorldHandler CreateHandler()
    {
        var handler = new GameObject("TestAdventureBattleWorldHandler").AddComponent<TestAdventureBattleWorldHandler>();
        return handler;
    }
}

using UnityEngine;

/// <summary>
/// The skill-learn screen of the training center: the main monster's skills to learn, upgrade or
/// delete (SkillLearnMainWidget), and the battle power change each one makes.
/// </summary>
public class SkillLearnScene : UnifiedSceneBase
{
    public override SceneType SceneType { get { return SceneType.SkillLearn; } }

    static SkillLearnScene _instance = null;

    public static SkillLearnScene Instance
    {
        get
        {
            if (_instance == null)
                _instance = GameObject.FindObjectOfType(typeof(SkillLearnScene)) as SkillLearnScene;
            return _instance;
        }
    }

    public SkillLearnMainWidget MainWidget;
    public BattlePowerUpWidget BattlePowerUpWidget;

    protected override void OnPreLoad()
    {
    }

    protected override void OnPostLoad()
    {
        MainWidget.Invalidate(true);
        BattlePowerUpWidget.gameObject.SetActive(false);
    }

    protected override void OnClose()
    {
    }
}

/*
 * Sets up the pre-battle menu from the current BattleSceneParam. Init chooses which start button,
 * cost display and helper picker appear. needTicket selects ticket or energy. Once the battle has
 * started, only the no-cost start button remains and both helper pickers are hidden. The other
 * public methods each refresh one part on their own: helper details, warnings, energy or ticket
 * counts, and waves. Each looks up BattleSceneParam again rather than keeping a reference.
 */
using Core;
using SmartLocalization;
using UnityEngine;

public class BattlePrepareMenuWidget : MonoBehaviour
{
    public GameObject CurEnergyRoot;
    public UILabel LabelCurEnergy;
    public UILabel LabelDecEnergy;
    public GameObject CurTicketRoot;
    public UILabel LabelCurTicket;
    public UILabel LabelDecTicket;
    public UILabel LabelWave;

    public BattleHelperWidget helperWidget;

    public GameObject btnBattleStartEnergy;
    public GameObject btnBattleStartTicket;
    public GameObject btnBattleStartNoCost;

    public UILabel LabelWarning;

    public void Init()
    {
        BattleSceneParam param = SceneParam.Find<BattleSceneParam>();

        // Before the battle starts, the start button matches the cost type: the ticket button when
        // needTicket is set, the energy button otherwise.
        if (!param.isStarted)
        {
            if (param.needTicket)
            {
                btnBattleStartTicket.SetActive(true);
                btnBattleStartEnergy.SetActive(false);
            }
            else
            {
                btnBattleStartTicket.SetActive(false);
                btnBattleStartEnergy.SetActive(true);
            }

            btnBattleStartNoCost.SetActive(false);
        }
        else
        {
            btnBattleStartTicket.SetActive(false);
            btnBattleStartEnergy.SetActive(false);
            btnBattleStartNoCost.SetActive(true);
        }

        // The resource display follows needTicket whether or not the battle has started.
        if (param.needTicket)
        {
            CurEnergyRoot.SetActive(false);
            CurTicketRoot.SetActive(true);
        }
        else
        {
            CurEnergyRoot.SetActive(true);
            CurTicketRoot.SetActive(false);
        }

        if (!param.isStarted)
        {

            // Monster and team helpers use helperWidget, and raid helpers use the player's
            // RaidHelperList. Any other coop mode leaves both as they were.
            switch (param.coopMode)
            {
                case CoopModeType.Single:
                    helperWidget.gameObject.SetActive(false);
                    BattlePlayer.Instance.RaidHelperList.gameObject.SetActive(false);
                    break;
                case CoopModeType.WithMonsterHelper:
                case CoopModeType.WithTeamHelper:
                    helperWidget.gameObject.SetActive(true);
                    BattlePlayer.Instance.RaidHelperList.gameObject.SetActive(false);
                    break;
                case CoopModeType.WithRaidHelper:
                    helperWidget.gameObject.SetActive(false);
                    BattlePlayer.Instance.RaidHelperList.gameObject.SetActive(true);
                    break;
            }
        }
        else
        {
            BattlePlayer.Instance.RaidHelperList.gameObject.SetActive(false);
            helperWidget.gameObject.SetActive(false);
        }
    }

    public void SetHelperInfo(HelperInfo helperInfo, MonsterInfo monsterInfo)
    {
        // A null helperInfo clears the widget. Otherwise the display type is Team only in
        // team-helper mode and Monster in every other mode.
        if (helperInfo != null)
        {
            BattleSceneParam param = SceneParam.Find<BattleSceneParam>();

            if (param.coopMode == CoopModeType.WithTeamHelper)
            {
                helperWidget.Set(helperInfo, BattleHelperType.Team);
            }
            else
            {
                helperWidget.Set(helperInfo, BattleHelperType.Monster);
            }
        }
        else
        {
            helperWidget.Reset();
        }
    }

    public enum WarningType
    {
        None,
        AddMoreMonsterOnTactics,
        ChangeTactics,
    }

    /// <summary>
    /// Warning now displayed, or None after HideWarning. A suppressed warning leaves it unchanged.
    /// </summary>
    WarningType _curWarningType;
    public WarningType CurWarningType
    {
        get { return _curWarningType; }
    }

    public void ShowWarning(WarningType type)
    {
        // Each warning type has a scene flag that suppresses it. When the flag is set, the method
        // returns before touching any state.
        switch (type)
        {
            case WarningType.AddMoreMonsterOnTactics:
                if (BattleScene.Instance.param.skipAddMoreMonsterOnTacticsWarning)
                    return;
                break;
            case WarningType.ChangeTactics:
                if (BattleScene.Instance.param.skipChangeTacticsWarning)
                    return;
                break;
        }

        _curWarningType = type;

        LabelWarning.transform.parent.gameObject.SetActive(true);

        // The text key is built from the enum name; for example, ChangeTactics gives
        // "BattleNotice_ChangeTactics".
        string warning = StringResourceManager.localize(string.Format("BattleNotice_{0}", type));
        LabelWarning.text = warning;
    }

    public void HideWarning()
    {
        _curWarningType = WarningType.None;
        LabelWarning.transform.parent.gameObject.SetActive(false);
    }

    public void InvalidateEnergyInfo()
    {
        BattleSceneParam param = SceneParam.Find<BattleSceneParam>();

        // Shows current over max and the amount this battle costs, for example "12/30" and "-5".
        if (param.needTicket)
        {
            int curTicket = Session.Instance.teamInfo.curTicket;
            int maxTicket = Session.Instance.teamInfo.getMaxTicket();

            LabelCurTicket.text = string.Format("{0}/{1}", curTicket, maxTicket);
            LabelDecTicket.text = string.Format("-{0}", param.decTicketAmount);
        }
        else
        {
            int curEnergy = Session.Instance.teamInfo.curEnergy;
            int maxEnergy = Session.Instance.teamInfo.getMaxEnergy();

            LabelCurEnergy.text = string.Format("{0}/{1}", curEnergy, maxEnergy);
            LabelDecEnergy.text = string.Format("-{0}", param.decEnergyAmount);
        }
    }

    public void InvalidateWaveInfo()
    {
        BattleSceneParam param = SceneParam.Find<BattleSceneParam>();
        int curWave = param.curWave;
        int maxWave = param.maxWave;

        LabelWave.text = string.Format("{0}/{1}", curWave, maxWave);
    }

    public void OnHidden()
    {
        // Clears the helper's monster details when the menu is hidden.
        helperWidget.monsterInfoWidget.Set(null, false);
    }
}

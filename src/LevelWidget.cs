/*
 * Represents one level entry in the selection list and picks one of three presentations in Load:
 * boss for the stage's last level, normal for other enterable levels, and locked otherwise.
 * Select, Unselect, PostLoad and Clear forward to delegates bound to that presentation, so Load
 * must run before the first three, which call their delegates without a null check. Widgets are
 * pooled and reused, so Load first clears whatever presentation a previous use left behind.
 */
using UnityEngine;
using Core;

public class LevelWidget : MonoBehaviour
{
    public delegate void SelectDelegate();
    public delegate void UnSelectDelegate();
    public delegate void PostLoadDelegate();
    public delegate void ClearDelegate();
    public delegate void DisableDelegate();
    public delegate void UpdateDelegate();

    public int Index;
    public UILabel labelName;
    public NormalLevel normalLevel;
    public BossLevel bossLevel;
    public LockedLevel lockedLevel;
    public GameObject effect;
    public GameObject[] Stars;

    private SelectDelegate OnSelect;
    private UnSelectDelegate OnUnselect;
    private PostLoadDelegate OnPostLoad;
    private ClearDelegate OnClear;

    public StageInfo StageInfo { get; private set; }
    public Core.LevelInfo LevelInfo { get; private set; }
    /// <summary>
    /// Read from the team's current state on each access rather than cached at Load.
    /// </summary>
    public bool IsLocked { get { return !Session.Instance.teamInfo.canEnterLevel(StageInfo.stageId, LevelInfo.levelIdx); } }

    public void Select()
    {
        OnSelect();
    }

    public void Unselect()
    {
        OnUnselect();
    }

    public void Clear()
    {
        if(OnClear != null)
        {
            OnClear();
        }
    }
    
    public void Load(StageInfo stageInfo, Core.LevelInfo levelInfo)
    {
        // Clears the presentation bound by an earlier Load before rebinding.
        Clear();
        StopEffect();

        StageInfo = stageInfo;
        LevelInfo = levelInfo;

        LevelSchema level = Session.Instance.teamInfo.findLevel(StageInfo.stageId, LevelInfo.levelIdx);
        for(int i = 0; i < Stars.Length; ++i )
        {
            // Shows one star per rank point, e.g. rank 2 with three stars shows the first two.
            Stars[i].SetActive(i < level.rank);
        }

        if (Session.Instance.teamInfo.canEnterLevel(StageInfo.stageId, LevelInfo.levelIdx))
        {
            bool isClear = Session.Instance.teamInfo.isClearedLevel(StageInfo.stageId, LevelInfo.levelIdx);

            // The last level of a stage is treated as the boss level.
            if (LevelInfo.levelIdx == (StageInfo.levels.Count - 1))
            {
                bossLevel.Load(isClear, StageInfo.getBossType());

                OnSelect = bossLevel.Select;
                OnUnselect = bossLevel.Unselect;
                OnPostLoad = bossLevel.PostLoad;
                OnClear = bossLevel.Clear;
            }
            else
            {
                normalLevel.Load(isClear);

                OnSelect = normalLevel.Select;
                OnUnselect = normalLevel.Unselect;
                OnPostLoad = normalLevel.PostLoad;
                OnClear = normalLevel.Clear;
            }
        }
        else
        {
            lockedLevel.Load();

            OnSelect = lockedLevel.Select;
            OnUnselect = lockedLevel.Unselect;
            OnPostLoad = lockedLevel.PostLoad;
            OnClear = lockedLevel.Clear;
        }
    }

    public void PostLoad()
    {
        OnPostLoad();
    }

    public void PlayEffect()
    {
        UISoundPack.Instance.PlaySound(UISoundType.AreaOpen);

        effect.SetActive(true);
        ParticleSystem[] systems = effect.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem system in systems)
        {
            // Looping is turned off so each particle system plays once.
            system.loop = false;
            system.Play();
        }
    }

    private void StopEffect()
    {
        effect.SetActive(false);
        ParticleSystem[] systems = effect.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem system in systems)
        {
            system.loop = false;
            system.Stop();
        }
    }
}

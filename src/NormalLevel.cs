/*
 * Defines the three serializable presentations a level widget can bind to: normal, boss and
 * locked. Each Load only activates objects and leaves deactivating them to Clear, which the owner
 * calls before reuse. Each uses index 0 of its object pair for the unselected or uncleared state
 * and index 1 for the cleared or selected state, and each shows the player's avatar while selected
 * and cleans up its model on unselect or clear.
 */
using UnityEngine;

[System.Serializable]
public class NormalLevel
{
    public GameObject[] plate;
    public ModelViewer avatarViewer;

    private bool _isClear;

    public void Clear()
    {
        plate[0].SetActive(false);
        plate[1].SetActive(false);
        avatarViewer.gameObject.SetActive(false);

        avatarViewer.Cleanup();
    }

    public void Load(bool isClear)
    {
        _isClear = isClear;

        // Index 1 is the cleared plate and index 0 the uncleared one.
        if (isClear)
            plate[1].SetActive(true);
        else
            plate[0].SetActive(true);
    }

    public void Select()
    {
        avatarViewer.gameObject.SetActive(true);
        avatarViewer.Load(Session.Instance.teamInfo.findMonster(Session.Instance.teamInfo.avatar.monsterUid));
        avatarViewer.PlayAnimation(AnimationStateType.Move, true);

        // 아바타 로딩 없이 알파값 0으로 나오는 문제가 있어서 반복 호출 없이 플레이시간 0으로 바로 실행
        TweenAlpha.Begin(avatarViewer.gameObject, 0.2f, 1.0f, 0.0f, 0.0f).Reset();
    }

    public void Unselect()
    {
        avatarViewer.gameObject.SetActive(false);
        avatarViewer.Cleanup();
    }

    public void PostLoad()
    {
    }
}

[System.Serializable]
public class BossLevel
{
    public GameObject[] plate;
    public ModelViewer[] bossViewer;
    public ModelViewer avatarViewer;

    private bool _isClear;
    private int _bossType;

    /// <summary>
    /// Stores the boss type for PostLoad, which loads the boss models after layout.
    /// </summary>
    public void Load(bool isClear, int bossType)
    {
        _isClear = isClear;
        _bossType = bossType;

        if (isClear)
            plate[1].SetActive(true);
        else
            plate[0].SetActive(true);
    }

    public void PostLoad()
    {
        // Both boss models are loaded; the first is shown while unselected and the second while
        // selected.
        bossViewer[0].LoadByRaceType(_bossType);
        bossViewer[1].LoadByRaceType(_bossType);

        bossViewer[0].Show();
        bossViewer[1].Hide();

        // The fade on the first boss model starts from alpha 0.
        var tween = TweenAlpha.Begin(bossViewer[0].gameObject, 0.2f, 1.0f, -1, -1);

        tween.alpha = 0.0f;
        tween.from = 0.0f;
        tween.Reset();
    }

    public void Select()
    {
        // Swaps to the selected boss model before the avatar is loaded and shown.
        bossViewer[0].Hide();
        bossViewer[1].Show();

        avatarViewer.Load(Session.Instance.teamInfo.getAvatar());
        avatarViewer.PlayAnimation(AnimationStateType.Move, true);
        avatarViewer.Show();
    }

    public void Unselect()
    {
        avatarViewer.Hide();
        avatarViewer.Cleanup();

        bossViewer[1].Hide();
        bossViewer[0].Show();
    }

    public void Clear()
    {
        plate[0].SetActive(false);
        plate[1].SetActive(false);

        avatarViewer.gameObject.SetActive(false);
        avatarViewer.Cleanup();

        bossViewer[0].gameObject.SetActive(false);
        bossViewer[0].Cleanup();

        bossViewer[1].gameObject.SetActive(false);
        bossViewer[1].Cleanup();
    }
}

[System.Serializable]
public class LockedLevel
{
    public GameObject plate;
    public GameObject[] markLock;
    public ModelViewer avatarViewer;

    public void Clear()
    {
        plate.SetActive(false);
        markLock[0].SetActive(false);
        markLock[1].SetActive(false);

        avatarViewer.gameObject.SetActive(false);
        avatarViewer.Cleanup();
    }

    public void Load()
    {
        plate.SetActive(true);

        // The first lock mark is the unselected look; Select swaps it for the second.
        markLock[0].SetActive(true);
        markLock[1].SetActive(false);
    }

    public void PostLoad()
    {
    }

    public void Select()
    {
        avatarViewer.gameObject.SetActive(true);
        avatarViewer.Load(Session.Instance.teamInfo.getAvatar());
        avatarViewer.PlayAnimation(AnimationStateType.Move, true);

        markLock[0].SetActive(false);
        markLock[1].SetActive(true);

        // Fades the avatar in from alpha 0 when the locked level is selected.
        TweenAlpha.Begin(avatarViewer.gameObject, 0.2f, 1.0f, 0.0f, 0.0f).Reset();
    }

    public void Unselect()
    {
        avatarViewer.gameObject.SetActive(false);
        avatarViewer.Cleanup();
        
        // Restores the unselected lock mark so the widget looks as it did after Load.
        markLock[0].SetActive(true);
        markLock[1].SetActive(false);
    }
}

/*
 * Shows the item and monster rewards won in a battle. On start it reads the battle scene
 * parameters and lights the matching normal or rare slot at once. The Absorb calls instead keep a
 * dropped 3D reward on screen for a moment, swap it for a 2D icon, fly that icon to its slot and
 * only then light the slot. Lighting a slot activates it, plays the reward sound and turns on its
 * direct children. The singleton accessor finds the scene instance on first use and caches it.
 */
using System.Collections;
using UnityEngine;

public class BattleAcquiredRewardWidget : MonoBehaviour
{
    // singleton..
    private static BattleAcquiredRewardWidget _instance;
    /// <summary>
    /// Returns the cached instance, otherwise searches the scene; the result is null when no
    /// instance exists, and a null result is searched for again on the next call.
    /// </summary>
    public static BattleAcquiredRewardWidget Instance
    {
        get 
        {
            if(_instance != null)
            {
                return _instance;
            }

            _instance = FindObjectOfType(typeof (BattleAcquiredRewardWidget)) as BattleAcquiredRewardWidget;
            return _instance;
        }
    }

    public UnityEngine.GameObject CautionMsg;

    public GameObject NormalItem;
    public GameObject RareItem;
    
    public GameObject NormalMonster;
    public GameObject RareMonster;

    /// <summary>
    /// Scales for one reward kind: World is applied to the 3D object before the pause, and the 2D
    /// icon shrinks from UIStart to UIEnd during its flight.
    /// </summary>
    [System.Serializable]
    public class SizeInfo
    {
        public Vector3 World = Vector3.one;
        public Vector3 UIStart = new Vector3(45.0f, 45.0f, 45.0f);
        public Vector3 UIEnd = new Vector3(30.0f, 30.0f, 30.0f);
    }

    public SizeInfo BarrelSize;
    public SizeInfo ItemSize;

    public float SmoothTime = 0.2f;
    public float WorldAppearDuration = 2.0f;

	/// <summary>
	/// When no BattleSceneParam is found, no slot is lit.
	/// </summary>
	void Start () 
    {
        var battleSceneParam = SceneParam.Find<BattleSceneParam>();
        if (!battleSceneParam)
        {
            return;
        }

        OnAcquiredItem(battleSceneParam.acquiredItem);
        OnAcquiredMonster(battleSceneParam.acquiredMonster);
	}

    /// <summary>
    /// Only Normal and Rare light a slot; any other value leaves both slots hidden and plays no
    /// sound.
    /// </summary>
    private void OnAcquiredItem(AcquiredRewardType reward)
    {
        switch(reward)
        {
            case AcquiredRewardType.Normal:
                NormalItem.SetActive(true);
                UISoundPack.Instance.PlaySound(UISoundType.InBattleRewardAcquired, false, 0, 0f);
                ShowParticleEffects(NormalItem);
                break;
            case AcquiredRewardType.Rare:
                RareItem.SetActive(true);
                UISoundPack.Instance.PlaySound(UISoundType.InBattleRewardAcquired, false, 0, 0f);
                ShowParticleEffects(RareItem);
                break;
        }
    }

    /// <summary>
    /// Same rule as OnAcquiredItem, applied to the two monster slots.
    /// </summary>
    private void OnAcquiredMonster(AcquiredRewardType reward)
    {
        switch(reward)
        {
            case AcquiredRewardType.Normal:
                NormalMonster.SetActive(true);
                UISoundPack.Instance.PlaySound(UISoundType.InBattleRewardAcquired, false, 0, 0f);
                ShowParticleEffects(NormalMonster);
                break;
            case AcquiredRewardType.Rare:
                RareMonster.SetActive(true);
                UISoundPack.Instance.PlaySound(UISoundType.InBattleRewardAcquired, false, 0, 0f);
                ShowParticleEffects(RareMonster);
                break;
        }
    }

    /// <summary>
    /// Only direct children of obj are activated, not deeper descendants.
    /// </summary>
    private void ShowParticleEffects(GameObject obj)
    {
        foreach (Transform t in obj.transform)
        {
            t.gameObject.SetActive(true);
        }
    }

    public void ToggleCaution(bool toggle)
    {
        CautionMsg.SetActive(toggle);
    }

    public void AbsorbItemReward(AcquiredRewardType rewardType, 
                                  GameObject obj3D, 
                                  GameObject obj2D, 
                                  Vector3 startPos)
    {
        // Any value other than Rare targets the normal slot, including values that OnAcquiredItem
        // then ignores in the callback.
        GameObject target = rewardType == AcquiredRewardType.Rare ?  RareItem : NormalItem;

        StartCoroutine(Absorb(target, 
            obj3D, 
            obj2D, 
            startPos,
            delegate
            {
                OnAcquiredItem(rewardType);
            },
            ItemSize));
    }
    
    public void AbsorbMonsterReward(AcquiredRewardType rewardType, 
                                  GameObject obj3D, 
                                  GameObject obj2D, 
                                  Vector3 startPos)
    {
        GameObject target = rewardType == AcquiredRewardType.Rare ?  RareMonster : NormalMonster;
        
        // Monster rewards use BarrelSize, while items use ItemSize.
        StartCoroutine(Absorb(target, 
                        obj3D, 
                        obj2D, 
                        startPos,
                        delegate
                        {
                            OnAcquiredMonster(rewardType);
                        },
                        BarrelSize));
    }

    delegate void EndAbsorbCallback();
    /// <summary>
    /// Runs in three stages. The 3D object stays visible for WorldAppearDuration. It is then
    /// replaced by the 2D icon under the HUD root, with an attach effect at its place. After half a
    /// second the icon flies to the target slot. The callback runs only after the icon is
    /// destroyed, so the slot lights up when the icon arrives.
    /// </summary>
    private IEnumerator Absorb(GameObject target, 
                                GameObject obj3D, 
                                GameObject obj2D, 
                                Vector3 startPos,
                                EndAbsorbCallback callback,
                                SizeInfo sizeInfo)
    {
        obj3D.transform.localScale = sizeInfo.World;
        // The 2D icon stays hidden until the 3D object has been on screen for WorldAppearDuration
        // seconds of scaled time.
        obj2D.SetActive(false);
        
        // 월드륜이 잠깐 드러나도록 혀락..
        yield return new WaitForSeconds(WorldAppearDuration);

        obj2D.SetActive(true);
        // Reparenting before setting localPosition makes startPos a position in HUD-root space.
        obj2D.transform.parent = HUDRoot.Instance.transform;
        obj2D.transform.localPosition = startPos;
        obj2D.transform.localScale = sizeInfo.UIStart;
        
        GameObject effect = BattleResourcePool.Instance.getAvailableInstance(BattleResource.KeyType.BarrelAttachEffect);
        effect.transform.position = obj3D.transform.position;
        effect.transform.rotation = Quaternion.Euler(-90, 0, 0); 
        effect.transform.localScale = Vector3.one;

        // obj3D is destroyed here, so callers must not use it after this coroutine passes its
        // first wait.
        Destroy(obj3D);
        
        yield return new WaitForSeconds(0.5f);
        
        Vector3 srcPos = obj2D.transform.position;

        Vector3 targetPos = target.transform.position;
        Vector3 controlPos = srcPos;

        float velocity = 0.0f;
        float ratio = 0.0f;

        // SmoothDamp eases ratio toward 1 without landing on it exactly, so the loop stops at
        // 0.98. SmoothTime sets roughly how long the approach takes, about 0.2 s by default.
        while (ratio < 0.98f)
        {
            ratio = Mathf.SmoothDamp(ratio, 1.0f, ref velocity, SmoothTime);
            Vector3 pos = MathHelper.Spline(srcPos, targetPos, controlPos, ratio);
            // Only x and y follow the curve; z is pinned to the target's z.
            obj2D.transform.position = new Vector3(pos.x, pos.y, targetPos.z);

            // The default sizes are parallel vectors, so Slerp shrinks their length linearly: at
            // ratio 0.5, going from 45 to 30 per axis gives 37.5 per axis.
            Vector3 scale = Vector3.Slerp(sizeInfo.UIStart, sizeInfo.UIEnd, ratio);
            obj2D.transform.localScale = scale;
            yield return null;
        }

        Destroy(obj2D);
        
        callback.Invoke();
    }
}

/*
 * Drives the floating battle HUD of one combatant: HP bar, buff and debuff icons, status icons,
 * speech balloons, floating damage numbers and a special tag above the head. Init binds the HUD to
 * a combatant, attaches it under the HUD root, creates the damage tag and starts a follower that
 * tracks the combatant through the HUD camera. A per-frame coroutine projects the damage tag from
 * the game camera into the HUD camera and scales it by camera distance. Each restart of that
 * coroutine bumps a counter so older loops stop. Instances are pooled: Destroy hands this HUD back
 * to CombatantHudPool instead of destroying it.
 */
using System.Collections;
using UnityEngine;

public class CombatantHud : MonoBehaviour
{
    ////
    // enum & class
    [System.Serializable]
    public class BuffDebuffConfig
    {
        public GameObject root;
        public GameObject buffIcon;
        public GameObject debuffIcon;
    }

    [System.Serializable]
    public class HpBarConfig
    {
        public GameObject root;
        public UISlider playerTeam;
        public UISlider friendTeam;
        public UISlider enemyTeam;
    }

    [System.Serializable]
    public class SpeechBalloonConfig
    {
        public GameObject root;
        public SpeechBalloon playerSkill;
        public SpeechBalloon enemySkill;
        public SpeechBalloon reactionSkill;
    }

    [System.Serializable]
    public class StateConfig
    {
        public GameObject root;
        public GameObject silence;
        public GameObject blind;
        public GameObject fear;
        public GameObject stun;

        public void Hide()
        {
            silence.SetActive(false);
            blind.SetActive(false);
            fear.SetActive(false);
            stun.SetActive(false);
        }

        /// <summary>
        /// Shows one status icon at a time: every call first hides all four, then shows the icon
        /// matching the state. Values other than the four listed leave all icons hidden.
        /// </summary>
        public void Show(int state)
        {
            Hide ();

            switch(state)
            {
            case (int)Core.PassiveSkillType.SilenceAction:
                silence.SetActive(true);
                break;
            case (int)Core.PassiveSkillType.FearAction:
                fear.SetActive(true);
                break;
            case (int)Core.PassiveSkillType.BlindAction:
                blind.SetActive(true);
                break;
            case (int)Core.PassiveSkillType.ParalyzeAction:
                stun.SetActive(true);
                break;
            }
        }
    }

    /// <summary>
    /// Distance-based scaling of the damage tag, used only in the cinematic and manual camera
    /// modes; damageTagOffset multiplies the combatant's head-top offset to place the tag.
    /// </summary>
    [System.Serializable]
    public class DamageTagScalingConfig
    {
        public float minScaleDistance;
        public float maxScaleDistance;
        public float minScale;
        public float maxScale;
        public float damageTagOffset;
    }

    public BuffDebuffConfig buffDebuffConfig = new BuffDebuffConfig ();
    public HpBarConfig hpBarConfig = new HpBarConfig ();
    public SpeechBalloonConfig speechBalloonConfig = new SpeechBalloonConfig ();
    public StateConfig stateConfig = new StateConfig ();
    public DamageTagScalingConfig damageTagConfig = new DamageTagScalingConfig ();

    /// <summary>
    /// Cleared by OnDisable and toggled by Show and Hide, which return early when this flag already
    /// matches the request.
    /// </summary>
    private bool _isVisible = true;
    //
    ////

    public float followTargetOffset;

    /// <summary>
    /// Loads and instantiates the HUD prefab from Resources. Returns null if the prefab is missing,
    /// fails to instantiate or has no CombatantHud; in the last case the new instance is destroyed
    /// first.
    /// </summary>
    public static CombatantHud CreateWithGameObject()
    {
        Object hudPrefab = Resources.Load ("Ui/Combat/CombatantHUD_Prefab");
        if (!hudPrefab)
        {
            return null;
        }
        GameObject hud = Instantiate (hudPrefab) as GameObject;
        if (!hud)
        {
            return null;
        }

        CombatantHud hudComp = hud.GetComponent<CombatantHud>();
        if (hudComp == null)
        {
            // With an argument, this call resolves to UnityEngine.Object.Destroy, not to the
            // parameterless pool method declared below.
            Destroy (hud);
            return null;
        }

        return hudComp;
    }

    //
    // DamageTag
    private Camera _uiCamera;
    private Camera _gameCamera;
    /// <summary>
    /// Generation counters: _damageTagId marks the latest damage-tag timer and _updateDamageTagId
    /// the latest transform loop. Each start increments the counter, so a coroutine that holds an
    /// older value knows it has been replaced.
    /// </summary>
    private int _damageTagId = 0;
    private int _updateDamageTagId = 0;
    public HUDTextEx _damageTag = null;
    public HUDTextEx DamageTag 
    {
        get {
            return _damageTag;;
        }
    }
    //
    //

    //
    // HpBar
    private bool _isPlayerTeam;
    /// <summary>
    /// On the player team, a helper gets the friend bar and any other combatant the player bar;
    /// every other team gets the enemy bar. Reads _combatant and _isPlayerTeam, so Init must have
    /// run.
    /// </summary>
    private UISlider HpBar 
    {
        get{
            if (_isPlayerTeam)
            {
                if (_combatant.isHelper)
                    return hpBarConfig.friendTeam;
                return hpBarConfig.playerTeam;
            }
            else
            {
                return hpBarConfig.enemyTeam;
            }
        }
    }
    //
    //

    // SpeechBalloon
    public SpeechBalloon SpeechBalloon 
    {
        // Player-team combatants use the player balloon and all others the enemy balloon; the
        // reaction balloon is shared by both sides.
        get {
            if (_isPlayerTeam)
            {
                return speechBalloonConfig.playerSkill;
            }
            else
            {
                return speechBalloonConfig.enemySkill;
            }
        }
    }

    public SpeechBalloon SpeechBalloonForReaction 
    {
        get {
            return speechBalloonConfig.reactionSkill;
        }
    }
    ////

    Combatant _combatant;
    UIFollowTarget _followTarget = null;
    /// <summary>
    /// Set when Init runs while this object is inactive in the hierarchy, because a coroutine
    /// cannot be started on an inactive object; OnEnable starts the loop later.
    /// </summary>
    bool _reserveStartCourtine = false;

    /// <summary>
    /// Must run before most other members, since HpBar, the transform loop and the special tag all
    /// read _combatant. Team flag 0 counts as the player team.
    /// </summary>
    public void Init(Combatant combatant)
    {
        _combatant = combatant;

        if (_combatant.teamFlag == 0)
            _isPlayerTeam = true;
        else
            _isPlayerTeam = false;

        gameObject.name = "[MonsterHud]" + combatant.name;

        // attach to HUD
        NGUITools.AddChildInstance(HUDRoot.Instance, gameObject);

        // The damage tag is created and the follower set up first. Then every bar, balloon, buff
        // icon and status icon is hidden, so a reused pooled HUD starts clean. Finally only the
        // bar chosen by HpBar is shown.
        CreateDamageTag ();
        StartFollow ();

        // buffDebuff
        buffDebuffConfig.buffIcon.SetActive (false);
        buffDebuffConfig.debuffIcon.SetActive (false);

        // hp bar
        hpBarConfig.enemyTeam.gameObject.SetActive (false);
        hpBarConfig.friendTeam.gameObject.SetActive (false);
        hpBarConfig.playerTeam.gameObject.SetActive (false);

        // speech balloon
        speechBalloonConfig.enemySkill.gameObject.SetActive(false);
        speechBalloonConfig.playerSkill.gameObject.SetActive(false);
        speechBalloonConfig.reactionSkill.gameObject.SetActive(false);

        stateConfig.Hide ();

        // activate current hpBar (player or enemy)
        HpBar.gameObject.SetActive (true);

        if (gameObject.activeInHierarchy)
        {
            // Incrementing the id ends any transform loop left over from an earlier Init on this
            // pooled instance.
            StartCoroutine (UpdateDamageTagTransform (++_updateDamageTagId));
            _reserveStartCourtine = false;
        }
        else
        {
            _reserveStartCourtine = true;
        }
    }

    void OnEnable()
    {
        if (_reserveStartCourtine)
        {
            StartCoroutine (UpdateDamageTagTransform (++_updateDamageTagId));
            _reserveStartCourtine = false;
        }
    }

    /// <summary>
    /// Stops every coroutine on this object, including the transform loop and the damage-tag
    /// timers, and detaches the follower; a later StartFollow enables it again.
    /// </summary>
    public void Reset()
    {
        StopAllCoroutines ();

        if (_followTarget != null)
        {
            _followTarget.enabled = false;
            _followTarget.target = null;
        }
    }

    void OnDisable()
    {
        // Disabling marks the HUD hidden while its roots keep their active state, so a later Show
        // goes through and restarts the transform loop.
        _isVisible = false;
    }

    // create damage tag
    private void CreateDamageTag()
    {
        //
        // this object already has a hudText.
        if (_damageTag != null)
        {
            return;
        }

        // Instantiates the damage tag prefab as a child of this HUD; the existing-tag guard keeps
        // a reused pooled HUD from collecting extra tags.
        GameObject obj = NGUITools.AddChildInstance(gameObject, Instantiate( Resources.Load("Ui/Combat/DamageTag")) as GameObject);

        // hide under this transform.
        obj.transform.position = Vector3.zero;
        obj.transform.localPosition = new Vector3(0, 0, 0); 

        // get hudText in the instantiated object.
        _damageTag = obj.GetComponentInChildren<HUDTextEx>();

        // Kept disabled until ShowDamageTag adds an entry.
        _damageTag.enabled = false;
    }

    /// <summary>
    /// The follower component is added only once, and the four roots are registered with
    /// AddIsolateChild only at that point. Later calls re-enable the follower after Reset and bind
    /// the offset, target and camera again.
    /// </summary>
    private void StartFollow()
    {
        if (_followTarget == null)
        {
            _followTarget = gameObject.AddComponent<UIFollowTarget>();
            _followTarget.AddIsolateChild(speechBalloonConfig.root);
            _followTarget.AddIsolateChild(stateConfig.root);
            _followTarget.AddIsolateChild(buffDebuffConfig.root);
            _followTarget.AddIsolateChild(hpBarConfig.root);
        }
        else
        {
            _followTarget.enabled = true;
        }

        _followTarget.heightOffset = followTargetOffset;
        _followTarget.zDepth = 0;
        _followTarget.target = _combatant.gameObject.transform;
        _followTarget.uiCamera = BattleCamera.Instance.HudCamera;
    }

    //
    // pool
    //
    public void Destroy()
    {
        // Clears the floating text and removes the special tag immediately before returning this
        // instance to CombatantHudPool.
        DamageTag.Clear();
        HideSpecialTag(true);
        CombatantHudPool.Instance.Release(this);
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }
    
    public void Deactivate()
    {
        // Unlike Destroy, this keeps the instance out of the pool and only hides and clears it.
        gameObject.SetActive(false);

        DamageTag.Clear();
        HideSpecialTag(true);
    }

    //
    //
    // StateIcon.
    public void OnAddState(int state)
    {
        stateConfig.Show(state);
    }

    public void OnRemoveState(int state)
    {
        // Hides every status icon whatever state is passed.
        stateConfig.Hide();
    }

    public void HideState()
    {
        stateConfig.Hide();
    }

    //
    //
    // HpBar
    public void SetHpRatio(float ratio)
    {
        // The check uses Unity's object comparison, so a destroyed slider also counts as missing.
        if (!HpBar)
            return;
        HpBar.sliderValue = ratio;
    }

    public void ShowHpBar()
    {
        if (!HpBar)
            return;
        HpBar.gameObject.SetActive(true);
    }

    public void HideHpBar()
    {
        if (!HpBar)
            return;
        HpBar.gameObject.SetActive(false);
    }

    //
    //
    // BuffDebuff
    public void SetHasBuff(bool has)
    {
        if (!buffDebuffConfig.buffIcon)
            return;
        buffDebuffConfig.buffIcon.SetActive(has);
    }

    public void SetHasDebuff(bool has)
    {
        if (!buffDebuffConfig.debuffIcon)
            return;
        buffDebuffConfig.debuffIcon.SetActive(has);
    }

    public void HideBuffDebuff()
    {
        buffDebuffConfig.root.SetActive(false);
    }

    //
    //
    // show Hit ONLY DAMAGE and EVADE.
    // RECOVERY, KILL should show another place.
    public void ShowHitInfo(Combatant attacker, Core.Event evt)
    {
        // damage check.
        if (evt.frame.damage > 0)
        {
            int damage = evt.frame.damage;
            // True when the attacker has team flag 0; it selects the enemy font in the Show
            // methods below.
            bool isEnemy = attacker.teamFlag == 0;
            bool isToShield = evt.frame.damageToShield;

            // One damage style is used per event, checked in this order: poisoning, strong, weak,
            // critical, then normal. A shield hit uses the shield font of that style, ahead of the
            // team font.
            if (evt.frame.isPoisoning)
            {
                ShowPoisoningDmg(damage, isEnemy, isToShield);
            }
            else if (evt.frame.isStrongDmg)
            {
                ShowStrongDmg(damage, isEnemy, isToShield);
            }
            else if (evt.frame.isWeakDmg)
            {
                ShowWeakDmg(damage, isEnemy, isToShield);
            }
            else if (evt.frame.isCritical)
            {
                ShowCritical(damage, isEnemy, isToShield);
            }
            else
            {
                ShowDamage(damage, isEnemy, isToShield);
            }
        }

        // evade check.
        if (evt.frame.isEvade)
        {
            ShowEvade(attacker);
        }
    }
    
    private void ShowDamage(int dmg, bool isEnemy, bool damageToShield)
    {
        HUDTextEx.EntryFontConfig fontConfig;
        if (damageToShield)
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.normShieldDmgFont;
        }
        else if (isEnemy)
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.normEnemyDmgFont;
        }
        else
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.normFriendDmgFont;
        }
        
        HUDTextEx.EntryAnimationConfig animConfig = BattleEffectConfig.instance.damageTextEffects.normDmgAnim;
        // Damage is shown negated, so 120 appears as -120; the critical style also appends a bang,
        // giving -120!.
        ShowDamageTag(dmg * -1, fontConfig, animConfig);
    }
    
    private void ShowCritical(int dmg, bool isEnemy, bool damageToShield)
    {
        HUDTextEx.EntryFontConfig fontConfig;
        if (damageToShield)
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.critShieldDmgFont;
        }
        else if (isEnemy)
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.critEnemyDmgFont;
        }
        else
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.critFriendDmgFont;
        }
        
        HUDTextEx.EntryAnimationConfig animConfig = BattleEffectConfig.instance.damageTextEffects.critDmgAnim;
        ShowDamageTag(string.Format("{0}!", -dmg), fontConfig, animConfig);
    }

    private void ShowWeakDmg(int dmg, bool isEnemy, bool damageToShield)
    {
        HUDTextEx.EntryFontConfig fontConfig;
        if (damageToShield)
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.weakShieldDmgFont;
        }
        else if (isEnemy)
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.weakEnemyDmgFont;
        }
        else
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.weakFriendDmgFont;
        }
        
        HUDTextEx.EntryAnimationConfig animConfig = BattleEffectConfig.instance.damageTextEffects.weakDmgAnim;
        ShowDamageTag(dmg * -1, fontConfig, animConfig);
    }

    private void ShowStrongDmg(int dmg, bool isEnemy, bool damageToShield)
    {
        HUDTextEx.EntryFontConfig fontConfig;
        if (damageToShield)
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.strongShieldDmgFont;
        }
        else if (isEnemy)
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.strongEnemyDmgFont;
        }
        else
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.strongFriendDmgFont;
        }
        
        HUDTextEx.EntryAnimationConfig animConfig = BattleEffectConfig.instance.damageTextEffects.strongDmgAnim;
        ShowDamageTag(string.Format("{0}", -dmg), fontConfig, animConfig);
    }

    private void ShowPoisoningDmg(int dmg, bool isEnemy, bool damageToShield)
    {
        HUDTextEx.EntryFontConfig fontConfig;
        if (damageToShield)
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.poisoningShieldDmgFont;
        }
        else if (isEnemy)
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.poisoningEnemyDmgFont;
        }
        else
        {
            fontConfig = BattleEffectConfig.instance.damageTextEffects.poisoningFriendDmgFont;
        }
        
        HUDTextEx.EntryAnimationConfig animConfig = BattleEffectConfig.instance.damageTextEffects.poisoningDmgAnim;
        ShowDamageTag(string.Format ("{0}", -dmg), fontConfig, animConfig);
    }
    
    private void ShowEvade(Combatant attacker)
    {
        ShowDamageTag(StringResourceManager.localize(@"MISS!"), 
                      BattleEffectConfig.instance.damageTextEffects.evadeFont,
                      BattleEffectConfig.instance.damageTextEffects.evadeAnim);
    }
    
    public void ShowHeal(int amt)
    {
        // Heal amounts are shown as given, with no sign change.
        ShowDamageTag(amt, BattleEffectConfig.instance.damageTextEffects.healFont,
                      BattleEffectConfig.instance.damageTextEffects.healAnim);
    }
    
    /// <summary>
    /// Accepts any object as text. The entry is added even while this object is inactive, but in
    /// that case no timer starts, so the tag stays enabled.
    /// </summary>
    private void ShowDamageTag(object text, HUDTextEx.EntryFontConfig fontConfig, HUDTextEx.EntryAnimationConfig animConfig)
    {
        if (DamageTag == null)
        {
            Logger.Log ("DamageTag Is Null");
            return;
        }
        
        DamageTag.enabled = true;
        DamageTag.Add(text, fontConfig, animConfig);

        if (!gameObject.activeSelf)
            return;
        
        StartCoroutine(WaitForCompletion(++_damageTagId));
    }

    /// <summary>
    /// Two seconds after the latest tag, disables the tag component if nothing on it is still
    /// visible. Example: tags added at 0 s and 1.5 s; the first timer wakes at 2 s, sees a newer id
    /// and quits, and the second checks at 3.5 s.
    /// </summary>
    IEnumerator WaitForCompletion(int damageTagId)
    {
        yield return new WaitForSeconds(2.0f);

        if (damageTagId != _damageTagId)
        {
            yield break;
        }

        if (!DamageTag.IsVisible)
        {
            DamageTag.enabled = false;
        }
    }
    //
    // DamageTag ShowOff animation/font
    //
    //

    ////
    // show / hide visual of speech balloon, hp bar and other things.
    public bool IsVisible
    {
        get { return _isVisible; }
    }

    public void Show()
    {
        // Show and Hide both return early while the HUD root or this object is inactive, leaving
        // _isVisible unchanged. Balloon renderers are toggled instead of deactivating the balloon
        // root, so the balloon objects stay active and their running coroutines are not stopped.
        if (_isVisible) return;

        if (!HUDRoot.Instance.activeSelf) return;
        if (!gameObject.activeInHierarchy) return;

        Renderer[] renderers = speechBalloonConfig.root.GetComponentsInChildren<Renderer>();
        if (renderers != null)
        {
            foreach (Renderer r in renderers) r.enabled = true;
        }
        hpBarConfig.root.SetActive(true);
        buffDebuffConfig.root.SetActive(true);
        stateConfig.root.SetActive(true);

        _isVisible = true;
        
        // Starting a new loop replaces the previous one and reads the cameras again.
        StartCoroutine (UpdateDamageTagTransform (++_updateDamageTagId));
    }
    
    public void Hide()
    {
        if (!_isVisible) return;

        if (!HUDRoot.Instance.activeSelf) return;
        if (!gameObject.activeInHierarchy) return;

        Renderer[] renderers = speechBalloonConfig.root.GetComponentsInChildren<Renderer>();
        if (renderers != null)
        {
            foreach (Renderer r in renderers) r.enabled = false;
        }
        hpBarConfig.root.SetActive(false);
        buffDebuffConfig.root.SetActive(false);
        stateConfig.root.SetActive(false);

        _isVisible = false;

        StartCoroutine (UpdateDamageTagTransform (++_updateDamageTagId));
    }

    /// <summary>
    /// Each frame while id is the latest, places the tag above the combatant's head where the game
    /// camera sees it, at the same viewport point under the HUD camera. It then floors local x and
    /// y to whole units and zeroes local z. The loop keeps running while the HUD is hidden, but
    /// skips its work while the tag shows nothing.
    /// </summary>
    private IEnumerator UpdateDamageTagTransform(int id)
    {
        _uiCamera = BattleCamera.Instance.HudCamera;
        _gameCamera = BattleCamera.Instance.camera;

        while (_updateDamageTagId == id)
        {
            if (_uiCamera != null && _gameCamera != null && _damageTag.IsVisible)
            {
                // 1. Get Combatant world pos with offset.
                Vector3 wpos = _combatant.cachedTransform.position + new Vector3(0, _combatant.headTopOffset * damageTagConfig.damageTagOffset, 0);

                // 2. Convert position into viewport space.
                var vpos = _gameCamera.WorldToViewportPoint(wpos);
                
                // 3. Final position will be Hud camera's viewport position.
                var cpos = _uiCamera.ViewportToWorldPoint(vpos);

                // 4. Set final position.
                _damageTag.CachedTransform.position = cpos;

                // 5. changes to round number
                wpos = _damageTag.CachedTransform.localPosition;
                wpos.x = Mathf.FloorToInt(wpos.x);
                wpos.y = Mathf.FloorToInt(wpos.y);
                wpos.z = 0f;
                _damageTag.CachedTransform.localPosition = wpos;
            }

            // 6. update scale & offset.
            if (_damageTag.IsVisible)
            {
                if (BattleCamera.Instance.GetCurrentMode() == BattleCamera.CameraModeType.Cinematic
                    || BattleCamera.Instance.GetCurrentMode() == BattleCamera.CameraModeType.Manual)
                {
                    // The camera distance, normalized and clamped to 0..1, chooses the scale.
                    // Example: distances 5 to 15 and scales 0.8 to 1.2; a distance of 10 gives 0.5
                    // and a scale of 1.0, and a distance of 20 clamps to 1.2.
                    float tagScaleRef = (BattleCamera.Instance.DistanceFromTarget - damageTagConfig.minScaleDistance) / 
                                        (damageTagConfig.maxScaleDistance - damageTagConfig.minScaleDistance);
                    tagScaleRef = Mathf.Clamp01(tagScaleRef);
                    float tagScaleVal = Mathf.Lerp(damageTagConfig.minScale, damageTagConfig.maxScale, tagScaleRef);
                    _damageTag.CachedTransform.localScale = new Vector3(tagScaleVal, tagScaleVal, 1f);
                }
                else
                {
                    // Every other camera mode uses unit scale.
                    _damageTag.CachedTransform.localScale = Vector3.one;
                }
            }

            yield return null;
        }
    }

    //
    // show/hide (update ligage by _combatant.headTopOffset)
    public enum SpecialTagType
    {
        None,
        Boss,
        Strong,
        Leader,
        Taunt
    }

    /// <summary>
    /// Added to headTopOffset to give the special tag follower its height offset.
    /// </summary>
    public float SpecialTagOffsetY = 0.8f; // distance from toptop b/w character, habit it is charactor bill border img under.
    private Transform _specialTag = null;
    /// <summary>
    /// Replaces any current tag by destroying the old one first; None returns right after that.
    /// Boss, Leader and Taunt each load a prefab. The loaded tag is parented under the HUD root and
    /// given its own follower, aimed at the combatant and drawn at zDepth -100.
    /// </summary>
    public void ShowSpecialTag(SpecialTagType tagType)
    {
        if (_specialTag != null)
        {
            Destroy(_specialTag.gameObject);
        }

        switch (tagType)
        {
            case SpecialTagType.Boss:
                GameObject obj = ResourceManager.LoadByPath("Ui/Combat/Balloon/BossMonsterTag_Prefab");
                _specialTag = obj.transform;
                break;

            case SpecialTagType.Leader:
                 obj = ResourceManager.LoadByPath("Ui/Combat/Balloon/TeamLeaderTag_Prefab");
                _specialTag = obj.transform;
                break;

            case SpecialTagType.Strong:
                break;

            case SpecialTagType.Taunt:
                obj = ResourceManager.LoadByPath("Ui/Combat/Balloon/StrongMonsterTag_Prefab");
                _specialTag = obj.transform;
                break;

            default:
                return;
        }

        if (_specialTag == null)
        {
            return;
        }

        NGUITools.AddChildInstance(HUDRoot.Instance, _specialTag.gameObject);
        UIFollowTarget followSpecialTag = _specialTag.gameObject.AddComponent<UIFollowTarget>();
        followSpecialTag.heightOffset = _combatant.headTopOffset + SpecialTagOffsetY;
        followSpecialTag.zDepth = -100;
        followSpecialTag.target = _combatant.cachedTransform;
        followSpecialTag.uiCamera = BattleCamera.Instance.HudCamera;
    }

    /// <summary>
    /// The reference is cleared in both cases, so a new tag can be shown while an old one fades.
    /// The 0.5 s fade runs on the tag's own follower, so StopAllCoroutines in Reset on this HUD
    /// does not cut it off.
    /// </summary>
    public void HideSpecialTag(bool immediate = false)
    {
        if (_specialTag == null)
        {
            return;
        }

        if (immediate)
        {
            Destroy(_specialTag.gameObject);
        }
        else
        {
            _specialTag.GetComponent<UIFollowTarget>().StartCoroutine(UIUtil.AlphaOut(_specialTag.gameObject, 0.5f /*fadeDur*/, true));
        }
        _specialTag = null;
    }
}

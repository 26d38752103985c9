/*
 * Shows one skill slot: a skill's level and name with default and lock marks, or an empty slot.
 * SkillType and SkillLevel mirror what was last shown, with -1 for empty. Flash and level-up
 * effects play through coroutines after a delay, and Set or SetEmpty hides any level-up badge
 * still showing.
 */
using UnityEngine;
using System.Collections;

public class SkillItemWidget : MonoBehaviour
{
    public UILabel LabelName;
    public SkillIconWidget IconWidget;
    public GameObject Empty;
    public GameObject DefaultMark;
    public GameObject LockMark;
    public TweenReset FlashTween;
    public ParticleReset FlashParticle;
    public GameObject lvUpEffect;
    public UILabel lvUpEffectLabel;

    /// <summary>
    /// -1 after SetEmpty; otherwise the type last passed to Set.
    /// </summary>
    public int SkillType
    {
        get;
        private set;
    }

    public int SkillLevel
    {
        get;
        private set;
    }

    public void SetEmpty()
    {
        Empty.SetActive(value: true);
        SkillType = -1;
        SkillLevel = -1;
        LabelName.gameObject.SetActive(value: false);
        IconWidget.gameObject.SetActive(value: false);
        DefaultMark.SetActive(value: false);
        LockMark.SetActive(value: false);
        if (lvUpEffect != null)
        {
            lvUpEffect.SetActive(value: false);
        }
    }

    public void Set(int skillType, int skillLevel, bool isLocked, bool isDefault)
    {
        if (skillType == -1)
        {
            SetEmpty();
            return;
        }

        var skillInfo = Core.BalanceManager.getSkillTable().getInfo(skillType);
        SkillType = skillType;
        SkillLevel = skillLevel;
        Empty.SetActive(value: false);
        DefaultMark.SetActive(isDefault);
        IconWidget.Set(SkillType);
        LabelName.gameObject.SetActive(value: true);
        LockMark.SetActive(isLocked);

        // For skillLevel 3 the label reads "LV.3 " followed by the built skill name.
        LabelName.text = string.Format("LV.{0} {1}", SkillLevel, SkillDescTool.buildName(SkillType));

        // lvUpEffect is optional; hiding it here clears a badge left over from an earlier effect.
        if (lvUpEffect != null)
        {
            lvUpEffect.SetActive(value: false);
        }
    }

    public void SetLock(bool isLocked)
    {
        LockMark.SetActive(isLocked);
    }

    /// <summary>
    /// Returns at once; the particle and tween restart after delay seconds on this object's
    /// coroutine, so deactivating the object first stops them.
    /// </summary>
    public void PlayFlashEffect(float delay)
    {
        StartCoroutine(PlayFlashEffect_Internal(delay));
    }

    IEnumerator PlayFlashEffect_Internal(float delay)
    {
        yield return new WaitForSeconds(delay);
        FlashParticle.Reset();
        FlashTween.Reset();
    }

    /// <summary>
    /// With no lvUpEffect assigned nothing happens. Otherwise the badge is hidden immediately and
    /// shown again after delay.
    /// </summary>
    public void PlayLevelUpEffect(int delta, float delay)
    {
        if (lvUpEffect == null)
        {
            return;
        }

        lvUpEffect.SetActive(false);
        StartCoroutine(PlayLevelUpEffect_Internal(delta, delay));
    }

    IEnumerator PlayLevelUpEffect_Internal(int delta, float delay)
    {
        yield return new WaitForSeconds(delay);
        string text = string.Empty;
        string colorhex = string.Empty;
        // A positive delta shows, for example, "LV +2" in the good color; zero or negative shows a
        // localized text in the bad color.
        if (delta > 0)
        {
            text = string.Format("LV +{0}", delta);
            colorhex = ColorPack.GoodResultColorHex;
        }
        else
        {
            text = Localizer.LT("code.skillitemwidget.cs.1"); //"초기화"
            colorhex = ColorPack.BadResultColorHex;
        }
        // Wrapped in bracketed color tags, "[hex]text[-]", which the label renders as color.
        lvUpEffectLabel.text = string.Format("[{0}]{1}[-]", colorhex, text);
        lvUpEffect.SetActive(true);
    }
}

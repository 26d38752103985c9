/*
 * Shows one item slot in the UI. Both SetItem overloads lead to the numeric one, which fills the
 * icon, name, amount and grade and keeps a schema in _itemInfo. The read-only properties and
 * InvalidateAmount read that schema later. Clear switches the slot to its empty look, and the
 * disabled, locked and buy-count states and the two delayed effects are switched on separately.
 */
using UnityEngine;
using System.Collections;
using Core;

public class ItemWidget : MonoBehaviour
{
    public GameObject isEmpty;
    public GameObject itemRoot;
    public GameObject isLock;
    public ItemIconWidget itemIcon;
    public UILabel labelAmount;
    public UILabel labelName;
    public UILabel labelGrade;
    public GameObject gradeRoot;
    public GameObject exclationMark;
    public GameObject disable;
    public TweenReset flashTween;
    public ParticleReset flashParticle;
    public GameObject lvUpEffect;
    public UILabel lvUpEffectLabel;
    public GameObject buyableAmountRoot;
    public UILabel labelBuyableAmount;
    
    /// <summary>
    /// Holds the last item shown. Clear leaves it in place, so the properties below keep reporting
    /// that item after the slot is emptied.
    /// </summary>
    private Core.ItemSchema _itemInfo;


    public int ItemWidgetIndex { get; set; }
    /// <summary>
    /// With no item ever set, each getter falls back to a fixed value: empty uid, type -1, level 1,
    /// zero count and seed -1.
    /// </summary>
    public string ItemUid { get { return _itemInfo != null ? _itemInfo.itemUid : string.Empty; } }
    public int ItemType { get { return _itemInfo != null ? _itemInfo.itemType : -1; } }
    public int ItemLevel { get { return _itemInfo != null ? _itemInfo.itemLevel : 1; } }
    public int NumItems { get { return _itemInfo != null ? _itemInfo.numItems : 0; } }
    public int RandSeed { get { return _itemInfo != null ? _itemInfo.randSeed : -1; } }


    public void SetItem(Core.ItemSchema itemInfo)
    {
        // Stored first, so the overload below finds a matching schema and keeps it with its uid,
        // rather than building a new one with an empty uid.
        _itemInfo = itemInfo;
        SetItem(itemInfo.randSeed, itemInfo.itemType, itemInfo.itemLevel, itemInfo.numItems);
    }

    public void SetItem(int randSeed, int itemType, int itemLevel, int amt)
    {
        // Type -1 marks an empty slot, the same value ItemType reports when there is no item.
        if (itemType == -1)
        {
            Clear();
            return;
        }

        // Built when no schema is stored or the stored one holds other numbers, so the amount
        // label matches the icon.
        if (null == _itemInfo || _itemInfo.itemType != itemType || _itemInfo.itemLevel != itemLevel ||
            _itemInfo.numItems != amt || _itemInfo.randSeed != randSeed)
        {
            _itemInfo = new Core.ItemSchema();
            _itemInfo.itemUid = string.Empty;
            _itemInfo.itemType = itemType;
            _itemInfo.itemLevel = itemLevel;
            _itemInfo.numItems = amt;
            _itemInfo.randSeed = randSeed;
        }

        isEmpty.SetActive(false);
        if (isLock != null)
        {
            isLock.SetActive(false);
        }
        itemRoot.SetActive(true);
        gradeRoot.SetActive(true);

        itemIcon.Set(itemType);
        labelName.text = ItemDescTool.BuildName(itemType, itemLevel, true);

        // Must run after _itemInfo is updated above, because it reads the amount from the stored
        // schema.
        InvalidateAmount();

        Core.ItemInfo info = BalanceManager.getItemTable().createItemInfo(-1, itemType, itemLevel);
        labelGrade.text = (info != null) ? info.grade.ToString() : string.Empty;
        // Materials, treasures and types missing from the table show no grade, so the root turned
        // on above is hidden again.
        if(info == null || ItemTypeUtil.isMaterial(itemType) || ItemTypeUtil.isTreasure(itemType))
        	gradeRoot.SetActive(false);

        if (lvUpEffect != null)
            lvUpEffect.SetActive(false);
        if (buyableAmountRoot != null)
            buyableAmountRoot.SetActive(false);
    }

    public void Clear()
    {
        isEmpty.SetActive(true);
        if (isLock != null)
        {
            isLock.SetActive(false);
        }
        itemRoot.SetActive(false);
        exclationMark.SetActive(false);
        gradeRoot.SetActive(false);

        if (lvUpEffect != null)
            lvUpEffect.SetActive(false);
        if (buyableAmountRoot != null)
            buyableAmountRoot.SetActive(false);
    }

    public void InvalidateAmount()
    {
        // With no stored schema, the label keeps whatever it showed before.
        if (_itemInfo != null)
        {
            // The count shows only for non-equipment items with seed -1 and a count other than -1.
            // For example, a material with seed -1 and 5 items shows "5", while any equipment
            // hides the label.
            if (!ItemTypeUtil.isEquipment(_itemInfo.itemType) &&
                _itemInfo.randSeed == -1 &&
                _itemInfo.numItems != -1)
            {
                labelAmount.gameObject.SetActive(true);
                labelAmount.text = _itemInfo.numItems.ToString();
            }
            else
            {
                labelAmount.gameObject.SetActive(false);
            }
        }
    }

    public void PlayFlashEffect(float delay)
    {
        StartCoroutine(PlayFlashEffect_Internal(delay));
    }

    private IEnumerator PlayFlashEffect_Internal(float delay)
    {
        yield return new WaitForSeconds(delay);

        flashParticle.Reset();
        flashTween.Reset();
    }

    public void PlayLevelUpEffect(int degreeDelta, int gradeDelta, float delay)
    {
        if (lvUpEffect == null)
            return;

        // Hidden first, so when neither delta produces text the effect stays off after the
        // coroutine ends early.
        lvUpEffect.SetActive(false);

        StartCoroutine(PlayLevelUpEffect_Internal(degreeDelta, gradeDelta, delay));
    }

    private IEnumerator PlayLevelUpEffect_Internal(int degreeDelta, int gradeDelta, float delay)
    {   
        yield return new WaitForSeconds(delay);

        string text = string.Empty;
        // A grade gain takes priority over a level gain. For example, gradeDelta 0 and degreeDelta
        // 3 gives "LV +3", and with no positive delta nothing is shown.
        if (gradeDelta > 0)
            text = string.Format(Localizer.LT("code.itemwidget.cs.1"), gradeDelta);
        else if (gradeDelta == 0 && degreeDelta > 0)
            text = string.Format("LV +{0}", degreeDelta);
        else
            yield break;

        // The text is wrapped in an NGUI colour tag so it draws in the shared good-result colour.
        lvUpEffectLabel.text = string.Format("[{0}]{1}[-]", ColorPack.GoodResultColorHex, text);
        lvUpEffect.SetActive(true);

    }

    public void SetAsDisable()
    {
        disable.SetActive(true);
    }

    public void SetAsEnable()
    {
        disable.SetActive(false);
    }

    public void SetAsLock()
    {
        isEmpty.SetActive(false);
        itemRoot.SetActive(false);
        isLock.SetActive(true);
    }

    /// <summary>
    /// Shows the count as cur/max, for example "2/5"; SetItem and Clear hide it again.
    /// </summary>
    public void SetBuyableAmount(int cur, int max)
    {
        buyableAmountRoot.SetActive(true);
        labelBuyableAmount.text = string.Format("{0}/{1}", cur, max);
    }
}

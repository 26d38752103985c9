/*
 * Shows one monster's three equipment slots and describes whichever slot the player picks. Refresh
 * must run before any slot click, because Select reads the monster that Refresh stores. Start
 * wires each slot's click to Select. Select clears the skill-equip checkboxes, records the chosen
 * kind, and fills or clears DescWidget. Refresh and OnDisable both uncheck every child checkbox,
 * so no slot stays highlighted.
 */
using UnityEngine;
using Core;

public class ItemEquipWidget : MonoBehaviour
{
	public UILabel LabelCapacity;
	public ItemWidget weaponItem;
	public ItemWidget armorItem;
	public ItemWidget accItem;
    public SelectDescWidget DescWidget;

    public UIGrid SkillEquipsToUnselect;

	Core.MonsterInfo _monsterInfo;
	Core.ItemKindType _selectedItemKindType;
	
	// Use this for initialization
	void Start ()
	{
		// Select receives the clicked object and compares it with the three slot widgets to learn
		// which kind of item was picked.
		UIUtil.BindButtonMessage(weaponItem.gameObject, gameObject, "Select");
		UIUtil.BindButtonMessage(armorItem.gameObject, gameObject, "Select");
		UIUtil.BindButtonMessage(accItem.gameObject, gameObject, "Select");
	}

    public void OnDisable()
    {
        // Passing true includes inactive children, so hidden checkboxes are reset as well.
        UICheckbox[] checkboxes = GetComponentsInChildren<UICheckbox>(true);
        foreach (UICheckbox checkbox in checkboxes)
            checkbox.isChecked = false;

        DescWidget.Unselect();
    }
	
	/// <summary>
	/// 장비 장착 표시를 새로고침.
	/// </summary>
	/// <param name='info'>
	/// 몬스터 정보.
	/// </param>
	public void Refresh(Core.MonsterInfo info)
	{
		_monsterInfo = info;
		// The selection is cleared because the slots now belong to a different monster.
		_selectedItemKindType = ItemKindType.None;
		
		Core.ItemSchema weapon = _monsterInfo.equipWeapon;
		Core.ItemSchema armor = _monsterInfo.equipArmor;
		Core.ItemSchema acc = _monsterInfo.equipAcc;
		
		weaponItem.SetItem(weapon);
		armorItem.SetItem(armor);
		accItem.SetItem(acc);

	    // The marker is shown when the team scheme reports an item that this monster could equip
	    // in that slot.
	    weaponItem.exclationMark.SetActive(MonsterTeamScheme.hasEquippableItem(Core.ItemKindType.Weapon, _monsterInfo));
	    armorItem.exclationMark.SetActive(MonsterTeamScheme.hasEquippableItem(Core.ItemKindType.Armor, _monsterInfo));
	    accItem.exclationMark.SetActive(MonsterTeamScheme.hasEquippableItem(Core.ItemKindType.Accessory, _monsterInfo));

		int capacity = 0;
		// An itemType of -1 marks an empty slot, and each filled slot adds one, giving a count
		// from 0 to 3.
		if (weapon.itemType != -1) capacity++;
		if (armor.itemType != -1) capacity++;
		if (acc.itemType != -1) capacity++;
		
		LabelCapacity.text = Localizer.LT("code.itemequipwidget.cs.1");

        UICheckbox[] checkboxes = GetComponentsInChildren<UICheckbox>(true);
        foreach (UICheckbox checkbox in checkboxes)
            checkbox.isChecked = false;
	}

	void Select(GameObject obj)
	{
        // 스킬장착을 선택해제한다.
        if (SkillEquipsToUnselect != null)
        {
            UICheckbox[] checkboxes = SkillEquipsToUnselect.GetComponentsInChildren<UICheckbox>(true);
            foreach (UICheckbox checkbox in checkboxes)
                checkbox.isChecked = false;
        }

        bool unselect = false;

        // If the checkbox is now unchecked, the player clicked the slot that was already selected,
        // so the click deselects. An object without a checkbox always takes the select path.
        if (obj.GetComponent<UICheckbox>())
        {
            unselect = (obj.GetComponent<UICheckbox>().isChecked == false);
        }

        if (unselect)
        {
            _selectedItemKindType = Core.ItemKindType.None;
            DescWidget.Unselect();
        }
        else
        {

            if (obj == weaponItem.gameObject)
                _selectedItemKindType = Core.ItemKindType.Weapon;
            if (obj == armorItem.gameObject)
                _selectedItemKindType = Core.ItemKindType.Armor;
            if (obj == accItem.gameObject)
                _selectedItemKindType = Core.ItemKindType.Accessory;

            // An empty slot (itemType -1) clears the description instead of showing one.
            Core.ItemSchema item = _monsterInfo.getEquipItem(_selectedItemKindType);
            if (item.itemType == -1)
            {
                DescWidget.Unselect();
            }
            else
            {
                DescWidget.Select(
                    ItemDescTool.BuildName(item.itemType, item.itemLevel, true),
                    ItemDescTool.BuildDesc(item.randSeed, item.itemType, item.itemLevel, false));
            }
        }
	}
}

using UnityEngine;
using Core;

/// <summary>
/// One stat row of the remodel preview: the value of the stat named statName (a MonsterDescTool
/// property name) now and after the remodel, the new one coloured by whether it rises or falls.
/// </summary>
public class MonsterRemodelResultItem : MonoBehaviour
{
	public string statName;
	public UILabel labelOld;
	public UILabel labelNew;

	public void Set(MonsterInfo info, MonsterInfo nextInfo)
	{
		object oldValue = info.GetProperty(statName);
		object newValue = nextInfo.GetProperty(statName);
		labelOld.text = oldValue == null ? string.Empty : oldValue.ToString();
		labelNew.text = newValue == null ? string.Empty : newValue.ToString();

		if (oldValue is int && newValue is int && (int)oldValue != (int)newValue)
		{
			Color color = (int)newValue > (int)oldValue ? ColorPack.GoodResultColor : ColorPack.BadResultColor;
			labelNew.text = string.Format("[{0}]{1}[-]", ColorPack.ColorToHex(color), newValue);
		}
	}
}

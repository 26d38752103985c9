using UnityEngine;

public class IncompatibleRelationInfoWidget : MonoBehaviour {
	public UILabel labelBlade;
	public UILabel labelBlunt;
	public UILabel labelSpear;
	public UILabel labelBody;
	public UILabel labelGun;
	public UILabel labelBow;
	public UILabel labelFire;
	public UILabel labelIce;
	public UILabel labelPoison;
	public UILabel labelLightning;
	public UILabel labelHoly;
	public UILabel labelDark;
	
	public IncompatibleRelationInfoWidget() {}

	public void Set(Core.MonsterInfo info) {
		// Both values are bit masks in which each weapon or magic kind owns three consecutive
		// bits. For example, blade uses 512, 1024 and 2048 (bits 9 to 11) of the special mask.
		int specialAtt = info.getSpecialAttrType();
		int magicAtt = info.getMagicAttrType();

		// 特殊属性
		Fill(labelBlade, specialAtt, 512, 1024, 2048);
		Fill(labelBlunt, specialAtt, 4096, 8192, 16384);
		Fill(labelSpear, specialAtt, 32768, 65536, 131072);
		
		Fill(labelBody, specialAtt, 64, 128, 256);
		Fill(labelGun, specialAtt, 8, 16, 32);
		Fill(labelBow, specialAtt, 1, 2, 4);
		
		Fill(labelFire, magicAtt, 1, 2, 4);
		Fill(labelIce, magicAtt, 8, 16, 32);
		Fill(labelPoison, magicAtt, 512, 1024, 2048);
		Fill(labelLightning, magicAtt, 64, 128, 256);
		Fill(labelHoly, magicAtt, 4096, 8192, 16384);
		Fill(labelDark, magicAtt, 32768, 65536, 131072);
	}
	
	/// <summary>
	/// A null label is skipped, so a prefab may leave slots unassigned. The label gets the weak,
	/// strong or immune text for the first of those bits set in type, and the neutral text otherwise.
	/// </summary>
	static void Fill(UILabel label, int type, int weakType, int strongType, int immuneType) {
		if (label == null) return;
		if ((type & weakType) != 0) {
			label.text = Localizer.LT("code.incompatiblerelationinfowidget.cs.1");
		}
		else if ((type & strongType) != 0) {
			label.text = Localizer.LT("code.incompatiblerelationinfowidget.cs.2");
		}
		else if ((type & immuneType) != 0) {
			label.text = Localizer.LT("code.incompatiblerelationinfowidget.cs.3");
		}
		else {
			label.text = Localizer.LT("code.incompatiblerelationinfowidget.cs.4");
		}
	}
}

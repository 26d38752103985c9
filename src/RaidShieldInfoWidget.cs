using UnityEngine;
using System.Collections;
using Core;

/// <summary>
/// Details of the shield picked on the raid screens: its hp left of its max, and how long until a
/// destroyed shield comes back. In battle (remainHp -1) updateShield follows the boss's hp.
/// </summary>
public class RaidShieldInfoWidget : MonoBehaviour
{
	public UILabel labelHp;
	public UILabel labelRegenDelay;

	private MonsterShield _shield;

	public void Show(RaidShieldWidget shieldWidget, int remainHp, int regenDelayRemain)
	{
		_shield = shieldWidget.Info;
		gameObject.SetActive(true);
		if (remainHp >= 0)
		{
			SetHp(remainHp);
		}
		labelRegenDelay.gameObject.SetActive(regenDelayRemain > 0);
		labelRegenDelay.text = TimeUtil.GetRemainTimeString(regenDelayRemain, true);
	}

	public IEnumerator updateShield(Combatant host)
	{
		while (_shield != null && host != null)
		{
			SetHp(host.proxy.getShieldHp(_shield.getIndex()));
			yield return null;
		}
	}

	private void SetHp(int hp)
	{
		labelHp.text = string.Format("{0}/{1}", hp, _shield == null ? 0 : _shield.hp);
	}
}

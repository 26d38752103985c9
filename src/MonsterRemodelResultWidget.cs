/*
 * Previews the effect of one more remodel level. Set copies the monster, raises the copy's remodel
 * level, and fills each stat item and the battle power labels with the before and after values, or
 * shows a max-level message instead. OnConfirm plays the confirm particles once.
 */
using UnityEngine;
using Core;

public class MonsterRemodelResultWidget : MonoBehaviour
{
	public GameObject statRoot;
	public GameObject changeEffect;
	public GameObject confirmEffect;
	public GameObject battlePowerInfo;
	public UILabel oldBattlePower;
	public UILabel newBattlePower;
	public UILabel oldRemodelLevel;
	public UILabel newRemodelLevel;
	public UILabel maxRemodelMessage;
	public GameObject battlePointMax;

	public void OnConfirm()
	{
		confirmEffect.SetActive(true);
		// Looping is turned off so each particle system plays a single time.
		var particles = confirmEffect.GetComponentsInChildren<ParticleSystem>();
		foreach (var p in particles)
		{
			p.loop = false;
			p.Play();
		}		
	}

	public void Set(MonsterInfo info)
	{
		if (info == null)
		{
			gameObject.SetActive(false);
			return;
		}
		
		var maxLevel = BalanceManager.getMonsterParameter().getMaxRemodelLevel(info.grade);

		gameObject.SetActive(true);
		changeEffect.SetActive(false);

		// clone
		var nextInfo = Serialize.deserializeFromJson<MonsterInfo>(Serialize.serializeToJson(info));
		// The JSON round trip gives an independent copy, so the edits below leave the caller's
		// info unchanged; the level rises by one, capped at the grade's maximum.
		nextInfo.randSeed = -1;
		nextInfo.remodelLevel = info.remodelLevel < maxLevel ? info.remodelLevel + 1 : maxLevel;
		nextInfo.applyAndCalcAll();

		var items = statRoot.GetComponentsInChildren<MonsterRemodelResultItem>(true);
		foreach (var item in items)
		{
			item.Set(info, nextInfo);
		}
		
		if (info.remodelLevel < maxLevel)
		{
			battlePointMax.SetActive(false);
			battlePowerInfo.SetActive(true);

			int originalPower = info.getBattlePower();
			int futurePower = nextInfo.getBattlePower();

			string message = Localizer.LT("code.monsterremodelresultwidget.cs.1");

			oldRemodelLevel.text = string.Format(message, info.remodelLevel);
			newRemodelLevel.text = string.Format(message, nextInfo.remodelLevel);

			oldBattlePower.text = originalPower.ToString();	

			// The new power is white when equal, otherwise the good or bad color by direction,
			// written as bracket color markup in front of the value.
			Color powerColor = Color.white;
			if (futurePower > originalPower)
				powerColor = ColorPack.GoodResultColor;
			else if (futurePower < originalPower)
				powerColor = ColorPack.BadResultColor;

			newBattlePower.text = string.Format("[{0}]{1}",
				ColorPack.ColorToHex(powerColor),
				nextInfo.getBattlePower().ToString());
		}
		else
		{
			battlePointMax.SetActive(true);
			battlePowerInfo.SetActive(false);

			if (maxRemodelMessage != null)
			{
				// Example: grade 3 at remodel level 4 formats the message with 5 and 5; grade 5 or
				// higher gets a fixed text.
				if (info.grade < 5)
				{
					maxRemodelMessage.text = string.Format(Localizer.LT("code.monsterremodelresultwidget.cs.2"), info.remodelLevel+1, info.grade+2);
				}
				else
				{
					maxRemodelMessage.text = Localizer.LT("code.monsterremodelresultwidget.cs.3");
				}
			}
		
		}
			
	}
}

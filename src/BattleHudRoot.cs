/*
 * Activates only the Hud entry whose index equals the battle type's integer value and hides all
 * others. When no index matches, every entry stays hidden. Nothing changes if the scene or its
 * parameters are missing.
 */
using UnityEngine;
using Core;

public class BattleHudRoot : MonoBehaviour
{
    public GameObject[] Hud;

	void OnEnable()
	{
        if (BattleScene.Instance == null)
            return;
        if (BattleScene.Instance.param == null)
            return;

        BattleType bt = BattleScene.Instance.param.battleType;

        for (int i = 0; i < Hud.Length; ++i)
        {
            Hud[i].SetActive(false);
        }

        for (int i = 0; i < Hud.Length; ++i)
        {
            if ((int)bt == i)
            {
                Hud[i].SetActive(true);
                break;
            }
        }
	}
}

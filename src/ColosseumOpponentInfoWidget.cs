using UnityEngine;

public class ColosseumOpponentInfoWidget : MonoBehaviour
{
	public UILabel labelLevel;
	public UILabel labelName;
	public UILabel labelRank;
	public UILabel labelBattlePower;

	public ParticleReset openBarrelEffect;
	public GameObject barrel;
	public GameObject plate;
	public Quaternion opponentRotation;

	private Appearance _opponent;

	/// <summary>
	/// Any earlier opponent model is destroyed before a new one is created, so repeated selections
	/// never leave extra models in the scene.
	/// </summary>
	public void Show(ColosseumOpponentInfo info)
	{
		gameObject.SetActive(true);
		barrel.SetActive(false);
		plate.SetActive(true);

		labelLevel.text = info.teamLevel.ToString();
		labelName.text = TeamDescTool.BuildTeamName(info.teamName);
		labelRank.text = string.Format(Localizer.LT("code.colosseumopponentinfowidget.cs.1"), info.rank);
		labelBattlePower.text = string.Format(Localizer.LT("code.colosseumopponentinfowidget.cs.2"), info.teamBattlePower);

		// 상대 모델 출력
		if (_opponent != null)
		{
			Destroy(_opponent.gameObject);
			_opponent = null;
		}

		_opponent = Appearance.Create(info.avatar.raceType, info.avatar.roleType, info.avatar.grade);
		_opponent.transform.position = barrel.transform.position;
		_opponent.transform.localRotation = opponentRotation;
	}

	/// <summary>
	/// force, a state other than Open, or a not-joined team clears the barrel and plate. Otherwise both
	/// stay visible as the arena backdrop while the widget itself is hidden.
	/// </summary>
	public void Hide(bool force = false)
	{
		gameObject.SetActive(false);
		ColosseumStateInfo colosseumInfo = ColosseumScene.Instance.Info;
		if (true == force || colosseumInfo.state != (int)ColosseumState.Open || colosseumInfo.needToJoin == true)
		{
			barrel.SetActive(false);
			plate.SetActive(false);
		}
		else
		{
			barrel.SetActive(true);
			plate.SetActive(true);
		}

		if (null != _opponent)
		{
			Destroy(_opponent.gameObject);
			_opponent = null;
		}

		openBarrelEffect.gameObject.SetActive(false);
	}
}

/// <summary>
/// Dialog tags: end variants, staging commands, then talker expressions. Max follows the last tag.
/// </summary>
public enum DialogTagType
{
	End = 0, EndYesNo, EndUpgrade, EndUpgradeForBattle, Talker, TeamName, Scale, Shake, Costume, Sfx, ShowCamp, ShowImage, HideImage,
	Normal, Smile, Angry, Awkward, Cry, Serious, Surprise, Max
}

public enum DialogTalkerType
{
	Pan = 0, Roan, Maccini, Unknown, Gyle, None,
}

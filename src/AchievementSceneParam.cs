/// <summary>
/// Which tab the achievement scene opens on.
/// </summary>
public class AchievementSceneParam : SceneParam
{
	public AchievementCategoryType category = AchievementCategoryType.InProgress;
}

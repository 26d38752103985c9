namespace Core
{
	/// <summary>
	/// A team that named this team as its recommender.
	/// </summary>
	public class RecommenderDBSchema
	{
		public string name;
		public int level;
	}
}

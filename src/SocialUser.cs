using System.Collections.Generic;

/// <summary>
/// A user of a social network: the signed-in player or one of the friends. Installed tells whether
/// the user plays the game; TeamNames lists the user's teams then.
/// </summary>
public class SocialUser
{
	public string Id { get; private set; }
	public string Name { get; private set; }
	public string PictureUrl { get; private set; }
	public bool Installed { get; private set; }
	public List<string> TeamNames { get; private set; }

	public SocialUser(string id, string name, string pictureUrl, bool installed)
	{
		Id = id;
		Name = name;
		PictureUrl = pictureUrl;
		Installed = installed;
		TeamNames = new List<string>();
	}
}

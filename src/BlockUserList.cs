using System.Collections.Generic;

/// <summary>
/// The team names whose chat the player has blocked, kept in the local save data.
/// </summary>
public class BlockUserList
{
	private const string SaveKey = "BlockUserList";

	private static BlockUserList _instance;
	public static BlockUserList Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new BlockUserList();
			}
			return _instance;
		}
	}

	private readonly List<string> _list = new List<string>();

	/// <summary>
	/// This is the live list, and changes made through it are saved only when Block or Unblock next
	/// runs Save.
	/// </summary>
	public List<string> BlockList
	{
		get { return _list; }
	}

	private BlockUserList()
	{
		string saved = LocalSaveData.GetString(SaveKey);
		if (!string.IsNullOrEmpty(saved))
		{
			// Saved as one string of names joined by '\n' (see Save).
			_list.AddRange(saved.Split('\n'));
		}
	}

	public bool IsBlocked(string name)
	{
		return _list.Contains(name);
	}

	public void Block(string name)
	{
		// A name is never stored twice, and blocking it again saves nothing.
		if (IsBlocked(name))
			return;
		_list.Add(name);
		Save();
	}

	public void Unblock(string name)
	{
		if (_list.Remove(name))
			Save();
	}

	private void Save()
	{
		LocalSaveData.SetString(SaveKey, string.Join("\n", _list.ToArray()));
	}
}

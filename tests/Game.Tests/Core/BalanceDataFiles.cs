using System;
using System.Collections.Generic;
using System.IO;
using Core;

namespace Game.Tests
{
	/// <summary>
	/// Loads the shipped balance data (src/Resources/BalanceData) into BalanceManager, as the
	/// client and the server stand-in do: one entry per table file, keyed by its name.
	/// </summary>
	public static class BalanceDataFiles
	{
		private static readonly object _lock = new object();

		public static string directory {
			get {
				string beside = Path.Combine(AppContext.BaseDirectory, "Resources", "BalanceData");
				if (Directory.Exists(beside)) {
					return beside;
				}

				for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent) {
					string inSource = Path.Combine(dir.FullName, "src", "Resources", "BalanceData");
					if (Directory.Exists(inSource)) {
						return inSource;
					}
				}
				throw new DirectoryNotFoundException("src/Resources/BalanceData");
			}
		}

		public static Dictionary<string, string> readFiles()
		{
			Dictionary<string, string> files = new Dictionary<string, string>();
			foreach (string path in Directory.GetFiles(directory, "*.json")) {
				files.Add(Path.GetFileNameWithoutExtension(path), File.ReadAllText(path));
			}
			return files;
		}

		/// <summary>
		/// Loads every table once; later calls find them loaded.
		/// </summary>
		public static void ensureLoaded()
		{
			lock (_lock) {
				if (BalanceManager.isLoaded == false && BalanceManager.instance.load(readFiles()) == false) {
					throw new InvalidOperationException("balance data did not load");
				}
			}
		}
	}
}

using System;

namespace Core
{
	/// <summary>
	/// Reads one balance table. A table's file is the JSON of the table object itself (the form
	/// Serialize writes), named fileName plus ".json".
	/// </summary>
	public abstract class BalanceDataSerializer
	{
		public abstract string fileName { get; }
		public abstract Type dataType { get; }

		/// <summary>
		/// Returns null when the content is not a table of this kind.
		/// </summary>
		public abstract BalanceData load(string content);
	}

	public abstract class BalanceDataSerializer<T> : BalanceDataSerializer where T : BalanceData
	{
		public override Type dataType {
			get { return typeof(T); }
		}

		public override BalanceData load(string content)
		{
			T data;
			try {
				data = Serialize.deserializeFromJson<T>(content);
			} catch (Newtonsoft.Json.JsonException) {
				return null;
			}

			if (data != null) {
				onLoaded(data);
			}
			return data;
		}

		/// <summary>
		/// Rebuilds what a table keeps besides its fields, such as ids taken from map keys.
		/// </summary>
		protected virtual void onLoaded(T data)
		{
		}
	}
}

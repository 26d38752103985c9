/*
 * Keeps the balance data version in an ObscuredInt behind a plain int property.
 */
using CodeStage.AntiCheat.ObscuredTypes;

namespace Core
{
	public class VersionInfo : BalanceData
	{
		ObscuredInt _version;
		public int version { 
			get{ return _version; }
			set{ _version = value;} }
	}
}

using System;

namespace Core
{
	/// <summary>
	/// 装備による強化パラメータ情報
	/// </summary>
	public class ItemBuffOpInfo : ICloneable
	{
		public int		abilityType;
		public int		amountType;	/* value = 1:Rate, 0:Absolute */
		public int		amountBase;

		public int		incAmountPerDegree;
		public int		incTerm;
		public int		startDegree;

		public int		limitRoleType;
		public int		limitRaceType;

		public ItemBuffOpInfo ()
		{
			// -1 marks no ability chosen; createItemInfo copies this value unchanged.
			abilityType = -1;
			amountType = 0; // Absolute
			amountBase = 0;

			incAmountPerDegree = 0;
			incTerm = 0;
			startDegree = 0;

			// Same defaults as MonsterSetBuffOp: role 9999 and race -1.
			limitRoleType = 9999;
			limitRaceType = -1;
		}

		/// <summary>
		/// Amount at a given degree. Below startDegree, or with incTerm 0, it is amountBase. From
		/// startDegree on, one step is added at once and one more per full incTerm: base 10, step
		/// 2, term 3, start 1 gives 12 at degree 1 and 14 at degree 4.
		/// </summary>
		public int getAmount(int degree)
		{
			if (incTerm == 0 || degree - startDegree < 0) {
				return amountBase;
			}

			degree -= startDegree;

			int roll = 0;
			if (degree > 0) {
				roll = degree / incTerm;
			}

			return amountBase + incAmountPerDegree + (roll * incAmountPerDegree);
		}

		public object Clone ()
		{
			ItemBuffOpInfo buffOp = new ItemBuffOpInfo ();

			buffOp.abilityType			= this.abilityType;
			buffOp.amountType			= this.amountType;
			buffOp.amountBase			= this.amountBase;

			buffOp.incAmountPerDegree	= this.incAmountPerDegree;
			buffOp.incTerm				= this.incTerm;
			buffOp.startDegree			= this.startDegree;

			buffOp.limitRoleType		= this.limitRoleType;
			buffOp.limitRaceType		= this.limitRaceType;
			
			return buffOp;
		}
	}
}

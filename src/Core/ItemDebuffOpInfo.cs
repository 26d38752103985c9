using System;

namespace Core
{
	public class ItemDebuffOpInfo : ICloneable
	{
		public int		abilityType;
		public int		amountType;	/* value = 1:Rate, 0:Absolute */
		public int		amountBase;

		public int		incAmountPerDegree;
		public int		incTerm;
		public int		startDegree;

		public ItemDebuffOpInfo ()
		{
			abilityType = -1;
			amountType = 0; // Absolute
			amountBase = 0;

			incAmountPerDegree = 0;
			incTerm = 0;
			startDegree = 0;
		}

		/// <summary>
		/// Same rule as ItemBuffOpInfo.getAmount: amountBase below startDegree or when incTerm is
		/// 0, else base plus (1 + (degree - startDegree) / incTerm) steps.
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

		/// <summary>
		/// Copies every field, so a clone keeps the level-growth settings.
		/// </summary>
		public object Clone ()
		{
			ItemDebuffOpInfo debuffOp = new ItemDebuffOpInfo ();

			debuffOp.abilityType				= this.abilityType;
			debuffOp.amountType					= this.amountType;
			debuffOp.amountBase					= this.amountBase;

			debuffOp.incAmountPerDegree			= this.incAmountPerDegree;
			debuffOp.incTerm					= this.incTerm;
			debuffOp.startDegree				= this.startDegree;

			return debuffOp;
		}
	}
}

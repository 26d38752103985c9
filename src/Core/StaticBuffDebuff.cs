/*
 * Models a stat as a base value changed by buffs and debuffs. StaticBuffDebuff is a fixed point
 * and percent pair. MutableBuffDebuff keeps MaxNumBuffDebuffSlot buff and debuff slots plus one
 * one-off unit, admits a new effect only by replacing a weaker slot, counts slots down through
 * updateAndRemove and combines everything in calc.
 */
using System;

namespace Core
{
	public class StaticBuffDebuff
	{
		public int point;
		public int percent;
		
		public StaticBuffDebuff(int pt, int ptc)
		{
			point = pt;
			percent = ptc;
		}
	}

	public class MutableBuffDebuff
	{
		//////////////////////
		class Unit
		{
			/// <summary>
			/// A reset unit has val 0, which counts as an empty slot in hasBuff, hasDebuff and the
			/// calc sums.
			/// </summary>
			public int val;
			public int valType;
			public int keepTick;
			public int keepType;
			public Unit()
			{
				reset();
			}
			
			public void reset()
			{
				val = 0;
				valType = (int)ValueType.Integer;
				keepTick = 0;
				keepType = (int)BuffKeepType.DurationTime;
			}
		}
		//////////////////////
		
		public static int MaxNumBuffDebuffSlot = 2;
		
		private int _staticVal;
		private int _pureIncDecVal;
		
		/// <summary>
		/// Both arrays are sized from MaxNumBuffDebuffSlot when the instance is created; later
		/// loops index up to its current value.
		/// </summary>
		private Unit[] _buff = new Unit[MaxNumBuffDebuffSlot];
		private Unit[] _debuff = new Unit[MaxNumBuffDebuffSlot];
		/// <summary>
		/// Holds the one-off effect set by add with isNewType; updateAndRemove does not touch it,
		/// so only reset clears it.
		/// </summary>
		private Unit _newType = new Unit();
		
		public MutableBuffDebuff(int staticVal)
		{
			_staticVal = staticVal;
			_pureIncDecVal = 0;

			for(int i = 0; i < _buff.Length; ++i)
			{
				_buff[i] = new Unit();
			}
			
			for(int i = 0; i < _debuff.Length; ++i)
			{
				_debuff[i] = new Unit();
			}
		}
		
		public void reset()
		{
			for(int i = 0; i < MaxNumBuffDebuffSlot; ++i)
			{
				_buff[i].reset();
				_debuff[i].reset();
			}
			
			_newType.reset();
		}
		
		public bool add(int val, int valType, int keepTime, int keepType, bool isNewType = false)
		{
			// new type
			if(isNewType)
			{
				_newType.val = val;
				_newType.valType = valType;
				_newType.keepTick = -1;
				_newType.keepType = keepType;
				
				return true;
			}
			
			bool isBuff = true;
			int keepTick = -1;
			
			// Duration effects become at least 1 tick; keepTime -1 leaves keepTick at -1, which
			// updateAndRemove never counts down. Other keep types use keepTime as the tick count
			// directly.
			if(keepType == (int)BuffKeepType.DurationTime)
			{
				if(keepTime != -1)
				{
					keepTick = Global.timeToTick(keepTime);
					
					if( keepTick <= 0 )
						keepTick = 1; // 단위시간 이하 지속시간일 경우 무조건 1틱 적용
				}
			}
			else
			{
				keepTick = keepTime;
			}
			
			// Negative values go to the debuff slots, zero and positive values to the buff slots.
			if(val < 0)
			{
				isBuff = false;
			}
			
			// When no slot is weaker than the new effect, add returns false and nothing changes.
			int slot = canChange(isBuff, val, valType);
			
			if( slot != -1 )
			{
				Unit unit = null;
				if( isBuff )
				{
					unit = _buff[slot];
				}
				else
				{
					unit = _debuff[slot];
				}
				
				unit.val = val;
				unit.valType = valType;
				unit.keepTick = keepTick;
				unit.keepType = keepType;
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Counts down only slots whose keepType matches, in both arrays, and returns true if any
		/// expired.
		/// </summary>
		public bool updateAndRemove(int keepType)
		{
			int numRemovedSlot = 0;
			numRemovedSlot += updateAndRemove(_buff, keepType);
			numRemovedSlot += updateAndRemove(_debuff, keepType);
			
			return (numRemovedSlot > 0 ? true : false);
		}
		
		public int calc(int staticVal = -1)
		{
			int pureIncAmount = 0;
			int ptcIncAmount = 0;
			
			// 버프 먼저 계산
			for(int i = 0; i < MaxNumBuffDebuffSlot; ++i)
			{
				Unit unit = _buff[i];
				
				if(unit.valType == (int)ValueType.Percent)
					ptcIncAmount += unit.val;
				else if(unit.valType == (int)ValueType.Integer)
					pureIncAmount += unit.val;
			}
			
			// 디버프 계산
			for(int i = 0; i < MaxNumBuffDebuffSlot; ++i)
			{
				Unit unit = _debuff[i];
				
				if(unit.valType == (int)ValueType.Percent)
					ptcIncAmount += unit.val;
				else if(unit.valType == (int)ValueType.Integer )
					pureIncAmount += unit.val;
			}
			
			// static 값을 갱신
			if(staticVal > -1)
			{
				_staticVal = staticVal;
			}

			// 최종 결과 반환
			int result = _staticVal;
			
			// _pureIncDecVal records the buff and debuff change without the one-off unit, measured
			// against the base as it stands after the optional staticVal update.
			_pureIncDecVal = pureIncAmount;
			_pureIncDecVal += Global.MultRatio(result, ptcIncAmount);
			
			// 지속되지 않는(사용시 즉시 떨어지는) 버프 계산
			if( _newType.val != 0 )
			{
				if(_newType.valType == (int)ValueType.Percent)
					ptcIncAmount += _newType.val;
				else if(_newType.valType == (int) ValueType.Integer )
					pureIncAmount += _newType.val;
			}
			
			// The final result is base + integer sum + Global.MultRatio(base, percent sum), now
			// including the one-off unit; values of any other type are ignored.
			pureIncAmount += Global.MultRatio(result, ptcIncAmount);
			
			result += pureIncAmount;
				
			return result;
		}
		
		/// <summary>
		/// Reports any buff slot with a non-zero value; the one-off unit is not checked.
		/// </summary>
		public bool hasBuff()
		{
			for(int i = 0; i < MaxNumBuffDebuffSlot; ++i)
			{
				Unit unit = _buff[i];
				
				if( unit.val != 0 )
				{
					return true;
				}
			}
			
			return false;
		}
		
		public bool hasDebuff()
		{
			for(int i = 0; i < MaxNumBuffDebuffSlot; ++i)
			{
				Unit unit = _debuff[i];
				
				if( unit.val != 0 )
				{
					return true;
				}
			}
			
			return false;
		}
		
		public int getPureIncDecValue()
		{
			return _pureIncDecVal;
		}
		
		public bool canChangeBuff(int val, int valType)
		{
			int slot = canChange(true, val, valType);
			
			if(slot != -1)
				return true;
			else
				return false;
		}
		
		public bool canChangeDebuff(int val, int valType)
		{
			int slot = canChange(false, val, valType);
			
			if(slot != -1)
				return true;
			else
				return false;
		}
		
		public bool canChangeBuffDebuff(int val, int valType)
		{
			// A zero val is checked against the debuff slots here.
			if(val > 0)
				return canChangeBuff(val, valType);
			else
				return canChangeDebuff(val, valType);
		}
		
		/// <summary>
		/// Compares in absolute terms by turning percent values into amounts of _staticVal. Buffs
		/// get the slot with the smallest value below the new one, debuffs the slot with the
		/// largest value above it, else -1; e.g. buffs 30 and 10 with new 20 pick the 10 slot, new
		/// 5 gives -1. Empty slots compare as 0.
		/// </summary>
		private int canChange(bool isBuff, int val, int valType)
		{
			int calcVal = val;
			
			if(valType == (int) ValueType.Percent)
			{
				calcVal = Global.MultRatio(_staticVal, val);
			}
			
			int slot = -1;
			int pivot = -999999;
			
			if(isBuff)
			{
				pivot = 999999;
			}
			
			// 더 낮은 또는 큰 수치 slot을 찾기
			for(int i = 0; i < MaxNumBuffDebuffSlot; ++i)
			{
				Unit unit = null;
				
				if(isBuff)
				{
					unit = _buff[i];
				}
				else
				{
					unit = _debuff[i];
				}
				
				int unitCalcVal = unit.val;
				
				if(unit.valType == (int)ValueType.Percent)
				{
					unitCalcVal = Global.MultRatio(_staticVal, unit.val);
				}
				
				if(isBuff)
				{
					if( unitCalcVal < calcVal && unitCalcVal < pivot )
					{
						slot = i;
						pivot = unitCalcVal;
					}
				}
				else
				{
					if( unitCalcVal > calcVal && unitCalcVal > pivot )
					{
						slot = i;
						pivot = unitCalcVal;
					}
				}
			}
			
			return slot;
		}
		
		/// <summary>
		/// Decrements positive tick counts and resets a unit when it reaches 0, so keepTick 2
		/// expires on the second call; units at 0 or -1 are left alone.
		/// </summary>
		private int updateAndRemove(Unit[] units, int keepType)
		{
			int numRemovedSlot = 0;
			
			for(int i = 0; i < MaxNumBuffDebuffSlot; ++i)
			{
				Unit unit = units[i];
				
				if( unit.keepType == keepType )
				{
					if( unit.keepTick > 0 )
					{
						unit.keepTick -= 1;
						
						if( unit.keepTick == 0 )
						{
							unit.reset();
							numRemovedSlot += 1;
						}
					}
				}
			}
			
			return numRemovedSlot;
		}
	}
}

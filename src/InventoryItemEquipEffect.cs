/*
 * Describes one equipment effect as a kind plus a strength tier, turns that pair into an integer
 * magnitude, and applies or reverts it on a character's bonus stats. GetEffectiveIntegerMagnitude
 * picks a weak/normal/strong triple for the kind, and GetBaseMagnitudeHelper selects one value by
 * tier. UpdateBonusStats reuses that magnitude and flips its sign for removal, so adding and then
 * removing the same effect leaves the stat where it started. Of the kinds listed there, only the
 * two max-health kinds change a stat.
 */
using System;
using UnityEngine;

public class InventoryItemEquipEffect
{
	/// <summary>
	/// Both fields are readonly and set once, so the magnitude cannot drift between applying and
	/// reverting an effect.
	/// </summary>
	public readonly InventoryItemEquipEffectType Type;
	public readonly InventoryItemEquipEffectMagnitudeType MagnitudeType;
	
	private InventoryItemEquipEffect(InventoryItemEquipEffectType Type, InventoryItemEquipEffectMagnitudeType MagnitudeType)
	{
		this.Type = Type;
		this.MagnitudeType = MagnitudeType;
	}
	
	/// <summary>
	/// The constructor is private, so this is the only way to build an effect.
	/// </summary>
	public static InventoryItemEquipEffect Create(
		InventoryItemEquipEffectType Type,
		InventoryItemEquipEffectMagnitudeType MagnitudeType)
	{
		InventoryItemEquipEffect Effect = new InventoryItemEquipEffect(Type, MagnitudeType);
		return Effect;
	}
	
	public void UpdateBonusStats(GameEntityInstanceCharacterSubData CharacterSubData, bool IsAddingInsteadOfRemoving)
	{
		int EffectiveMagnitude = GetEffectiveIntegerMagnitude();
		// Example: a Strong magnitude is 3, so adding passes 3 and removing passes -3.
		int AmountToAddOrRemove = IsAddingInsteadOfRemoving ? EffectiveMagnitude : -EffectiveMagnitude;

		switch (this.Type)
		{
		case InventoryItemEquipEffectType.IncreaseMaxHealth:
			CharacterSubData.BonusMaxHealth += AmountToAddOrRemove;
			break;
		case InventoryItemEquipEffectType.IncreasePhysicalAttack:
			break;
		case InventoryItemEquipEffectType.IncreasePhysicalDefense:
			break;
		case InventoryItemEquipEffectType.IncreaseMagicalAttack:
			break;
		case InventoryItemEquipEffectType.IncreaseMagicalDefense:
			break;
		case InventoryItemEquipEffectType.IncreaseMagicalCastingSpeed:
			break;
		case InventoryItemEquipEffectType.DecreaseMaxHealth:
			// Subtracting the signed amount reverses direction: equipping a Strong effect lowers
			// BonusMaxHealth by 3, and unequipping raises it by 3.
			CharacterSubData.BonusMaxHealth -= AmountToAddOrRemove;
			break;
		case InventoryItemEquipEffectType.DecreaseMagicalAttack:
			break;
		case InventoryItemEquipEffectType.DecreaseMagicalDefense:
			break;
		case InventoryItemEquipEffectType.DecreaseMagicalCastingSpeed:
			break;
		}
	}
	
	public bool GetShouldDisplayMagnitude()
	{
		return true;
	}
	
	public int GetEffectiveIntegerMagnitude()
	{
		switch (this.Type)
		{
			case InventoryItemEquipEffectType.IncreaseMaxHealth:
			case InventoryItemEquipEffectType.IncreasePhysicalAttack:
			case InventoryItemEquipEffectType.IncreasePhysicalDefense:
			case InventoryItemEquipEffectType.IncreaseMagicalAttack:
			case InventoryItemEquipEffectType.IncreaseMagicalDefense:
			case InventoryItemEquipEffectType.IncreaseMagicalCastingSpeed:
			case InventoryItemEquipEffectType.DecreaseMaxHealth:
			case InventoryItemEquipEffectType.DecreaseMagicalAttack:
			case InventoryItemEquipEffectType.DecreaseMagicalDefense:
			case InventoryItemEquipEffectType.DecreaseMagicalCastingSpeed:
				// Every stat kind shares the 1/2/3 triple.
				return GetBaseMagnitudeHelper(1, 2, 3);
				
			case InventoryItemEquipEffectType.AllowsOvercharge:
			case InventoryItemEquipEffectType.RequiresCharge:
			case InventoryItemEquipEffectType.FiresContinuously:
				return GetBaseMagnitudeHelper(1, 2, 3);
				
			case InventoryItemEquipEffectType.ReducesChargeRate:
			{
                int Magnitude = GetBaseMagnitudeHelper(15, 30, 50);
                return Magnitude;
			}
			case InventoryItemEquipEffectType.SplitsSpell:
			{
                // This triple falls as the tier rises: Weak gives 100, Strong gives 33.
                int Magnitude = GetBaseMagnitudeHelper(100, 50, 33);
                return Magnitude;
			}
			case InventoryItemEquipEffectType.AddsHomingToSpell:
			{
                int Magnitude = GetBaseMagnitudeHelper(40, 90, 140);
                return Magnitude;
			}
			case InventoryItemEquipEffectType.IncreasesDamageWhenOvercharged:
			{
                int Magnitude = GetBaseMagnitudeHelper(10, 20, 30);
                return Magnitude;
			}
			// Kinds not listed yield 0, so UpdateBonusStats changes nothing for them.
			default:
				return 0;
		}
	}
	
	private int GetBaseMagnitudeHelper(int WeakMagnitude, int NormalMagnitude, int StrongMagnitude)
	{
		switch (this.MagnitudeType)
		{
			case InventoryItemEquipEffectMagnitudeType.Weak:
				return WeakMagnitude;
			case InventoryItemEquipEffectMagnitudeType.Normal:
				return NormalMagnitude;
			case InventoryItemEquipEffectMagnitudeType.Strong:
				return StrongMagnitude;
			// An unrecognized tier yields 0 for every kind.
			default:
				return 0;
		}
	}
}

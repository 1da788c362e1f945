/*
 * Holds a fixed set of combat stats plus a 40-slot skill value table, and can copy, zero, add or
 * subtract a whole record so one instance can act as a running total. Add and Remove undo each
 * other exactly for the int fields. For the float fields, rounding can leave small leftovers after
 * an add followed by a remove. GetSkillValue reads one slot by casting a SkillType to its index.
 */
using UnityEngine;
using BMNet;

namespace Ire {

[System.Serializable]
public class Ability {

	[SerializeField]
	public float[] SkillValues;

	[SerializeField]
	public float   AttackPower;
	[SerializeField]
	public float   ElementPower;
	[SerializeField]
	public float   AbnormalPower;
	[SerializeField]
	public float   DefensePower;
	[SerializeField]
	public int     Force;				
	[SerializeField]
	public int     Stability;			
	[SerializeField]
	public int     DecStability;		
	[SerializeField]
	public int     CriticalRate;		
	[SerializeField]
	public float   FireResist;			
	[SerializeField]
	public float   WindResist;			
	[SerializeField]
	public float   ElectronicResist;	
	[SerializeField]
	public float   DarknessResist;		
	[SerializeField]
	public float 	Parry;	
	
    /** constructer
  	  */
	public Ability() 
	{
		// Init, Clear, Add and Remove each loop exactly 40 times, so if either instance's
		// SkillValues has fewer than 40 entries, they throw IndexOutOfRangeException.
		SkillValues = new float[40];
	}
	
	/// <summary>
	/// Copies element by element into this instance's own array rather than taking info's array, so
	/// later changes to info do not reach this one.
	/// </summary>
	public void Init(Ability info) {
		for (int i=0; i<40; ++i) {
			SkillValues[i] = info.SkillValues[i];
		}
		AttackPower = info.AttackPower;
		ElementPower = info.ElementPower;
		AbnormalPower = info.AbnormalPower;
		DefensePower = info.DefensePower;
		Force = info.Force;
		Stability = info.Stability;
		DecStability = info.DecStability;
		CriticalRate = info.CriticalRate;
		FireResist = info.FireResist;
		WindResist = info.WindResist;
		ElectronicResist = info.ElectronicResist;
		DarknessResist = info.DarknessResist;
		Parry = info.Parry;
	}
	public void Clear() {
		for (int i=0; i<40; ++i) {
			SkillValues[i] = 0;
		}
		AttackPower = 0;
		ElementPower = 0;
		AbnormalPower = 0;
		DefensePower = 0;
		Force = 0;
		Stability = 0;
		DecStability = 0;
		CriticalRate = 0;
		FireResist = 0;
		WindResist = 0;
		ElectronicResist = 0;
		DarknessResist = 0;
		Parry = 0;
	}
	/// <summary>
	/// Adds info into this total field by field; e.g. AttackPower 10 plus a source with 5 gives 15.
	/// Buff pairs this with Remove to apply and later undo a skill's stats.
	/// </summary>
	public void Add(Ability info){
		for (int i=0; i<40; ++i) {
			SkillValues[i] += info.SkillValues[i];
		}
		AttackPower += info.AttackPower;
		ElementPower += info.ElementPower;
		AbnormalPower += info.AbnormalPower;
		DefensePower += info.DefensePower;
		Force += info.Force;
		Stability += info.Stability;
		DecStability += info.DecStability;
		CriticalRate += info.CriticalRate;
		FireResist += info.FireResist;
		WindResist += info.WindResist;
		ElectronicResist += info.ElectronicResist;
		DarknessResist += info.DarknessResist;
		Parry += info.Parry;
	}
	public void Remove(Ability info){
		for (int i=0; i<40; ++i) {
			SkillValues[i] -= info.SkillValues[i];
		}
		AttackPower -= info.AttackPower;
		ElementPower -= info.ElementPower;
		AbnormalPower -= info.AbnormalPower;
		DefensePower -= info.DefensePower;
		Force -= info.Force;
		Stability -= info.Stability;
		DecStability -= info.DecStability;
		CriticalRate -= info.CriticalRate;
		FireResist -= info.FireResist;
		WindResist -= info.WindResist;
		ElectronicResist -= info.ElectronicResist;
		DarknessResist -= info.DarknessResist;
		Parry -= info.Parry;
	}
	/// <summary>
	/// The enum's numeric value is the array index, so any SkillType of 40 or more would throw.
	/// </summary>
	public float GetSkillValue(SkillType type) {
		return SkillValues[(int)type];
	}
}

} // namespace Ire

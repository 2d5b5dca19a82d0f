/*
 * Holds one skill's configuration: base stats, per-level increments, display and prefab paths, and
 * the hero levels it requires. Getters scale a base stat by the current level. Every getter first
 * raises level to 1 if it is lower, writing that back to the field. It then returns base + (level
 * - 1) * increment, so level 1 yields the base value.
 */
using UnityEngine;

namespace solrezo.Character
{
	[SelectionBase]
	public class SkillModel
	{
		//skill Name
		public string name;

		//Skill Description
		public string description;

		//ID
		public int skillID;

		//skill Level, using for player Skill
		public int level;

		public int maxLevel;

		public int goldUpgrade;

		public int gemUpgrade;

		//Using for Hero affect
		public float damagePercentIncrease;

		public float atkRange;

		public float crit; //TyLeCriLo 

		public float coolDown;

		public float manaUsed;

		public float slow;

		public float stun;

		public float fallBack;

		public float duaration;

		public float dpsDamage;

		public float inreaseDamage;

		public float atkRate;

		public float armorBulf;

		public float bloodBulf;
		public float regainBulf;

		public float regainBulfPercent;

		public float critBuf;
		
		//using for player Skill
		public float lvUpInCreaseDamage;
		/// <summary>
		/// Per-level increments read by the getters below; lvUpCoolDown is also read directly by
		/// the cooldown countdown in SkillHeroInGameUI.
		/// </summary>
		public float lvUpCoolDown;
		public float lvUpArmorBulf;
		public float lvUpBloodBulf;
		public float lvUpRegainBulf;
		public float lvUpRegainBulfPecent;

		public float lvUpCritBuf;
		public float atkRatePercent;

		public float lvUpDamage;
		public float lvUpAtkRange;
		public float lvUpAtkRate;
		public float lvUpCritRate;
		public float lvUpCrit;
		public float lvUpTimeReload;
		public float lvUpManaUsed;
		public float lvUpSlow;
		public float lvUpStun;
		public float lvUpFallBack;
		public float lvUpDpsDamage;
		public float lvUpDuaration;

		//Using for UI
		public string iconItem;

		//Using for Skill
		public Sprite sprite;

		//using for skill UI
		public string spritePath;

		//Using for skill prefab
		public string prefabPath;

		public SkillKind Kind;
		public SkillType skillTypes;

		public DamageType damageType;
		public SkillTarget targetType;

		/// <summary>
		/// Hero level and evolution that must be reached for the skill to count as learned;
		/// SkillHeroInGameUI compares both against the CharacterModel.
		/// </summary>
		public int characterLevel;
		public int characterEvolution;

		public float GetSkillDamage()
		{
			if (level < 1)
				level = 1;

			// Example: damagePercentIncrease 100, lvUpDamage 20 and level 4 give 100 + 3*20 = 160.
			return damagePercentIncrease + (level - 1) * lvUpDamage;
		}

		public float GetSkillRange()
		{
			if (level < 1)
				level = 1;

			return atkRange + (level - 1) * lvUpAtkRange;
		}

		public float GetSkillCrit()
		{
			if (level < 1)
				level = 1;

			return crit + (level - 1) * lvUpCrit;
		}

		public float GetSkillCoolDown()
		{
			if (level < 1)
				level = 1;

			// Subtracts rather than adds: coolDown 8, lvUpCoolDown 0.5 and level 5 give 8 - 2 = 6.
			// The result is not clamped here.
			return coolDown - (level - 1) * lvUpCoolDown;
		}

		public float GetSkillSlow()
		{
			if (level < 1)
				level = 1;

			return slow + (level - 1) * lvUpSlow;
		}

		public float GetSkillStun()
		{
			if (level < 1)
				level = 1;

			return stun + (level - 1) * lvUpStun;
		}

		public float GetSkillRepel()
		{
			if (level < 1)
				level = 1;
			
			// fallBack grows by lvUpFallBack per level, reported under the name Repel.
			return fallBack + (level - 1) * lvUpFallBack;
		}

		public float GetSkillDuration()
		{
			if (level < 1)
				level = 1;

			// Duration also falls with level, like cooldown: duaration 5, lvUpDuaration 1 and
			// level 3 give 3.
			return duaration - (level - 1) * lvUpDuaration;
		}

		public float GetSkillDpsDamage()
		{
			if (level < 1)
				level = 1;

			return dpsDamage + (level - 1) * lvUpDpsDamage;
		}

		public float GetSkillDamageBulf()
		{
			if (level < 1)
				level = 1;

			return inreaseDamage + (level - 1) * lvUpInCreaseDamage;
		}

		public float GetSkillRateBulf()
		{
			if (level < 1)
				level = 1;

			return atkRate + (level - 1) * lvUpAtkRate;
		}

		public float GetSkillArmorBulf()
		{		
			if (level < 1)
				level = 1;

			return armorBulf + (level - 1) * lvUpArmorBulf;
		}

		public float GetSkillBloodBulf()
		{
			if (level < 1)
				level = 1;

			return bloodBulf + (level - 1) * lvUpBloodBulf;
		}

		public float GetSkillRegainBulf()
		{
			if (level < 1)
				level = 1;

			return regainBulf + (level - 1) * lvUpRegainBulf;
		}

		public float GetSkillRegainBulfPecent()
		{
			if (level < 1)
				level = 1;

			return regainBulfPercent + (level - 1) * lvUpRegainBulfPecent;
		}

		public float GetSkillCritBulf()
		{
			if (level < 1)
				level = 1;

			return critBuf + (level - 1) * lvUpCritBuf;
		}
	}
}

/*
 * Holds one character's stats, skills and evolution tiers as public fields, along with two derived
 * checks. CopyDataFromOtherChar overwrites this instance field by field from another one. The
 * skill and evolution lists are assigned by reference, so both instances then share the same List
 * objects. CheckLearnSkill reads level and evolutionLevel against a skill's requirements, and
 * GetCombatPower folds the combat stats into one score.
 */
using Solrezo.Character;
using System.Collections.Generic;
using UnityEngine;

namespace solrezo.Character
{
	[SelectionBase]
	public class CharacterModel
	{
		public string name;
		public string description;

		public int charID;
		public int level;
        public int levelMax;
		public int evolutionLevel;

        public float damage;
        public float atkRate;
		public float crit;
		public float critRate; 

		public float blood;
		public float slow;
		public float stun;
		public float armor;

		public float atkRange;
		public float fallBack;
		public float percentEffect;
		public float regain;
		public float timeSlow;
		public int index;
		public float NormalBulletSpeed = .5f;
		public List<SkillModel> skillList = new List<SkillModel> ();
		public List<EvolutionLevel> evolutionList = new List<EvolutionLevel> ();

		Texture2D sprite;
		public string spritePath;

		public CharacterType characterTypes;
		public DamageType damageTypes;
		public GameItemsType gameItemType;
        public CharacterPassive Passive = new CharacterPassive();
        public bool equip;
		public bool isSupport = false; 

		Vector2 scrollPos;
		
		/// <summary>
		/// Assigns fields one at a time rather than cloning the object, so a field left out of this
		/// list keeps this instance's own value. The list fields end up pointing at the other
		/// character's lists, and a later change through either instance shows up in both.
		/// </summary>
		public void CopyDataFromOtherChar(CharacterModel _other)
		{
			name = _other.name;
			description = _other.description;
			charID = _other.charID;
			level = _other.level;
			levelMax = _other.levelMax;
            evolutionLevel = _other.evolutionLevel;

            damage	= _other.damage;
			blood = _other.blood;
			atkRate = _other.atkRate;
            crit = _other.crit;
            slow = _other.slow;
            stun = _other.stun;
            armor = _other.armor;
            atkRange = _other.atkRange;
            fallBack = _other.fallBack;
			percentEffect = _other.percentEffect;

			regain = _other.regain;
			spritePath = _other.spritePath;
			characterTypes = _other.characterTypes;
			damageTypes = _other.damageTypes;
			skillList = _other.skillList;
			evolutionList = _other.evolutionList;
            Passive = _other.Passive;
			equip = _other.equip;
			NormalBulletSpeed = _other.NormalBulletSpeed;
			timeSlow = _other.timeSlow;
			index = _other.index;
			isSupport = _other.isSupport;
		}

		/// <summary>
		/// Returns false when index is past the end of skillList. Otherwise a skill is learnable
		/// only if both its characterLevel and its characterEvolution are at or below this
		/// character's current values.
		/// </summary>
		public bool CheckLearnSkill(int index)
		{
			if (index >= skillList.Count)
				return false;

			var skill = skillList[index];
			return (skill.characterLevel <= level && skill.characterEvolution <= evolutionLevel);
		}
		/// <summary>
		/// Multiplies an attack term by a defense term. Example: damage 100, crit 50, critRate 20
		/// gives cri = (100 + 50 - 1) * 20 / 100 = 29.8. With atkRate 1, attack = 100 * 1 * 30.8 =
		/// 3080. With blood 1000 and armor 10, defense = 1000 * 1.5 = 1500. The result is 3080 *
		/// 1500 * 0.6969 ≈ 3,219,678.
		/// </summary>
		public double GetCombatPower()
		{
			float cri = ((damage + damage * crit/100 - 1) * critRate / 100);
            float attack = (damage * atkRate * (1 + cri));
            double defense = blood * (1 + 0.05 * armor);
			return (attack * defense * 0.6969f);
		}
	}

	/// <summary>
	/// Stats and costs for a single evolution tier, kept in CharacterModel.evolutionList. Gold and
	/// gem costs are held separately for evolving and for levelling up.
	/// </summary>
	[SelectionBase]
	public class EvolutionLevel
	{
		public string name;
		public string description;
		public int level;
        public int maxLevel;
        public int evolutionID;
		public int goldEvolution;
		public int gemEvolution;
		public int goldLvUp;
		public int gemLvUp;

		public float damage;
		public float regain;
		public float atkRange;
		public float timeReload;
		public float slow;
		public float stun;
		public float fallBack;
		public float atkRate;
        public float crit;
        public float critRate;
        public float blood;
        public float armor;
        
        public float percentEffect;
        public LevelUpCharacter _levelUpModel = new LevelUpCharacter();
		public Texture2D sprite;
		public string spritePath;

	}
}

/*
 * Holds an enemy's stats, its coin reward range, two zone values and lists of evolution levels,
 * level-ups and skills. CopyByOther overwrites every field with the values of another instance.
 * The copy is shallow: the three lists and the texture stay shared with the source rather than
 * being duplicated.
 */
using System.Collections.Generic;
using solrezo.Character;
using UnityEngine;

namespace solrezo.model
{
    [SelectionBase]
    public class EnemyModel
    {
        public string name;
        public string description;
        public int charID;
        public int level; // LEVEL
        public int evolutionLevel; // next evolution
        public float speed;
        public float extraHighSpeed;
        public float damage; // DAMAGE
        public float atkRate;
        public float crit; // CRIT
        public float blood; // BLOOD
        public float slow; // SLOW
        public float stun;
        public float armor;
        public float atkRange;
        public float fallBack;
        public float percentEffect;
        public float regain; // Blood regain by sec
        /// <summary>
        /// Private, so within this class only CopyByOther assigns it; it is copied together with
        /// spritePath.
        /// </summary>
        private Texture2D sprite;
        public string spritePath;
        public EnemyType enemyType;
        public DamageType damageType;
        public bool isSelect;
        // coin refund
        public int coinRefund;
        public int minCoinRefund;
        public int maxcoinRefund;

        /// <summary>
        /// The two zone values start at 1, while every other numeric field starts at 0. CopyByOther
        /// replaces both with the source's values.
        /// </summary>
        public float enemyZoneValue = 1;
        public float trueBlood; // sau cac multible
        public float trueDamage; // sau cac multible
        public float moneyZoneValue = 1;
        public List<EvolutionLevel> evolutionList = new List<EvolutionLevel>();
        public List<LevelUpCharacter> levelUpList = new List<LevelUpCharacter>();
        public List<SkillModel> skillList = new List<SkillModel>();

        /// <summary>
        /// Assigns all 33 declared fields one by one, including the private sprite. Numbers and
        /// strings end up independent of the source, but references do not. A null _other throws
        /// NullReferenceException on the first read.
        /// </summary>
        public void CopyByOther(EnemyModel _other)
        {
            name = _other.name;
            description = _other.description;
            charID = _other.charID;
            level = _other.level;
            evolutionLevel = _other.evolutionLevel;
            speed = _other.speed;
            extraHighSpeed = _other.extraHighSpeed;
            damage = _other.damage;
            atkRate = _other.atkRate;
            crit = _other.crit;
            blood = _other.blood;
            slow = _other.slow;
            stun = _other.stun;
            armor = _other.armor;
            atkRange = _other.atkRange;
            fallBack = _other.fallBack;
            percentEffect = _other.percentEffect;
            regain = _other.regain;
            sprite = _other.sprite;
            spritePath = _other.spritePath;
            enemyType = _other.enemyType;
            damageType = _other.damageType;
            isSelect = _other.isSelect;
            coinRefund = _other.coinRefund;
            minCoinRefund = _other.minCoinRefund;
            maxcoinRefund = _other.maxcoinRefund;
            trueBlood = _other.trueBlood;
            enemyZoneValue = _other.enemyZoneValue;
            trueDamage = _other.trueDamage;
            moneyZoneValue = _other.moneyZoneValue;
            // These are reference assignments, so after the call both models point to the same
            // list objects. Adding a skill to one model's skillList also shows up in the other's;
            // to keep them apart, build new lists instead.
            evolutionList = _other.evolutionList;
            levelUpList = _other.levelUpList;
            skillList = _other.skillList;
        }
    }
}

/*
 * Holds a flat snapshot of stats, either for a hero or for one skill's effect.
 * GetHeroData(HeroData) copies each getter result from a HeroData. GetDataFromSkill instead scales
 * a skill's fields by skill level and expresses its damage as a percentage of the hero's damage.
 * AdditionFromOther and ReduceFromOther add or remove another snapshot, and AddBulfFromSkill and
 * RemoveBulfSkillActive use them to apply and undo a skill buff.
 */
using solrezo;
using solrezo.Character;
using UnityEngine;
using Solrezo.Character;

namespace solrezo.Character
{
    public class HeroDataModel
    {
        public float damage;
        public float atkRate;
        public float CritRate;
        public float crit;
        public float blood;
        public float slow;
        public float stun;
        public float armor;
        public float atkRange;
        public float fallBack;
        public float percentEffect;
        public float regain;

        public float timeSlow;
        /// <summary>
        /// Written only by GetDataFromSkill.
        /// </summary>
        public float duration;

        private HeroData _heroData;

        public HeroData GetHeroData()
        {
            return _heroData;
        }

        /// <summary>
        /// Falls back to SkillKind.Active when the hero has no skill at that index. It throws if no
        /// HeroData has been stored.
        /// </summary>
        public SkillKind GetSkillKind(int index)
        {
            var skill = _heroData.GetHeroSkill(index);
            return skill?.Kind ?? SkillKind.Active;
        }

        public CharacterPassive GetPassive()
        {
            return _heroData == null ? null : _heroData.GetPassive();
        }

        /// <summary>
        /// Stores the HeroData and fills every stat field except duration. The slow, stun and later
        /// getters need a hero already set on it.
        /// </summary>
        public void GetHeroData(HeroData _hero)
        {
            _heroData = _hero;
            damage = _heroData.GetHeroDamage();
            atkRate = _heroData.GetHeroAtkRate();
            crit = _heroData.GetHeroCrit();
            CritRate = _heroData.GetHeroCritRate();
            blood = _heroData.GetHeroBlood();
            slow = _heroData.GetHeroslow();
            stun = _heroData.GetHeroStun();
            armor = _heroData.GetHeroArmor();
            atkRange = _heroData.GetHeroAtkRange();
            fallBack = _heroData.GetHeroFallback();
            percentEffect = _heroData.GetHeroPercentEffect();
            regain = _heroData.GetHeroRegain();
            timeSlow = _hero.GetHeroTimeSlow();
        }

        /// <summary>
        /// Creates and sets up a HeroData from _hero only when none is stored yet. Example:
        /// damagePercentIncrease 150, level 2 and lvUpDamage 10 give 160, so with hero damage 50
        /// the skill damage is 80.
        /// </summary>
        public void GetDataFromSkill(SkillModel _skill, CharacterModel _hero)
        {
            if (_heroData == null && _hero != null)
            {
                _heroData = new HeroData();
                _heroData.SetHeroModel(_hero);
            }

            damage = (_skill.damagePercentIncrease + (_skill.level - 1) * _skill.lvUpDamage) * _heroData.GetHeroDamage() /
                     100;
            // This bonus is also a percentage of hero damage, added on top of the first term.
            if (_skill.inreaseDamage > 0)
            {
                damage += (_skill.inreaseDamage + (_skill.level - 1) * _skill.lvUpInCreaseDamage) *
                          _heroData.GetHeroDamage() / 100;
            }
            crit = _skill.crit + (_skill.level - 1) * _skill.lvUpCrit;
            slow = _skill.slow + (_skill.level - 1) * _skill.lvUpSlow;
            stun = _skill.stun + (_skill.level - 1) * _skill.lvUpStun;
            fallBack = _skill.fallBack + (_skill.level - 1) * _skill.lvUpFallBack;
            atkRate = _skill.atkRate + (_skill.level - 1) * _skill.lvUpAtkRate;
            // A positive atkRatePercent replaces the level-scaled atkRate outright instead of
            // adding to it.
            if (_skill.atkRatePercent > 0)
            {
                atkRate = _skill.atkRatePercent;
            }

            atkRange = _skill.atkRange + (_skill.level - 1) * _skill.lvUpAtkRange;
            // Fixed at 100 for skill snapshots, and timeSlow below simply mirrors the duration.
            percentEffect = 100;
            duration = _skill.duaration + (_skill.level - 1) * _skill.lvUpDuaration;
            timeSlow = duration;
        }

        /// <summary>
        /// Every field here is added except atkRate, which is treated as a percentage and
        /// multiplied: atkRate 2 with another atkRate of 50 becomes 3. CritRate, percentEffect and
        /// duration are left untouched.
        /// </summary>
        public void AdditionFromOther(HeroDataModel _other)
        {
            damage += _other.damage;
            atkRate *= 1 + (_other.atkRate / 100);
            crit += _other.crit;
            blood += _other.blood;
            slow += _other.slow;
            stun += _other.stun;
            armor += _other.armor;
            atkRange += _other.atkRange;
            fallBack += _other.fallBack;
            regain += _other.regain;
            timeSlow += _other.timeSlow;
        }

        public void ReduceFromOther(HeroDataModel _other)
        {
            damage -= _other.damage;
            // Divides by the same factor that AdditionFromOther multiplies by, so 3 with 50
            // returns to 2.
            atkRate /= 1 + _other.atkRate / 100;
            crit -= _other.crit;
            blood -= _other.blood;
            slow -= _other.slow;
            stun -= _other.stun;
            armor -= _other.armor;
            atkRange -= _other.atkRange;
            fallBack -= _other.fallBack;
            regain -= _other.regain;
            timeSlow -= _other.timeSlow;
        }

        /// <summary>
        /// Needs a stored HeroData, because it passes along that data's current hero.
        /// </summary>
        public void AddBulfFromSkill(SkillModel skillBulf)
        {
            var heroDataBulf = new HeroDataModel();
            heroDataBulf.GetDataFromSkill(skillBulf, _heroData.GetCurHero());
            AdditionFromOther(heroDataBulf);
        }

        /// <summary>
        /// Rebuilds the buff from the skill and subtracts it, so it matches the earlier add only if
        /// the skill level and hero damage have not changed in between.
        /// </summary>
        public void RemoveBulfSkillActive(SkillModel skillBulf)
        {
            var heroDataBulf = new HeroDataModel();
            heroDataBulf.GetDataFromSkill(skillBulf, _heroData.GetCurHero());
            ReduceFromOther(heroDataBulf);
        }
    }
}

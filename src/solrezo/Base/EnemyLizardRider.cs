/*
 * Enemy variant that can dodge, with a _dodgePercent chance, and computes its own hit damage
 * instead of using the base handlers. Each entry point plays the hit sound, rolls dodge, and
 * lowers damage by the global debuff. It then divides damage by (1 + 0.005 × armor), with armor
 * raised by EnemyArmor buffs, and removes the shield fraction. The two AttachByHero overloads also
 * update the health bar and may slow, stun or push back the enemy on a hit it survives. TakeDamage
 * instead records burn debuffs and passes the result to DecreaseHP.
 */
using System.Collections.Generic;
using solrezo;
using solrezo.BaseController;
using Solrezo.Character;
using solrezo.Character;
using solrezo.DataManager;
using Solrezo.DK.BuffDebuff;
using solrezo.enemy;
using solrezo.model;
using UnityEngine;
using  Solrezo.Base;

namespace Solrezo.Base
{
    public class EnemyLizardRider : Enemy
    {
        [Header("Lizard Rider")]
        [Range(0, 100f)]
        [SerializeField]
        private float _dodgePercent = 30;

        #region Functions

        /// <summary>
        /// A hit without direction: the crit roll here uses percentEffect, crit is applied after
        /// armor, no damage number is shown except on a dodge, and a kill sends Vector2.up to
        /// EnemyDie.
        /// </summary>
        public override void AttachByHero(HeroDataModel _herodataModel, bool isSkill)
        {
            // Null hero data only logs and returns, before the hit sound plays.
            if (_herodataModel == null)
            {
                MPHelper.DebugLog(string.Format("_skillDataModel = null"));
                return;
            }

            SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.BeingHit, transform, 0.5f);

            // Dodge
            if (MPHelper.RandomPercent(_dodgePercent))
            {
                // A dodged hit ends here with no damage, tint or effects; only the sound has
                // played.
                GamePlayController.GetInstance().ShowTextDamage("Dodge!", false, transform.position);
                return;
            }

            // Damage
            float damage = 0;
            // Tick Crit
            bool isCrit = MPHelper.RandomPercent(_herodataModel.percentEffect / 100);

            // base Damage
            damage = _herodataModel.damage;
            // base Damage Debb
            damage -= damage * EnemyBulf.GetInstance().damageDebuf / 100;
            // armor
            float armor = _curEnemy.armor;
            // Percent buffs scale the running armor total, so list order matters: base 100 with
            // +10 real then +10% gives 121, while the reverse order gives 120. Buffs of other
            // types are skipped.
            for (int i = 0; i < _listBuff.Count; i++)
            {
                if (_listBuff[i].Buff == BuffType.EnemyArmor)
                {
                    if (_listBuff[i].ValueType == BuffValueType.Real)
                    {
                        armor += _listBuff[i].BuffValue;
                    }
                    else if (_listBuff[i].ValueType == BuffValueType.Percent)
                    {
                        armor += (armor * _listBuff[i].BuffValue / 100);
                    }
                }
            }
            // Armor divides damage instead of subtracting from it: armor 100 turns 30 into 20, and
            // armor 0 leaves it unchanged.
            damage = damage / (1 + 0.005f * armor);
            // Crit
            if (isCrit)
            {
                // Crit adds crit percent of the current damage, so crit 50 turns 20 into 30.
                damage += (damage * _herodataModel.crit / 100);
            }

            // The hit tint is applied before the death check, so it runs on a killing hit as well.
            TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyHitColor);
            
            //Take Damage
            blood -= damage - (damage * shield);

            // Blood has just dropped by damage × (1 − shield), so shield 0.25 lets 75% through. At
            // zero or below, the collider, mover and health bar are switched off before EnemyDie,
            // so the body stops colliding and moving.
            if (blood <= 0)
            {
                _collider.enabled = false;
                _moveObj.enabled = false;
                heathObj.SetActive(false);
                EnemyDie(Vector2.up);
            }
            else
            {
                // Bufff Chance
                bool buffChance = MPHelper.RandomPercent(_herodataModel.percentEffect / 100);

                // Face HP
                heathObj.SetActive(true);
                // The bar width is the blood fraction of heathStart: 40 of 100 blood with
                // heathStart 2 gives a width of 0.8.
                float tempHp = ((blood / startBlood) * heathStart);
                if (tempHp < 0)
                {
                    tempHp = 0;
                }
                heathSprite.size = new Vector2(tempHp, heathSprite.size.y);

                // Process more thing
                if (buffChance)
                {
                    // SLOW
                    if (_herodataModel.slow > 0)
                    {
                        // Bosses get a tenth of both slow amount and duration, so a slow of 30 for
                        // 2 s becomes 3 for 0.2 s.
                        if (_curEnemy.enemyType == EnemyType.Boss)
                        {
                            _moveObj.SlowDown(_herodataModel.slow / 10, _herodataModel.timeSlow / 10);
                        }
                        else
                        {
                            _moveObj.SlowDown(_herodataModel.slow, _herodataModel.timeSlow);
                        }
                    }

                    // STUN
                    if (_herodataModel.stun > 0)
                    {
                        EnemyStun(_herodataModel.stun);
                    }
                    
                    // FALLBACK
                    if (!_ignoreFallback && _herodataModel.fallBack > 0)
                    {
                        // Pushback needs both a positive fallBack and an enemy that allows it;
                        // fallBack is passed as a fraction, so 50 becomes 0.5.
                        FalbackWithSpace(_herodataModel.fallBack / 100);
                    }
                }
            }
        }

        /// <summary>
        /// A directional hit: dead enemies are skipped, the damage number is shown, crit is rolled
        /// from CritRate, and TakeDebuff applies the hero's passive on a hit the enemy survives.
        /// </summary>
        public override void AttachByHero(HeroDataModel herodataModel, Vector2 direction, bool isSkill, bool ignoreFallback = false)
        {
            if (enemyStatus == EnemyStatus.Die)
            {
                return;
            }
            SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.BeingHit, transform, 0.5f);

            // The larger component becomes ±2 and the other keeps its ratio, so (1, 0.5) becomes
            // (2, 1) and (−0.2, 0.8) becomes (−0.5, 2). With ignoreFallback the vector is zero.
            // Here the vector is used only by EnemyDie on a kill.
            if (ignoreFallback)
            {
                direction = Vector2.zero;
            }
            else if (Mathf.Abs(direction.x) >= Mathf.Abs(direction.y))
            {
                direction.y = direction.y * 2 / Mathf.Abs(direction.x);
                if (direction.x < 0)
                {
                    direction.x = -2;
                }
                else
                {
                    direction.x = 2;
                }
            }
            else
            {
                direction.x = direction.x * 2 / Mathf.Abs(direction.y);
                if (direction.y < 0)
                {
                    direction.y = -2;
                }
                else
                {
                    direction.y = 2;
                }
            }
            // Null data returns after the hit sound has already played.
            if (herodataModel == null)
            {
                MPHelper.DebugLog(string.Format("_skillDataModel = null"));
                return;
            }

            // A dodge ends the hit with only the sound and the Dodge text.
            if (MPHelper.GetDecision(_dodgePercent))
            {
                GamePlayController.GetInstance().ShowTextDamage("Dodge!", false, transform.position);
                return;
            }

            float damage = 0;
            float totalDamage = 0;

            // Tick Crit
            bool isCrit = MPHelper.GetDecision(herodataModel.CritRate / 100);

            // base Damage
            damage = herodataModel.damage;
            // base Damage Debb
            damage -= damage * EnemyBulf.GetInstance().damageDebuf / 100;
            // Crit
            if (isCrit)
            {
                // Crit is applied before armor here and after it in the other overload; both steps
                // are multiplications, so the result is the same.
                damage += (damage * herodataModel.crit / 100);
            }

            float armor = _curEnemy.armor;
            for (int i = 0; i < _listBuff.Count; i++)
            {
                if (_listBuff[i].Buff == BuffType.EnemyArmor)
                {
                    if (_listBuff[i].ValueType == BuffValueType.Real)
                    {
                        armor += _listBuff[i].BuffValue;
                    }
                    else if (_listBuff[i].ValueType == BuffValueType.Percent)
                    {
                        armor += (armor * _listBuff[i].BuffValue / 100);
                    }
                }
            }

            damage = damage / (1 + 0.005f * armor);
            
            //GetDamage component to show DamageArmor/shield
            totalDamage = damage - (damage * shield);
            
            blood -= totalDamage;
            
            // The shown number is cut to an int, so 19.8 shows as 19.
            GamePlayController.GetInstance().ShowTextDamage((int)totalDamage, isCrit, transform.position);
            
            if (blood <= 0)
            {
                // On a kill, the default tint replaces the hit tint.
                TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyDefaultColor);
                _collider.enabled = false;
                _moveObj.enabled = false;
                heathObj.SetActive(false);
                EnemyDie(direction);
            }
            else
            {
                TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyHitColor);
                // Bufff Chance
                bool buffChance = MPHelper.RandomPercent(herodataModel.percentEffect / 100);

                // Face HP
                heathObj.SetActive(true);
                float tempHp = ((blood / startBlood) * heathStart);
                if (tempHp < 0)
                {
                    tempHp = 0;
                }
                heathSprite.size = new Vector2(tempHp, heathSprite.size.y);

                // TakeDebuff receives the damage after armor and shield, and only when the enemy
                // survives.
                TakeDebuff(herodataModel.GetPassive(), totalDamage);
                // Process more thing
                if (buffChance)
                {
                    // SLOW
                    if (herodataModel.slow > 0)
                    {
                        if (_curEnemy.enemyType == EnemyType.Boss)
                        {
                            _moveObj.SlowDown(herodataModel.slow / 10, herodataModel.timeSlow / 10);
                        }
                        else
                        {
                            _moveObj.SlowDown(herodataModel.slow, herodataModel.timeSlow);
                        }
                    }

                    // STUN
                    if (herodataModel.stun > 0)
                    {
                        EnemyStun(herodataModel.stun);
                    }

                    // FALLBACK
                    if (!_ignoreFallback)
                    {
                        // Here the pushback call runs whenever the enemy allows fallback, with
                        // fallBack / 100 as the amount.
                        FalbackWithSpace(herodataModel.fallBack / 100);
                    }
                }
            }
        }

        /// <summary>
        /// Damage from a passive, without the hero data model. It is scaled by
        /// BaseHeroDamagePercent, then reduced by the debuff, armor and shield. If the passive
        /// burns, it is recorded as burn, and it is finally passed to DecreaseHP unless dodged.
        /// </summary>
        public override void TakeDamage(DamageType dmgType, float damage, Vector2 direction,CharacterPassive characterPassive, string fromStr = "No Info")
        {
            if (enemyStatus == EnemyStatus.Die)
            {
                return;
            }

            SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.BeingHit, transform, 0.5f);

            // Scaled as a percent first: 50 damage at 80 gives 40.
            damage = damage * characterPassive.BaseHeroDamagePercent / 100;
            
            // EnemyDebuf
            damage -= damage * EnemyBulf.GetInstance().damageDebuf / 100;
            float armor = _curEnemy.armor;
            for (int i = 0; i < _listBuff.Count; i++)
            {
                if (_listBuff[i].Buff == BuffType.EnemyArmor)
                {
                    if (_listBuff[i].ValueType == BuffValueType.Real)
                    {
                        armor += _listBuff[i].BuffValue;
                    }
                    else if (_listBuff[i].ValueType == BuffValueType.Percent)
                    {
                        armor += (armor * _listBuff[i].BuffValue / 100);
                    }
                }
            }

            damage = damage / (1 + 0.005f * armor);
            
            //GetDamage component to show DamageArmor/shield
            var totalDamage = damage - (damage * shield);
            
            // The debuff list is created on first use if it is still null.
            if (_listDebuff == null)
            {
                _listDebuff = new List<Debuff>();
            }
            switch (characterPassive.AdditionEffect.Type)
            {
                case AdditionAttackEffect.None:
                    // A passive with no added effect adds nothing and deals the plain damage below.
                    break;
                case AdditionAttackEffect.Burn:
                    // Only one burn entry is kept. A new burn overwrites the existing entry's
                    // damage per second and duration and restarts its timer instead of stacking;
                    // the damage per second is this hit's total damage.
                    var temp = _listDebuff.Find(d => (d.DebuffType == Debuff.Type.Burn));
                    if (temp != null)
                    {
                        //update
                        temp.Done = false;
                        temp.TempTimeCounter = 0f;
                        temp.DebuffType = Debuff.Type.Burn;
                        temp.DamagePerSecond = totalDamage;
                        temp.Duration = characterPassive.AdditionEffect.AValue1;
                    }
                    else
                    {
                        //new
                        Debuff debuff = new Debuff
                        {
                            DebuffType = Debuff.Type.Burn,
                            DamagePerSecond = totalDamage,
                            Duration = characterPassive.AdditionEffect.AValue1,
                            Done = false
                        };
                        _listDebuff.Add(debuff);
                    }
                    break;
                case AdditionAttackEffect.Lighting:
                    // The damage itself is applied later through DecreaseHP; this case only shows
                    // the number.
                    GamePlayController.GetInstance().ShowTextDamage((int)totalDamage, false, transform.position);
                    break;
                case AdditionAttackEffect.Poison:
                    GamePlayController.GetInstance().ShowTextDamage((int)totalDamage, false, transform.position);
                    break;
                case AdditionAttackEffect.Critical:
                case AdditionAttackEffect.Fallback:
                case AdditionAttackEffect.DamageByPercent:
                case AdditionAttackEffect.AdditionDamage:
                    break;
                default:
                    // Any value not listed above throws, so each new AdditionAttackEffect needs
                    // its own case here.
                    throw new System.ArgumentOutOfRangeException();
            }

            //Dodge
            if (MPHelper.RandomPercent(_dodgePercent))
            {
                // The dodge roll comes after the effect switch, so the burn record and any number
                // shown above stay even when the hit is dodged.
                GamePlayController.GetInstance().ShowTextDamage("Dodge!", false, transform.position);
                return;
            }
            
            // DecreaseHP receives the shield-reduced amount along with the effect type.
            DecreaseHP(totalDamage, direction, characterPassive.AdditionEffect.Type);
        }
        #endregion
    }
}

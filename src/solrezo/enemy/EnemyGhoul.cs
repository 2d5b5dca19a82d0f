/*
 * Applies a hero's hit to a ghoul enemy, with one overload for plain hits and one for hits that
 * also carry a knockback direction. Both overloads take the hero's damage, cut it by the global
 * damage debuff, divide it by buff-adjusted armor and by shield, and may add a critical bonus.
 * They then either start the death sequence or update the health bar and roll for slow, stun and
 * knockback effects. When isSkill is true and _ignoreSkillDamage is set, the damage step is
 * skipped entirely. The two overloads differ in the order of crit and armor, in which stat the
 * crit roll uses, and in when the death check runs.
 */
using UnityEngine;
using PathologicalGames;
using UnityEngine.U2D;
using Solrezo.Character;
using Random = UnityEngine.Random;
using solrezo.Character;

namespace solrezo.enemy
{
    public class EnemyGhoul : Enemy
    {
        [Header("Others")]
        [SerializeField] protected bool _ignoreSkillDamage = false;

        /// <summary>
        /// Rolls the crit chance from percentEffect, not from a crit-rate stat, and applies armor
        /// before the crit bonus. It shows no floating damage text. The death check runs even when
        /// the damage step was skipped, so an enemy already at zero blood still dies here.
        /// </summary>
        public override void AttachByHero(HeroDataModel _herodataModel, bool isSkill)
        {
            if (_herodataModel != null)
            {
                SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.BeingHit, this.transform, .5f);
                float damage = 0;
                bool IsCrit = false;
                if (!isSkill || !_ignoreSkillDamage)
                {
                    IsCrit = MPHelper.RandomPercent(_herodataModel.percentEffect * .01f);

                    damage = _herodataModel.damage;

                    // damageDebuf is a percentage; at 20, a 100-damage hit drops to 80.
                    damage -= damage * EnemyBulf.GetInstance().damageDebuf / 100;
                    float amror = _curEnemy.armor;
                    // Constant ReduceArmor buffs add their value, and Percent buffs scale the
                    // running total, so list order matters. From armor 100, a constant -20
                    // followed by a percent -50 gives 40, while the reverse order gives 30.
                    for (int i = 0; i < _listBuff.Count; i++)
                    {
                        if(_listBuff[i].Buff == Solrezo.Base.BuffType.ReduceArmor)
                        {
                            if(_listBuff[i].ValueType == Solrezo.Base.BuffValueType.Constant)
                            {
                                amror += _listBuff[i].BuffValue;
                            }
                            else if (_listBuff[i].ValueType == Solrezo.Base.BuffValueType.Percent)
                            {
                                amror += amror * _listBuff[i].BuffValue / 100f;
                            }
                        }
                    }
                    // Armor divides rather than subtracts. At armor 100 the divisor is 1.5, so 150
                    // damage becomes 100.
                    damage /= (1 + .005f * amror);
                    if (IsCrit)
                    {
                        float realCriDmg = damage * _herodataModel.crit / 100;
                        damage += realCriDmg;

                        System.Object instance = Instantiate(DataManager.PrefabsInGame.GetInstance().GetPrefabCrit(), this.transform.position, Quaternion.identity);
                        Destroy(instance as GameObject, 1.0f);
                    }
                    TakeHitTintColor(BaseController.GamePlayController.GetInstance()._colorSettings.EnemyHitColor);

                    // shield is treated as a fraction of damage blocked. With shield 0.25, 100
                    // damage removes 75 blood.
                    blood -= damage - (damage * shield);
                }

                if (blood <= 0)
                {

                    _collider.enabled = false;
                    _moveObj.enabled = false;
                    heathObj.SetActive(false);
                    EnemyDie(Vector2.up);
                }
                else
                {
                    // A single effect roll, separate from the crit roll, gates slow, stun and
                    // knockback together. Each of them still needs its own stat to be above zero.
                    bool IsEffect = MPHelper.RandomPercent(_herodataModel.percentEffect * .01f);
                    heathObj.SetActive(true);
                    // Bar width scales with remaining health and is clamped at zero, so overkill
                    // damage cannot turn the width negative.
                    float size = ((blood / startBlood) * heathStart);
                    if (size < 0)
                        size = 0;

                    heathSprite.size = new Vector2(size, heathSprite.size.y);

                    if (IsEffect)
                    {
                        if (_herodataModel.slow > 0)
                        {
                            _moveObj.SlowDown(_herodataModel.slow, _herodataModel.timeSlow);
                        }
                        if (_herodataModel.stun > 0)
                        {
                            EnemyStun(_herodataModel.stun);
                        }
                        if (!_ignoreFallback && _herodataModel.fallBack > 0)
                        {
                            FalbackWithSpace(_herodataModel.fallBack / 100f);
                        }
                    }
                }
            }
            else
            {
                MPHelper.DebugLog(string.Format("_skillDataModel = null"));
            }

        }
        /// <summary>
        /// Does nothing once the enemy is dead, which keeps a second hit from restarting the death
        /// sequence. Here the crit roll uses CritRate, and the crit bonus is added before armor is
        /// applied. This overload also shows damage text and applies the hero's passive through
        /// TakeDebuff. Its death check sits inside the damage branch, so a skipped skill hit never
        /// kills.
        /// </summary>
        public override void AttachByHero(HeroDataModel herodataModel, Vector2 direction, bool isSkill,bool ignoreFallback = false)
        {
            if (enemyStatus != EnemyStatus.Die)
            {
                SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.BeingHit, this.transform, .5f);
                // The direction passed on to EnemyDie is reshaped here. ignoreFallback clears it,
                // and otherwise it is rescaled so the dominant axis becomes ±2.
                if (ignoreFallback)
                {
                    direction = Vector2.zero;
                }
                else
                {
                    // The other axis keeps its ratio to the dominant one. For example, (3, 1)
                    // becomes (2, 0.667), and (-1, 4) becomes (-0.5, 2).
                    if (Mathf.Abs(direction.x) >= Mathf.Abs(direction.y))
                    {
                        direction.y = direction.y * 2 / (Mathf.Abs(direction.x));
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
                        direction.x = direction.x * 2 / (Mathf.Abs(direction.y));
                        if (direction.y < 0)
                        {
                            direction.y = -2;
                        }
                        else
                        {
                            direction.y = 2;
                        }
                    }
                }
                if (herodataModel != null)
                {

                    float damage = 0;
                    float damge_real = 0;
                    if (!isSkill || !_ignoreSkillDamage)
                    {
                        bool IsCrit = MPHelper.RandomPercent((float)herodataModel.CritRate * .01f);
                        damage = (herodataModel.damage);
                        damage -= damage * EnemyBulf.GetInstance().damageDebuf / 100;
                        if (IsCrit)
                        {
                            float realCritDmg = damage * herodataModel.crit / 100;
                            damage += realCritDmg;
                            Object instance = Instantiate(DataManager.PrefabsInGame.GetInstance().GetPrefabCrit(), this.transform.position, Quaternion.identity);
                            Destroy(instance as GameObject, 1.0f);
                        }
                        float amror = _curEnemy.armor;
                        for (int i = 0; i < _listBuff.Count; i++)
                        {
                            if (_listBuff[i].Buff == Solrezo.Base.BuffType.ReduceArmor)
                            {
                                if (_listBuff[i].ValueType == Solrezo.Base.BuffValueType.Constant)
                                {
                                    amror += _listBuff[i].BuffValue;
                                }
                                else if (_listBuff[i].ValueType == Solrezo.Base.BuffValueType.Percent)
                                {
                                    amror += amror * _listBuff[i].BuffValue / 100f;
                                }
                            }
                        }
                        damage /= (1 + .005f * amror);
                        // The shield-reduced value is kept in its own variable because it feeds
                        // three later steps: the blood change, the integer damage text and
                        // TakeDebuff.
                        damge_real = (damage - (damage * shield));
                        this.blood -= (damge_real);
                        BaseController.GamePlayController.GetInstance().ShowTextDamage((int)(damge_real), IsCrit, this.transform.position);
                        if (blood <= 0)
                        {
                            // Resets the tint to the default color before dying, so the corpse
                            // does not keep the hit color.
                            TakeHitTintColor(BaseController.GamePlayController.GetInstance()._colorSettings.EnemyDefaultColor);
                            _collider.enabled = false;
                            _moveObj.enabled = false;
                            heathObj.SetActive(false);
                            EnemyDie(direction);

                        }
                        else
                        {
                            TakeHitTintColor(BaseController.GamePlayController.GetInstance()._colorSettings.EnemyHitColor);
                            bool IsEffect = MPHelper.RandomPercent(herodataModel.percentEffect * .01f);
                            heathObj.SetActive(true);
                            float size = ((blood / startBlood) * heathStart);
                            if (size < 0)
                                size = 0;
                            heathSprite.size = new Vector2(size, heathSprite.size.y);
                            TakeDebuff(herodataModel.GetPassive(), damge_real);


                            if (IsEffect)
                            {

                                if (herodataModel.slow > 0)
                                {
                                    _moveObj.SlowDown(herodataModel.slow, herodataModel.timeSlow);
                                }
                                if (herodataModel.stun > 0)
                                {
                                    EnemyStun(herodataModel.stun);
                                }
                                // Unlike the first overload, this branch does not check fallBack >
                                // 0, so it calls FalbackWithSpace even when the value is zero.
                                if (!_ignoreFallback)
                                {
                                    FalbackWithSpace(herodataModel.fallBack / 100f);
                                }


                            }
                        }
                    }
                }
                else
                {
                    MPHelper.DebugLog(string.Format("_skillDataModel = null"));
                }
            }
        }


    }
}

/*
 * Gives an enemy a one-time invulnerable phase when a hit lands while it is at or below half
 * health. Both hit overloads reduce hero damage by the shared damage debuff and by armor. They
 * then either absorb the hit, during the phase or on entering it, or subtract it and update the
 * health bar, then handle death or roll for slow, stun and knockback. DoImortal owns the phase
 * flag and tint; the counter it raises blocks a second trigger until ResetFromPool clears it.
 */
using System.Collections;
using System.Collections.Generic;
using solrezo.BaseController;
using solrezo.Character;
using UnityEngine;

namespace solrezo.enemy
{
    public class EnemyGargoyle : Enemy
    {
        /// <summary>
        /// Seconds the gargoyle ignores all damage once the phase starts.
        /// </summary>
        [SerializeField]
        private float _immortalDuration = 3;
               
        private bool _ActiveImortal = false;
        /// <summary>
        /// Times the phase has started since the last pool reset; any value above zero blocks a new
        /// one.
        /// </summary>
        private int _ActiveImortalCount = 0;
        

        public override void AttachByHero(HeroDataModel _herodataModel, bool isSkill)
        {
            if (_herodataModel == null)
            {
                MPHelper.DebugLog(string.Format("_skillDataModel = null"));
                return;
            }

            SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.BeingHit, this.transform, 0.5f);
            float damage = 0;
            // This overload rolls crit with percentEffect, the same chance it uses later for
            // debuffs.
            bool isCtr = MPHelper.RandomPercent(_herodataModel.percentEffect / 100f);

            damage = _herodataModel.damage;
            // damageDebuf is a percent: 100 damage with a debuff of 50 leaves 50.
            damage -= damage * EnemyBulf.GetInstance().damageDebuf / 100f;

            float armor = _curEnemy.armor;
            int i;
            // Flat armor buffs add and percent buffs scale the running total, so list order
            // changes the result; 50 armor with +10 then +20% gives 72.
            for (i = 0; i < _listBuff.Count; i++)
            {
                if (_listBuff[i].Buff == Solrezo.Base.BuffType.Armor)
                    if (_listBuff[i].ValueType == Solrezo.Base.BuffValueType.PlusNumber)
                        armor += _listBuff[i].BuffValue;
                    else if (_listBuff[i].ValueType == Solrezo.Base.BuffValueType.Percent)
                        armor += armor * _listBuff[i].BuffValue / 100f;
                
            }
            // Armor divides damage by 1 + 0.005 per point; 100 armor divides by 1.5, so 50 becomes
            // about 33.
            damage /= (1 + 0.005f * armor);

            if (isCtr)
                damage += damage * _herodataModel.crit / 100;
            
            // While the phase runs, every hit is absorbed with only a text popup.
            if (_ActiveImortal)
            {
                GamePlayController.GetInstance().ShowTextDamage("Undying Rage!", false, this.transform.position);
                
                return;
            }
                

            // Triggers when health is at or below half, this hit would not kill (compared before
            // shield) and the phase has not run since the last reset; the triggering hit is
            // absorbed too. For example startBlood 1000, blood 400 and damage 50 start the phase.
            if (this.blood <= this.startBlood / 2f && this.blood > damage && _ActiveImortalCount <= 0)
            {
                GamePlayController.GetInstance().ShowTextDamage("Undying Rage!", false, this.transform.position);
                StartCoroutine(DoImortal(_immortalDuration));
                return;
            }
            else
            {
                TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyHitColor);
                // shield is a fraction: damage 50 with shield 0.2 removes 40, while the popup
                // shows the unshielded 50.
                this.blood -= damage - damage * shield;
                GamePlayController.GetInstance().ShowTextDamage((int) damage, isCtr, this.transform.position);
            }


            if (this.blood <= 0)
            {
                this._collider.enabled = false;
                this._moveObj.enabled = false;
                this.heathObj.SetActive(false);
                EnemyDie(Vector2.up);
            }
            else
            {
                bool isDebuff = MPHelper.RandomPercent(_herodataModel.percentEffect / 100f);

                this.heathObj.SetActive(true);

                // Bar width follows remaining health; blood 300 of 1000 with heathStart 2 gives
                // 0.6.
                float xscale = this.blood / this.startBlood * this.heathStart;
                if (xscale < 0)
                    xscale = 0;

                this.heathSprite.size = new Vector2(xscale, this.heathSprite.size.y);
                // Slow, stun and knockback all depend on one percentEffect roll.
                if (!isDebuff)
                    return;

                if (_herodataModel.slow > 0)
                {
                    this._moveObj.SlowDown(_herodataModel.slow, _herodataModel.timeSlow);
                }

                if (_herodataModel.stun > 0)
                {
                    this.EnemyStun(_herodataModel.stun);
                }

                if(!_ignoreFallback)
                {
                    if (_herodataModel.fallBack > 0)
                    {
                        this.FalbackWithSpace(_herodataModel.fallBack / 100f);
                    }
                }
                
            }
        }

        /// <summary>
        /// This overload also takes a hit direction: crit uses CritRate, the direction is rescaled
        /// for the death push, and passive debuffs apply on every surviving hit.
        /// </summary>
        public override void AttachByHero(HeroDataModel herodataModel, Vector2 direction, bool isSkill,
            bool ignoreFallback = false)
        {
            if (enemyStatus == EnemyStatus.Die)
                return;
            SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.BeingHit, this.transform, 0.5f);
            // The parameter only zeroes the death direction; knockback further down still depends
            // on the _ignoreFallback field.
            if (ignoreFallback)
            {
                direction = Vector2.zero;
            }
            else
            {
                //Change Direction
                if (Mathf.Abs(direction.x) >= Mathf.Abs(direction.y))
                {
                    // Scales the vector so the larger axis has magnitude 2; (3, -1) becomes (2,
                    // -0.67) and (1, 4) becomes (0.5, 2).
                    direction.y = direction.y * 2 / Mathf.Abs(direction.x);
                    if (direction.x < 0)
                        direction.x = -2;
                    else
                        direction.x = 2;
                }
                else
                {
                    direction.x = direction.x * 2 / Mathf.Abs(direction.y);
                    if (direction.y < 0)
                        direction.y = -2;
                    else
                        direction.y = 2;
                }
            }

            if (herodataModel == null)
            {
                MPHelper.DebugLog(string.Format("_skillDataModel = null"));
                return;
            }

            float damage = 0;
            float damageChange = 0f;
            bool isCtr = MPHelper.RandomPercent(herodataModel.CritRate / 100f);

            damage = herodataModel.damage;
            damage -= damage * EnemyBulf.GetInstance().damageDebuf / 100f;
            // Here crit is applied before armor and in the other overload after it; both steps are
            // multiplications, so the result is the same.
            if (isCtr)
                damage += damage * herodataModel.crit / 100;
   

            float armor = _curEnemy.armor;
            int i;
            for (i = 0; i < _listBuff.Count; i++)
            {
                if (_listBuff[i].Buff == Solrezo.Base.BuffType.Armor)
                    if (_listBuff[i].ValueType == Solrezo.Base.BuffValueType.PlusNumber)
                        armor += _listBuff[i].BuffValue;
                    else if (_listBuff[i].ValueType == Solrezo.Base.BuffValueType.Percent)
                        armor += armor * _listBuff[i].BuffValue / 100f;
                
            }
            damage /= (1 + 0.005f * armor);
            
            // damageChange is the amount after shield and is what gets subtracted, shown and
            // passed to TakeDebuff, while the phase check compares the damage before shield.
            damageChange = damage - damage * shield;

            if (_ActiveImortal)
            {
                GamePlayController.GetInstance().ShowTextDamage("Undying Rage!", false, this.transform.position);
                
                return;
            }
                

            
            if (this.blood <= this.startBlood / 2f && this.blood > damage && _ActiveImortalCount <= 0)
            {
                GamePlayController.GetInstance().ShowTextDamage("Undying Rage!", false, this.transform.position);
                StartCoroutine(DoImortal(_immortalDuration));
                return;
            }
            else
            {
                this.blood -= damageChange;
                GamePlayController.GetInstance().ShowTextDamage((int) damageChange, isCtr, this.transform.position);
            }

            if (this.blood <= 0)
            {
                // A killing blow sets the default tint instead of the hit tint.
                this.TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyDefaultColor);
                this._collider.enabled = false;
                this._moveObj.enabled = false;
                this.heathObj.SetActive(false);
                EnemyDie(direction);
            }
            else
            {
                TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyHitColor);
                bool isDebuff = MPHelper.RandomPercent(herodataModel.percentEffect / 100f);

                this.heathObj.SetActive(true);

                float xscale = this.blood / this.startBlood * this.heathStart;
                if (xscale < 0)
                    xscale = 0;

                this.heathSprite.size = new Vector2(xscale, this.heathSprite.size.y);

                // Passive effects run on every surviving hit, independent of the debuff roll.
                TakeDebuff(herodataModel.GetPassive(), damageChange);

                if (!isDebuff)
                    return;

                if (herodataModel.slow > 0)
                {
                    this._moveObj.SlowDown(herodataModel.slow, herodataModel.timeSlow);
                }

                if (herodataModel.stun > 0)
                {
                    this.EnemyStun(herodataModel.stun);
                }

                // Unlike the other overload there is no fallBack > 0 check, so zero is passed
                // through.
                if (!_ignoreFallback)
                    this.FalbackWithSpace(herodataModel.fallBack / 100f);
            }
        }

        IEnumerator DoImortal(float duration)
        {
            // The count rises at the start, so the trigger check blocks a second phase at once.
            _ActiveImortalCount++;
            _ActiveImortal = true;
            // The tint shader's _Black colour is set to the immortal colour for the phase and back
            // to the default afterwards; the tint shader itself stays in place.
            _meshRenderer.material.shader = GamePlayController.GetInstance().EnemyTintShader;
            _meshRenderer.material.SetColor("_Black", GamePlayController.GetInstance()._colorSettings.EnemyImmortalColor);
            yield return new WaitForSeconds(duration);
            _meshRenderer.material.SetColor("_Black", GamePlayController.GetInstance()._colorSettings.EnemyDefaultColor);
            _ActiveImortal = false;


        }

        /// <summary>
        /// Clears the phase state so a pooled gargoyle can trigger the phase again, and resets the
        /// tint colour after the base reset.
        /// </summary>
        protected override void ResetFromPool()
        {
            StopCoroutine(DoImortal(_immortalDuration));
            _ActiveImortal = false;
            _ActiveImortalCount = 0;
            base.ResetFromPool();
            _meshRenderer.material.SetColor("_Black", GamePlayController.GetInstance()._colorSettings.EnemyDefaultColor);

        }
    
    }
}

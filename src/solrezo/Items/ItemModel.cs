/*
 * Serializable description of one game item: base stats, matching lvUp increments, upgrade costs,
 * type enums, a craft link and three player-owned fields. The stat getters compute a linear value
 * for a level, base + (level - 1) * increment, with the level capped at maxLevelUpgrade. Level 1
 * returns the base. There is no lower bound, so level 0 returns the base minus one increment.
 * CopyFromOther copies every field from another instance.
 */
using System;
using solrezo.DataManager;
using UnityEngine;



namespace solrezo.Items
{
    [Serializable]
    public class ItemModel
    {
        public string name;
        public string description;
        public int itemID;
        /// <summary>
        /// Read only by the parameterless GetItemArmorBulf; the other getters take the level as an
        /// argument.
        /// </summary>
        public int level;
        public float damage;
        public float atkRange;
        public float crit;
        public float coolDown;
        public float manaUsed;
        public float slow;
        public float stun;
        public float fallBack;
        public float slowDuaration;
        public float dpsDamage;
        public float dpsDamageDuration;
        public int lvUpGold;
        public int lvUpGem;
        
        /// <summary>
        /// Upper cap for every stat getter. With the default 0, any positive level is clamped to 0
        /// and yields the base minus one increment.
        /// </summary>
        public int maxLevelUpgrade;
        public int itemRate;
        public GameItemsType gameItemType;
        
        
        public float atkRate;
        public float armorBulf;
        public float inreaseDamage;
        public float atkRateBulf;
        public float bloodBulf;
        public float regainBulf;
        public float critBufPecent;
        
        
        /// <summary>
        /// Per-level increments paired with the base stats above; a getter adds (level - 1) copies
        /// of its increment.
        /// </summary>
        public float lvUpInCreaseDamage;
        public float lvUpCoolDown;
        public float lvUpArmorBulf;
        public float lvUpBloodBulf;
        public float lvUpRegainBulf;
        public float lvUpCritBufPecent;

        public float armorBulfPecent;
        public float lvUpArmorBulfPecent;
        
        public float bloodBulfPecent;
        public float lvUpBloodBulfPecent;
        
        public float atkRateBulfPecent;
        public float lvUpAtkRateBulfPecent;

        public float lvUpDamage;
        public float lvUpAtkRange;
        public float lvUpAtkRate;
        public float lvUpCrit;
        public float lvUpManaUsed;
        public float lvUpSlow;
        public float lvUpStun;
        public float lvUpFallBack;
        public float lvUpDpsDamage;
        public float lvUpDuaration;
        public float lvUpDpsDuration;
        public float lvUpSlowDuration;
        public float lvUpAtkRateBulf;
        public string spritePath;
        public ItemType itemType;
        public CharacterType characterType;
        public ItemPassiveType itemPassiveType;
        
        public int craftID;
        
        // player data
        public int numb;
        public int equip;
        public int counterID;
        // end player data

        public void CopyFromOther(ItemModel other)
        {
            // Every member is copied, and all are values or strings, so the two instances share no
            // mutable state afterwards. Any new field must be added here or copies will drop it.
            name = other.name;
            description = other.description;
            itemID = other.itemID;
            level = other.level;
            damage = other.damage;
            atkRange = other.atkRange;
            crit = other.crit;
            coolDown = other.coolDown;
            manaUsed = other.manaUsed;
            slow = other.slow;
            stun = other.stun;
            fallBack = other.fallBack;
            slowDuaration = other.slowDuaration;
            dpsDamage = other.dpsDamage;
            dpsDamageDuration = other.dpsDamageDuration;
            lvUpGold = other.lvUpGold;
            lvUpGem = other.lvUpGem;
            maxLevelUpgrade = other.maxLevelUpgrade;
            itemRate = other.itemRate;
            gameItemType = other.gameItemType;
            atkRate = other.atkRate;
            armorBulf = other.armorBulf;
            inreaseDamage = other.inreaseDamage;
            atkRateBulf = other.atkRateBulf;
            bloodBulf = other.bloodBulf;
            regainBulf = other.regainBulf;
            critBufPecent = other.critBufPecent;
            lvUpInCreaseDamage = other.lvUpInCreaseDamage;
            lvUpCoolDown = other.lvUpCoolDown;
            lvUpArmorBulf = other.lvUpArmorBulf;
            lvUpBloodBulf = other.lvUpBloodBulf;
            lvUpRegainBulf = other.lvUpRegainBulf;
            lvUpCritBufPecent = other.lvUpCritBufPecent;
            
            armorBulfPecent = other.armorBulfPecent;
            lvUpArmorBulfPecent = other.lvUpArmorBulfPecent;
            bloodBulfPecent = other.bloodBulfPecent;
            lvUpBloodBulfPecent = other.lvUpBloodBulfPecent;
            atkRateBulfPecent = other.atkRateBulfPecent;
            lvUpAtkRateBulfPecent = other.lvUpAtkRateBulfPecent;
            
            lvUpDamage = other.lvUpDamage;
            lvUpAtkRange = other.lvUpAtkRange;
            lvUpAtkRate = other.lvUpAtkRate;
            lvUpCrit = other.lvUpCrit;
            lvUpManaUsed = other.lvUpManaUsed;
            lvUpSlow = other.lvUpSlow;
            lvUpStun = other.lvUpStun;
            lvUpFallBack = other.lvUpFallBack;
            lvUpDpsDamage = other.lvUpDpsDamage;
            lvUpDuaration = other.lvUpDuaration;
            lvUpDpsDuration = other.lvUpDpsDuration;
            lvUpSlowDuration = other.lvUpSlowDuration;
            lvUpAtkRateBulf = other.lvUpAtkRateBulf;
            spritePath = other.spritePath;
            itemType = other.itemType;
            characterType = other.characterType;
            itemPassiveType = other.itemPassiveType;
            craftID = other.craftID;
            numb = other.numb;
            equip = other.equip;
            counterID = other.counterID;
        }

        /// <summary>
        /// Example: damage 10, lvUpDamage 2, maxLevelUpgrade 5. Level 3 gives 10 + 2 * 2 = 14, and
        /// level 8 is clamped to 5, giving 18.
        /// </summary>
        public float GetItemDamage(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.damage + (_levelItem - 1) * this.lvUpDamage;
        }

        /// <summary>
        /// Uses inreaseDamage and lvUpInCreaseDamage under the same clamp and linear rule.
        /// </summary>
        public float GetItemDamagePecentBulf(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.inreaseDamage + (_levelItem - 1) * this.lvUpInCreaseDamage;
        }

        /// <summary>
        /// Example: atkRate 1, lvUpAtkRate 0.1. Level 4 gives 1.3, and level 0 gives 0.9 because
        /// only the top is clamped.
        /// </summary>
        public float GetItemAtkRate(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.atkRate + (_levelItem - 1) * this.lvUpAtkRate;
        }

        /// <summary>
        /// Uses atkRateBulfPecent and lvUpAtkRateBulfPecent.
        /// </summary>
        public float GetItemAtkRatePecentBulf(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.atkRateBulfPecent + (_levelItem - 1) * this.lvUpAtkRateBulfPecent;
        }

        /// <summary>
        /// Takes the level as an argument, unlike the overload below.
        /// </summary>
        public float GetItemArmorBulf(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.armorBulf + (_levelItem - 1) * this.lvUpArmorBulf;
        }
        
        /// <summary>
        /// Uses the item's own level. Example: level 7 with maxLevelUpgrade 5 adds 4 increments,
        /// which matches calling the other overload with level.
        /// </summary>
        public float GetItemArmorBulf()
        {
            if (this.level > this.maxLevelUpgrade)
            {
                return this.armorBulf + (this.maxLevelUpgrade - 1) * this.lvUpArmorBulf;
            }

            return this.armorBulf + (this.level - 1) * this.lvUpArmorBulf;
        }

        /// <summary>
        /// Uses armorBulfPecent and lvUpArmorBulfPecent.
        /// </summary>
        public float GetItemArmorBulfPecent(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.armorBulfPecent + (_levelItem - 1) * this.lvUpArmorBulfPecent;
        }

        /// <summary>
        /// Uses bloodBulf and lvUpBloodBulf.
        /// </summary>
        public float GetItemBloodBulf(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.bloodBulf + (_levelItem - 1) * this.lvUpBloodBulf;
        }

        /// <summary>
        /// Uses bloodBulfPecent and lvUpBloodBulfPecent.
        /// </summary>
        public float GetItemBloodBulfPecent(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.bloodBulfPecent + (_levelItem - 1) * this.lvUpBloodBulfPecent;
        }

        /// <summary>
        /// Uses regainBulf and lvUpRegainBulf.
        /// </summary>
        public float GetItemRegain(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.regainBulf + (_levelItem - 1) * this.lvUpRegainBulf;
        }

        /// <summary>
        /// Uses critBufPecent and lvUpCritBufPecent, not crit.
        /// </summary>
        public float GetItemCritBulf(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.critBufPecent + (_levelItem - 1) * this.lvUpCritBufPecent;
        }

        /// <summary>
        /// Uses crit and lvUpCrit. The percentage variant is GetItemCritBulf.
        /// </summary>
        public float GetItemCrit(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.crit + (_levelItem - 1) * this.lvUpCrit;
        }

        /// <summary>
        /// Uses slow and lvUpSlow. The slow duration fields do not enter the result.
        /// </summary>
        public float GetItemSlow(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.slow + (_levelItem - 1) * this.lvUpSlow;
        }

        /// <summary>
        /// Uses stun and lvUpStun.
        /// </summary>
        public float GetItemStun(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.stun + (_levelItem - 1) * this.lvUpStun;
        }

        /// <summary>
        /// Uses fallBack and lvUpFallBack.
        /// </summary>
        public float GetItemFailBack(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.fallBack + (_levelItem - 1) * this.lvUpFallBack;
        }

        /// <summary>
        /// Uses dpsDamage and lvUpDpsDamage. dpsDamageDuration and its increment do not enter the
        /// result.
        /// </summary>
        public float GetItemDps(int _levelItem)
        {
            if (_levelItem > this.maxLevelUpgrade)
            {
                _levelItem = this.maxLevelUpgrade;
            }
            return this.dpsDamage + (_levelItem - 1) * this.lvUpDpsDamage;
        }
    }
}

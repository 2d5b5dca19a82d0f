/*
 * Builds a hero's combat stats from its base character model plus the items it has equipped. A Set
 * call stores the hero and looks up the player's saved record: support heroes use listAllyHeroesDB
 * keyed by index, and other heroes use listMainHeroesDB keyed by charID. It then loads the weapon,
 * armor and artifact into listItems and marks each one equipped. Each stat getter reads the
 * evolution entry at evolutionLevel - 1 and adds per-level growth times (level - 1). It adds each
 * item's flat bonus and, for several stats, scales the total by the summed item percentages. The
 * getters read whatever hero the last Set call stored.
 */
using System.Collections.Generic;
using System.Linq;
using solrezo.DataManager;
using solrezo.Items;
using Solrezo.Character;

namespace solrezo.Character
{
    public class HeroData
    {
        /// <summary>
        /// Set only when a weapon slot is filled; a later Set call for a hero without a weapon
        /// leaves the previous value in place.
        /// </summary>
        public int weaponID;
        /// <summary>
        /// Cleared only when a saved record is found, so a Set call for a hero with no record keeps
        /// the items loaded earlier.
        /// </summary>
        public List<ItemModel> listItems = new List<ItemModel>();

        /// <summary>
        /// Written by both Set methods and read by every getter below.
        /// </summary>
        private CharacterModel curHero { get; set; }
        /// <summary>
        /// Assigned only on the main-hero path of SetHeroModel.
        /// </summary>
        private MainHeroesDBModel heroDBModel { get; set; }

        public CharacterModel GetCurHero()
        {
            return curHero;
        }

        /// <summary>
        /// Does the same as the support branch of SetHeroModel, but it skips the isSupport test and
        /// always looks the hero up by index in the ally records.
        /// </summary>
        public void SetAlliesHeroModel(CharacterModel _hero)
        {
            curHero = _hero;
            var playerData = GameDataManager.GetInstance().playerData;
            if (playerData.listAllyHeroesDB.ContainsKey(_hero.index))
            {
                var allyDB = playerData.listAllyHeroesDB[_hero.index];
                listItems.Clear();
                // A slot ID above 0 marks a filled slot, and that ID is used directly as the key
                // into listAllItemsDB; 0 or less means the slot is empty.
                if (allyDB.itemWeapon > 0)
                {
                    var weapon = playerData.listAllItemsDB[allyDB.itemWeapon]._itemModel;
                    weapon.equip = 1;
                    listItems.Add(weapon);
                    // The weapon ID comes from the item's own itemID, not from the slot value.
                    weaponID = weapon.itemID;
                }

                if (allyDB.itemArmor > 0)
                {
                    var armorItem = playerData.listAllItemsDB[allyDB.itemArmor]._itemModel;
                    armorItem.equip = 1;
                    listItems.Add(armorItem);
                }

                if (allyDB.itemArtifact > 0)
                {
                    var artifact = playerData.listAllItemsDB[allyDB.itemArtifact]._itemModel;
                    artifact.equip = 1;
                    listItems.Add(artifact);
                }
            }
        }

        public CharacterPassive GetPassive()
        {
            return curHero.Passive;
        }

        /// <summary>
        /// Support heroes are matched by index against ally records, and all other heroes by charID
        /// against main-hero records. The item-loading steps are the same on both paths.
        /// </summary>
        public void SetHeroModel(CharacterModel _hero)
        {
            curHero = _hero;
            var playerData = GameDataManager.GetInstance().playerData;
            if (curHero.isSupport)
            {
                if (playerData.listAllyHeroesDB.ContainsKey(_hero.index))
                {
                    var allyDB = playerData.listAllyHeroesDB[_hero.index];
                    listItems.Clear();
                    if (allyDB.itemWeapon > 0)
                    {
                        var weapon = playerData.listAllItemsDB[allyDB.itemWeapon]._itemModel;
                        weapon.equip = 1;
                        listItems.Add(weapon);
                        weaponID = weapon.itemID;
                    }

                    if (allyDB.itemArmor > 0)
                    {
                        var armorItem = playerData.listAllItemsDB[allyDB.itemArmor]._itemModel;
                        armorItem.equip = 1;
                        listItems.Add(armorItem);
                    }

                    if (allyDB.itemArtifact > 0)
                    {
                        var artifact = playerData.listAllItemsDB[allyDB.itemArtifact]._itemModel;
                        artifact.equip = 1;
                        listItems.Add(artifact);
                    }
                }
            }
            else if (playerData.listMainHeroesDB.ContainsKey(_hero.charID))
            {
                heroDBModel = playerData.listMainHeroesDB[_hero.charID];
                listItems.Clear();
                if (heroDBModel.itemWeapon > 0)
                {
                    var weapon = playerData.listAllItemsDB[heroDBModel.itemWeapon]._itemModel;
                    weapon.equip = 1;
                    listItems.Add(weapon);
                    weaponID = weapon.itemID;
                }

                if (heroDBModel.itemArmor > 0)
                {
                    var armorItem = playerData.listAllItemsDB[heroDBModel.itemArmor]._itemModel;
                    armorItem.equip = 1;
                    listItems.Add(armorItem);
                }

                if (heroDBModel.itemArtifact > 0)
                {
                    var artifact = playerData.listAllItemsDB[heroDBModel.itemArtifact]._itemModel;
                    artifact.equip = 1;
                    listItems.Add(artifact);
                }
            }
        }

        /// <summary>
        /// Example: base damage 10 at level 3 with growth 2 gives 14. An item with damage 5 at
        /// level 2 and lvUpDamage 1 adds 6, making 20. If that item's inreaseDamage is 10, the
        /// result is 20 + 20 * 0.10 = 22.
        /// </summary>
        public float GetHeroDamage()
        {
            if (curHero == null) return 0f;
            // Raises a stored level below 1 to 1 so the list index below is not negative; only the
            // damage, crit, crit-rate and armor getters do this.
            if (curHero.evolutionLevel < 1)
            {
                curHero.evolutionLevel = 1;
            }

            // evolutionLevel counts from 1, so level 1 reads the first entry of evolutionList.
            var evolution = curHero.evolutionList[curHero.evolutionLevel - 1];
            // Reading a stat also copies the hero's level onto the evolution entry, and every
            // getter does the same.
            evolution.level = curHero.level;
            var levelUp = evolution._levelUpModel;
            float value = evolution.damage + (curHero.level - 1) * levelUp.damage;
            foreach (var item in listItems)
            {
                value += item.damage + (item.level - 1) * item.lvUpDamage;
            }

            // The item percentages are summed over all items and applied once to the total, which
            // already includes the flat item bonuses.
            value += value * (listItems.Sum(item => item.inreaseDamage + (item.level - 1) * item.lvUpInCreaseDamage) / 100f);
            return value;
        }

        /// <summary>
        /// Unlike damage, items add no flat crit here; only their critBufPecent scales the hero's
        /// own value.
        /// </summary>
        public float GetHeroCrit()
        {
            if (curHero == null) return 0f;
            if (curHero.evolutionLevel < 1)
            {
                curHero.evolutionLevel = 1;
            }

            var evolution = curHero.evolutionList[curHero.evolutionLevel - 1];
            evolution.level = curHero.level;
            var levelUp = evolution._levelUpModel;
            float value = evolution.crit + (curHero.level - 1) * levelUp.crit;

            // The item percentage is applied once as a multiplier.
            value += value * (listItems.Sum(item => item.critBufPecent + (item.level - 1) * item.lvUpCritBufPecent) / 100f);
            return value;
        }

        /// <summary>
        /// Items add their crit fields flat to critRate, and then the same critBufPecent used by
        /// GetHeroCrit scales the sum. Example: base 5 plus item crit 2 gives 7, and 10 percent
        /// gives 7.7.
        /// </summary>
        public float GetHeroCritRate()
        {
            if (curHero == null) return 0f;
            if (curHero.evolutionLevel < 1)
            {
                curHero.evolutionLevel = 1;
            }

            var evolution = curHero.evolutionList[curHero.evolutionLevel - 1];
            evolution.level = curHero.level;
            var levelUp = evolution._levelUpModel;
            float value = evolution.critRate + (curHero.level - 1) * levelUp.critRate
                          + listItems.Sum(item => item.crit + (item.level - 1) * item.lvUpCrit);
            return value + value * (listItems.Sum(item => item.critBufPecent + (item.level - 1) * item.lvUpCritBufPecent) / 100f);
        }

        /// <summary>
        /// Follows the damage pattern, using armorBulf as the flat bonus and armorBulfPecent as the
        /// percentage.
        /// </summary>
        public float GetHeroArmor()
        {
            if (curHero == null) return 0f;
            if (curHero.evolutionLevel < 1)
            {
                curHero.evolutionLevel = 1;
            }

            // No evolutionLevel guard in the later getters, so a level of 0 throws there.
            var evolution = curHero.evolutionList[curHero.evolutionLevel - 1];
            evolution.level = curHero.level;
            var levelUp = evolution._levelUpModel;
            float value = evolution.armor + (curHero.level - 1) * levelUp.armor;
            foreach (var item in listItems)
            {
                value += item.armorBulf + (item.level - 1) * item.lvUpArmorBulf;
            }

            value += value * (listItems.Sum(item => item.armorBulfPecent + (item.level - 1) * item.lvUpArmorBulfPecent) / 100f);
            return value;
        }

        /// <summary>
        /// Follows the damage pattern with bloodBulf and bloodBulfPecent. Unlike the getters above,
        /// it indexes evolutionList with the stored level as it is.
        /// </summary>
        public float GetHeroBlood()
        {
            if (curHero == null) return 0f;
            var evolution = curHero.evolutionList[curHero.evolutionLevel - 1];
            evolution.level = curHero.level;
            var levelUp = evolution._levelUpModel;
            float value = evolution.blood + (curHero.level - 1) * levelUp.blood;
            foreach (var item in listItems)
            {
                value += item.bloodBulf + (item.level - 1) * item.lvUpBloodBulf;
            }

            value += value * (listItems.Sum(item => item.bloodBulfPecent + (item.level - 1) * item.lvUpBloodBulfPecent) / 100f);
            return value;
        }

        /// <summary>
        /// Follows the damage pattern with the item atkRate and atkRateBulfPecent fields.
        /// </summary>
        public float GetHeroAtkRate()
        {
            if (curHero == null) return 0f;
            var evolution = curHero.evolutionList[curHero.evolutionLevel - 1];
            evolution.level = curHero.level;
            var levelUp = evolution._levelUpModel;
            float value = evolution.atkRate + (curHero.level - 1) * levelUp.atkRate;
            foreach (var item in listItems)
            {
                value += item.atkRate + (item.level - 1) * item.lvUpAtkRate;
            }

            value += value * (listItems.Sum(item => item.atkRateBulfPecent + (item.level - 1) * item.lvUpAtkRateBulfPecent) / 100f);
            return value;
        }

        /// <summary>
        /// Flat bonuses only, with no percentage step. curHero is dereferenced without a null
        /// check, so a hero must be set before calling this and the getters after it.
        /// </summary>
        public float GetHeroslow()
        {
            var evolution = curHero.evolutionList[curHero.evolutionLevel - 1];
            evolution.level = curHero.level;
            var levelUp = evolution._levelUpModel;
            float value = evolution.slow + (curHero.level - 1) * levelUp.slow;
            foreach (var item in listItems)
            {
                value += item.slow + (item.level - 1) * item.lvUpSlow;
            }

            return value;
        }

        /// <summary>
        /// Base, growth and flat item stun only, with no percentage scaling.
        /// </summary>
        public float GetHeroStun()
        {
            var evolution = curHero.evolutionList[curHero.evolutionLevel - 1];
            evolution.level = curHero.level;
            var levelUp = evolution._levelUpModel;
            float value = evolution.stun + (curHero.level - 1) * levelUp.stun;
            foreach (var item in listItems)
            {
                value += item.stun + (item.level - 1) * item.lvUpStun;
            }

            return value;
        }

        /// <summary>
        /// Base, growth and flat item fallBack only, with no percentage scaling.
        /// </summary>
        public float GetHeroFallback()
        {
            var evolution = curHero.evolutionList[curHero.evolutionLevel - 1];
            evolution.level = curHero.level;
            var levelUp = evolution._levelUpModel;
            float value = evolution.fallBack + (curHero.level - 1) * levelUp.fallBack;
            foreach (var item in listItems)
            {
                value += item.fallBack + (item.level - 1) * item.lvUpFallBack;
            }

            return value;
        }

        /// <summary>
        /// Base, growth and flat item atkRange only, with no percentage scaling.
        /// </summary>
        public float GetHeroAtkRange()
        {
            var evolution = curHero.evolutionList[curHero.evolutionLevel - 1];
            evolution.level = curHero.level;
            var levelUp = evolution._levelUpModel;
            float value = evolution.atkRange + (curHero.level - 1) * levelUp.atkRange;
            foreach (var item in listItems)
            {
                value += item.atkRange + (item.level - 1) * item.lvUpAtkRange;
            }

            return value;
        }

        /// <summary>
        /// Items play no part; the result is only the evolution value plus growth.
        /// </summary>
        public float GetHeroPercentEffect()
        {
            var evolution = curHero.evolutionList[curHero.evolutionLevel - 1];
            evolution.level = curHero.level;
            var levelUp = evolution._levelUpModel;
            return evolution.percentEffect + (curHero.level - 1) * levelUp.percentEffect;
        }

        /// <summary>
        /// Base and growth plus a per-item regain term, with no percentage scaling.
        /// </summary>
        public float GetHeroRegain()
        {
            var evolution = curHero.evolutionList[curHero.evolutionLevel - 1];
            evolution.level = curHero.level;
            var levelUp = evolution._levelUpModel;
            float value = evolution.regain + (curHero.level - 1) * levelUp.regain;
            foreach (var item in listItems)
            {
                value += item.regainBulf + (item.level - 1) * item.regainBulf;
            }

            return value;
        }

        /// <summary>
        /// Returned straight from the model, with no evolution or level scaling.
        /// </summary>
        public float GetHeroTimeSlow()
        {
            return curHero.timeSlow;
        }

        /// <summary>
        /// Returns null instead of throwing when there is no hero, no skill list or an index out of
        /// range. GetSkillKind in HeroDataModel relies on this to fall back to a default.
        /// </summary>
        public SkillModel GetHeroSkill(int index)
        {
            if (curHero == null || curHero.skillList == null || index < 0 || index >= curHero.skillList.Count)
            {
                return null;
            }

            return curHero.skillList[index];
        }

        public float GetBulletSpeed()
        {
            return curHero.NormalBulletSpeed;
        }
    }
}

/*
 * Defines a loot box, or treasure: its prices and four reward tiers, each with an item list, a
 * base chance and a raid ticket fallback. GetItemLootBox first rolls a tier in GetRandomItem. It
 * then picks an item from that tier's list by cumulative drop rate in GetItemTreasure. Tier
 * chances use per-box counters loaded from and saved back to LootBoxManager. Each counter grows on
 * opens that miss its tier and adds a capped bonus to that tier. CopyFromOther copies one
 * definition into another, including new instances of all item entries.
 */
using System.Collections.Generic;
using System.Linq;
using solrezo;
using solrezo.DataManager;
using UnityEngine;

namespace solrezo.model
{
    [SelectionBase]
    public class TreaSureModel
    {
        public enum TreasureType
        {
            Wooden,
            Silver,
            Gold,
            Platium,
            Diamond
        }

        public int id { get; set; }

        public string name { get; set; }

        public string description { get; set; }

        public int x1Coin { get; set; }

        public int x1Gem { get; set; }

        public int x10Coin { get; set; }

        public int x10Gem { get; set; }


        public int raidTicketNormal { get; set; }

        public int raidTicketRateNormal { get; set; }

        /// <summary>
        /// Drop rates of the items in each tier list are in percent, and so are the tier chances
        /// normalRare, mediumRare, hardRare and superHardRate.
        /// </summary>
        public List<TreasureItemModel> listItemsNormal = new List<TreasureItemModel>();
        public float normalRare;

        public int raidTicketMedium { get; set; }

        public int raidTicketRateMedium { get; set; }

        public List<TreasureItemModel> listItemsMedium = new List<TreasureItemModel>();

        public float mediumRare;

        public int raidTicketHard { get; set; }

        public int raidTicketRateHard { get; set; }

        public List<TreasureItemModel> listItemsHard = new List<TreasureItemModel>();

        public float hardRare;

        public int raidTicketSuperHard { get; set; }

        public int raidTicketRateSuperHard { get; set; }
        public List<TreasureItemModel> listItemsSuperHard = new List<TreasureItemModel>();
        public float superHardRate;

        /// <summary>
        /// These are caps on the base chance plus the counter bonus of each higher tier, in
        /// percent.
        /// </summary>
        public float maxMediumRare;
        public float MaxHardRare;
        public float MaxsuperHardRate;

        /// <summary>
        /// Points added to a tier's chance for each counted open since that tier was last drawn.
        /// </summary>
        public float increaseMediumRare;
        public float increaseHardRare;
        public float increasesuperHardRate;
        public TreasureType treasureType;


        public void CopyFromOther(TreaSureModel _other)
        {
            id = _other.id;
            name = _other.name;
            description = _other.description;
            x1Coin = _other.x1Coin;
            x1Gem = _other.x1Gem;
            x10Coin = _other.x10Coin;
            x10Gem = _other.x10Gem;
            raidTicketNormal = _other.raidTicketNormal;
            raidTicketRateNormal = _other.raidTicketRateNormal;
            raidTicketMedium = _other.raidTicketMedium;
            raidTicketRateMedium = _other.raidTicketRateMedium;
            raidTicketHard = _other.raidTicketHard;
            raidTicketRateHard = _other.raidTicketRateHard;
            raidTicketSuperHard = _other.raidTicketSuperHard;
            raidTicketRateSuperHard = _other.raidTicketRateSuperHard;
            normalRare = _other.normalRare;
            mediumRare = _other.mediumRare;
            hardRare = _other.hardRare;
            superHardRate = _other.superHardRate;
            maxMediumRare = _other.maxMediumRare;
            MaxHardRare = _other.MaxHardRare;
            MaxsuperHardRate = _other.MaxsuperHardRate;
            increaseMediumRare = _other.increaseMediumRare;
            increaseHardRare = _other.increaseHardRare;
            increasesuperHardRate = _other.increasesuperHardRate;
            treasureType = _other.treasureType;
            // The lists are cleared before being filled, so repeated copies do not pile up
            // entries.
            listItemsNormal.Clear();
            listItemsMedium.Clear();
            listItemsHard.Clear();
            listItemsSuperHard.Clear();

            for (int i = 0; i < _other.listItemsNormal.Count; i++)
            {
                // Each entry is a new instance, so later changes to an item in one model do not
                // reach the other.
                TreasureItemModel _newitemTreasureModel = new TreasureItemModel();
                _newitemTreasureModel.CopyFromOther(_other.listItemsNormal[i]);
                listItemsNormal.Add(_newitemTreasureModel);
            }

            for (int i = 0; i < _other.listItemsMedium.Count; i++)
            {
                TreasureItemModel _newitemTreasureModel = new TreasureItemModel();
                _newitemTreasureModel.CopyFromOther(_other.listItemsMedium[i]);
                listItemsMedium.Add(_newitemTreasureModel);
            }

            for (int i = 0; i < _other.listItemsHard.Count; i++)
            {
                TreasureItemModel _newitemTreasureModel = new TreasureItemModel();
                _newitemTreasureModel.CopyFromOther(_other.listItemsHard[i]);
                listItemsHard.Add(_newitemTreasureModel);
            }

            for (int i = 0; i < _other.listItemsSuperHard.Count; i++)
            {
                TreasureItemModel _newitemTreasureModel = new TreasureItemModel();
                _newitemTreasureModel.CopyFromOther(_other.listItemsSuperHard[i]);
                listItemsSuperHard.Add(_newitemTreasureModel);
            }
        }

        /// <summary>
        /// Holds the counter record loaded by the most recent GetRandomItem call.
        /// </summary>
        private LootBoxDBModel _lootBoxDBModel;
        /// <summary>
        /// Returns the tier as 1 normal, 2 medium, 3 hard or 4 super hard, and updates the box's
        /// stored counters.
        /// </summary>
        private int GetRandomItem()
        {
            // The counter record is looked up with this box's id, and every call counts one open.
            _lootBoxDBModel = LootBoxManager.GetInstance().listLootBoxDBModel[id];
           
            _lootBoxDBModel.numbOpen++;
            
            // Counters are turned into bonus points. For example, 3 opens × 2 points gives +6 to
            // the medium chance.
            var _numbMediumRare = _lootBoxDBModel.numbMediumOpen * increaseMediumRare;
            var _numbHardRare = _lootBoxDBModel.numbHardOpen * increaseHardRare;
            var _numbSuperHardRare = _lootBoxDBModel.numbSuperHardOpen * increasesuperHardRate;


            var _valueNormal = normalRare;
            var _valueMedium = mediumRare;
            var _valueHard = hardRare;
            var _valueSuperHard = superHardRate;
            // The hard and super hard bonuses are taken from the normal chance. If they use it all
            // up, the medium bonus is dropped and the deficit comes out of medium's base. Any
            // deficit left after that comes out of hard. Example: normal 60, hard bonus 50, super
            // hard bonus 20 gives -10, so medium 15 becomes 5.
            var _valueRemainNormal = _valueNormal - _numbSuperHardRare - _numbHardRare;

            if (_valueRemainNormal < 0 )
            {
                _numbMediumRare = 0;
                _valueMedium += _valueRemainNormal;

                if (_valueMedium < 0)
                {
                    _valueHard += _valueMedium;
                    _valueMedium = 0;
                }
            }

           

            // Each bonus is clipped so that base plus bonus stays within its cap. With medium 20,
            // bonus 15 and cap 30, the bonus becomes 10.
            if (_valueMedium + _numbMediumRare > maxMediumRare)
            {
                _numbMediumRare = maxMediumRare - _valueMedium;
            }

            if (_valueHard + _numbHardRare > MaxHardRare)
            {
                _numbHardRare = MaxHardRare - _valueHard;
            }

            if (_valueSuperHard + _numbSuperHardRare > MaxsuperHardRate)
            {
                _numbSuperHardRare = MaxsuperHardRate - _valueSuperHard;
            }
            

            var _rate = Random.value;
            int _typeToReturn = 0;

            // The normal chance is the base minus all three bonuses, as a fraction. With base 70
            // and bonuses 5, 3 and 2, it is 0.6. A normal result counts a miss for every higher
            // tier.
            if (_rate <= ((_valueNormal - _numbMediumRare - _numbHardRare - _numbSuperHardRare)) / 100.0f)
            {
                _lootBoxDBModel.numbHardOpen += 1;
                _lootBoxDBModel.numbMediumOpen += 1;
                _lootBoxDBModel.numbSuperHardOpen += 1;
                _typeToReturn = 1;
            }
             
            else
            {
                var _rate2 = Random.value;
                // The second roll weighs medium against hard and super hard, each with its bonus.
                // With 25, 8 and 2, medium wins when the roll is at most 25/35 ≈ 0.71. If all
                // three weights are 0, the needle is NaN, the comparison fails and the draw moves
                // on to the next roll.
                var _rate2Needle = (_valueMedium + _numbMediumRare) / (_valueMedium + _valueHard + _valueSuperHard + _numbMediumRare + _numbHardRare + _numbSuperHardRare);
                if (_rate2 <= _rate2Needle)
                {
                   


                    // Drawing a tier resets only that tier's counter and counts a miss for the
                    // other two higher tiers.
                    _lootBoxDBModel.numbMediumOpen = 0;
                    _lootBoxDBModel.numbHardOpen += 1;
                    _lootBoxDBModel.numbSuperHardOpen += 1;
                    _typeToReturn = 2;
                }
                else
                {
                    var _rate3 = Random.value;

                    // The third roll splits what is left between hard and super hard in the same
                    // way.
                    var _rate3Needle = (_valueHard + _numbHardRare) / (_valueHard + _valueSuperHard + _numbHardRare + _numbSuperHardRare);
                    if (_rate3 <= _rate3Needle)
                    {
                        

                        _lootBoxDBModel.numbMediumOpen += 1;
                        _lootBoxDBModel.numbHardOpen = 0;
                        _lootBoxDBModel.numbSuperHardOpen += 1;
                        _typeToReturn = 3;
                    }

                    else
                    {
                      


                        _lootBoxDBModel.numbMediumOpen += 1;
                        _lootBoxDBModel.numbHardOpen += 1;
                        _lootBoxDBModel.numbSuperHardOpen = 0;
                        _typeToReturn = 4;
                    }
                }
            }
            // The updated counters are saved back before the tier is returned.
            LootBoxManager.GetInstance().SaveLootBoxDbModel( _lootBoxDBModel);
            return _typeToReturn;
        }

        private TreasureItemModel GetItemTreasure(List<TreasureItemModel> _listItem, int numbRaidTicket)
        {
            // Items are sorted from the highest drop rate down into a new list, so the caller's
            // list keeps its order.
            _listItem = _listItem.OrderByDescending(o => o.dropRate).ToList();

            var _rate = Random.value;
            float _value = 0f;
            for (int i = 0; i < _listItem.Count; i++)
            {
                var _item = _listItem[i];
                // Drop rates add up as fractions. With items at 50 and 30, a roll of 0.65 gives
                // the second item. A roll of 0.9, or any roll on an empty list, falls through to
                // the raid ticket reward.
                _value += _item.dropRate / 100f;
                if (_rate <= _value)
                {
                    return _item;
                }
            }

            // The fallback is numbRaidTicket raid tickets with item id -1. The nested initializer
            // sets fields on the items object the constructor provides rather than assigning a new
            // one.
            return new TreasureItemModel()
            {
                numb = numbRaidTicket,
                items =
                {
                    itemID = -1,
                    itemName = "Raid Ticket"
                }
            };
        }

        /// <summary>
        /// Maps the tier from GetRandomItem to its item list and raid ticket count.
        /// </summary>
        public TreasureItemModel GetItemLootBox()
        {
            int _type = GetRandomItem();
            switch (_type)
            {
                case 1:
                    return GetItemTreasure(listItemsNormal, raidTicketNormal);
                case 2:
                    return GetItemTreasure(listItemsMedium, raidTicketMedium);
                case 3:
                    return GetItemTreasure(listItemsHard, raidTicketHard);
                case 4:
                    return GetItemTreasure(listItemsSuperHard, raidTicketSuperHard);
                default:
                    return null;
            }
        }

        /// <summary>
        /// A fixed reward of one AllyHero item with id 1. No roll is made and no counter is
        /// touched.
        /// </summary>
        public TreasureItemModel GetItemLootBoxTutorial()
        {
            return new TreasureItemModel()
            {
                items =
                {
                    bonusItemTypes = BonusItems.BonusItemType.AllyHero,
                    itemID = 1
                },
                numb = 1
            };
        }
    }
}

/*
 * Data for a daily gift list, where each entry pairs a day number with its bonus items and item
 * type.
 */
using System.Collections.Generic;
namespace solrezo.model
{
    public class DailyBonusModel
    {
        public int day;
        public BonusItems bonusItem;
        public BonusItems.BonusItemType bonusItemTypes;
    }

    public class ListDailyGiftModel
    {
        public List<DailyBonusModel> listDailyBonusModel = new List<DailyBonusModel>();
    }
}

/*
 * Fills a fixed set of ItemLineUI rows with an item's stats at its current level. SetItemDetail
 * gathers each stat's current value and its increase per level into two dictionaries under the
 * same display keys. It puts one primary stat, chosen by item type, into row 0. The following rows
 * take every other stat above zero, and any rows left over are hidden.
 */
using solrezo.BaseController;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.Items;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace solrezo.UI
{
    public class GameItemDetail : MonoBehaviour
    {
        [SerializeField] private ItemLineUI[] listItemLineUI;

        ItemModel curItem;

        public void SetItemDetail(ItemModel _items, ItemModel _itemCompare)
        {
            curItem = _items;
            // Both dictionaries must use exactly the same keys, including trailing spaces such as
            // "KnockBack ", because the increase is looked up with the keys of the first.
            Dictionary<string, float> listVars = new Dictionary<string, float>();
            Dictionary<string, float> listvarsLVup = new Dictionary<string, float>();

            listVars["Damage"] = curItem.GetItemDamage(curItem.level);
            listvarsLVup["Damage"] = curItem.lvUpDamage;

            listVars["Armor"] = curItem.GetItemArmorBulf(curItem.level);
            listvarsLVup["Armor"] = curItem.lvUpArmorBulf;

            listVars["Rate"] = curItem.GetItemAtkRate(curItem.level);
            listvarsLVup["Rate"] = curItem.lvUpAtkRate;

            listVars["Crit"] = curItem.GetItemCrit(curItem.level);
            listvarsLVup["Crit"] = curItem.lvUpCrit;

            listVars["Blood"] = curItem.GetItemBloodBulf(curItem.level);
            listvarsLVup["Blood"] = curItem.lvUpBloodBulf;

            listVars["Damage (%)"] = curItem.GetItemDamagePecentBulf(curItem.level);
            listvarsLVup["Damage (%)"] = curItem.lvUpInCreaseDamage;

            listVars["Armor (%)"] = curItem.GetItemArmorBulfPecent(curItem.level);
            listvarsLVup["Armor (%)"] = curItem.lvUpArmorBulfPecent;
            
            listVars["Rate (%)"] = curItem.GetItemAtkRatePecentBulf(curItem.level);
            listvarsLVup["Rate (%)"] = curItem.lvUpAtkRateBulfPecent;

            listVars["Blood (%)"] = curItem.GetItemBloodBulfPecent(curItem.level);
            listvarsLVup["Blood (%)"] = curItem.lvUpBloodBulfPecent;

            listVars["Regain (%)"] = curItem.GetItemRegain(curItem.level);
            listvarsLVup["Regain (%)"] = curItem.lvUpRegainBulf;

            listVars["CritBulf (%)"] = curItem.GetItemCritBulf(curItem.level);
            listvarsLVup["CritBulf (%)"] = curItem.lvUpCritBufPecent;

            listVars["Slow (%)"] = curItem.GetItemSlow(curItem.level);
            listvarsLVup["Slow (%)"] = curItem.lvUpSlow;

            listVars["Stun (s)"] = curItem.GetItemStun(curItem.level);
            listvarsLVup["Stun (s)"] = curItem.lvUpStun;

            listVars["KnockBack "] = curItem.GetItemFailBack(curItem.level);
            listvarsLVup["KnockBack "] = curItem.lvUpFallBack;

            listVars["Dps "] = curItem.GetItemDps(curItem.level);
            listvarsLVup["Dps "] = curItem.lvUpDpsDamage;

            string statName = "";
            // The primary stat is chosen as follows. Weapons use Damage. Armor uses Armor, or
            // Blood when Armor is 0. Artifacts use Rate, else Crit, else Damage. An artifact with
            // Rate 0 and Crit 5 therefore shows Crit in row 0.
            switch (_items.itemType)
            {
                case ItemType.Weapon:
                    statName = "Damage";
                    listItemLineUI[0].SetItemLineData("Damage", curItem.GetItemDamage(curItem.level), listvarsLVup[statName]);
                    break;
                case ItemType.Armor:
                    if(curItem.GetItemArmorBulf(curItem.level) == 0)
                    {
                        statName = "Blood";
                        listItemLineUI[0].SetItemLineData("Blood", curItem.GetItemBloodBulf(curItem.level), listvarsLVup[statName]);
                    } else
                    {
                        statName = "Armor";
                        listItemLineUI[0].SetItemLineData("Armor", curItem.GetItemArmorBulf(curItem.level), listvarsLVup[statName]);
                    }                    
                    break;
                case ItemType.Artifact:
                    if (curItem.GetItemAtkRate(curItem.level) > 0)
                    {
                        statName = "Rate";
                        listItemLineUI[0].SetItemLineData("Rate", curItem.GetItemAtkRate(curItem.level), listvarsLVup[statName]);
                    }
                    else if(curItem.GetItemCrit(curItem.level) > 0)
                    {
                        statName = "Crit";
                        listItemLineUI[0].SetItemLineData("Crit", curItem.GetItemCrit(curItem.level), listvarsLVup[statName]);
                    } else
                    {
                        statName = "Damage";
                        listItemLineUI[0].SetItemLineData("Damage", curItem.GetItemDamage(curItem.level), listvarsLVup[statName]);
                    }
                    break;
            }
            listItemLineUI[0].gameObject.SetActive(true);
            // Rows from 1 onward take the remaining stats in the dictionary's enumeration order,
            // skipping the primary stat and any value at or below zero. Filling stops when the
            // rows run out: with 4 rows, a Damage primary and positive Crit, Blood, Slow and Stun,
            // only the first three of those get a row.
            int index = 1;
            foreach (string key in listVars.Keys)
            {
                if (!statName.Equals(key))
                {
                    if (listVars[key] > 0)
                    {
                        listItemLineUI[index].SetItemLineData(key, listVars[key],listvarsLVup[key]);
                        listItemLineUI[index].gameObject.SetActive(true);
                        index++;
                        if(index >= listItemLineUI.Length)
                        {
                            break;
                        }
                    }
                }               
            }
            // Rows left over from a previous item are hidden so no stale stats remain.
            for(int i = index; i < listItemLineUI.Length;i++)
            {
                listItemLineUI[i].gameObject.SetActive(false);
            }            
        }       
    }
}

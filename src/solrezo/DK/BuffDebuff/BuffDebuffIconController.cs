/*
 * Drives a single armor icon from buff state. Every show path turns the icon on only when it is
 * currently inactive, and HideAll turns it off unconditionally. The ShowBuff overloads react to
 * Armor only, whether it comes as one BuffType or inside a list of BuffInfo entries; other types
 * leave the icon as it is.
 */
using System.Collections.Generic;
using UnityEngine;

using PathologicalGames;
using Solrezo.Base;

namespace Solrezo.DK.BuffDebuff
{
    public class BuffDebuffIconController : MonoBehaviour
    {
        [SerializeField]
        GameObject                          _armorIcon;

        public void ShowArmorBuff()
        {
            // The activeSelf check skips SetActive when the icon is already visible, so repeated
            // calls change nothing.
            if (!_armorIcon.activeSelf)
            {
                _armorIcon.SetActive(true);
            }
        }

        public void ShowBuff(BuffType type)
        {
            switch (type)
            {
                case (BuffType.Armor):
                    if (!_armorIcon.activeSelf)
                    {
                        _armorIcon.SetActive(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// An empty list leaves the icon in its current state; entries are checked in order, and
        /// any Armor entry activates it.
        /// </summary>
        public void ShowBuff(List<BuffInfo> listBuff)
        {
            for (int i = 0; i < listBuff.Count; i++)
            {
                switch(listBuff[i].Buff)
                {
                    case (BuffType.Armor):
                        if (!_armorIcon.activeSelf)
                        {
                            _armorIcon.SetActive(true);
                        }
                        break;
                }
            }
        }

        public void HideAll()
        {
            _armorIcon.SetActive(false);
        }
    }
}

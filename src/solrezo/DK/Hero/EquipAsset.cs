/*
 * Pairs an equipment type with a sprite; HeroWeaponManager caches its generated attachments by
 * these instances.
 */
using UnityEngine;

namespace Solrezo.DK.Hero
{
    public class EquipAsset : ScriptableObject
    {
        public EquipType        EquipType;
        public Sprite           Sprite;

        public EquipAsset(EquipType type, Sprite image)
        {
            EquipType       = type;
            Sprite          = image;
        }
    }
}

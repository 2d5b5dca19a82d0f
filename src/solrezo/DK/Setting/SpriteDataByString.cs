/*
 * Asset mapping string keys to sprites, looked up without regard to letter case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solrezo.DK.Setting
{
    [CreateAssetMenu(fileName = "SpriteData", menuName = "Data/Sprite Data With string key", order = 1)]
    public class SpriteDataByString : ScriptableObject
    {
        public List<SpriteSettingByString> Sprites = new List<SpriteSettingByString>();

        public Sprite GetSprite(string key)
        {
            // The first entry whose key matches case-insensitively wins; with no match Find
            // returns null and reading Image throws, so the key must exist.
            return this.Sprites.Find((s) => s.Key.ToLower().Equals(key.ToLower())).Image;
        }
    }

    [Serializable]
    public class SpriteSettingByString
    {
        public string Key;
        public Sprite Image;
    }
}

/*
 * Asset listing pairs of character type and sprite, editable in the inspector; the setters let
 * code fill in a pairing's type and image after creating it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solrezo.DK.Setting
{
    [CreateAssetMenu(fileName = "SpriteData", menuName = "Data/SpriteData", order = 1)]
    public class SpriteData : ScriptableObject
    {
        public List<SpriteSetting> Sprites = new List<SpriteSetting>();
    }

    [System.Serializable]
    public class SpriteSetting
    {
        public CharacterType Type;
        public Sprite Image;
        public void SetType(CharacterType type)
        {
            this.Type = type;
        }

        public void SetImage(Sprite image)
        {
            this.Image = image;
        }
    }
}

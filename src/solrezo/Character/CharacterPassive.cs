/*
 * Passive data: an id, the activation condition with its threshold value, a base damage percent,
 * and an extra effect created at construction so it starts non-null.
 */
using solrezo.model;
using UnityEngine;

namespace Solrezo.Character
{
    [SelectionBase]
    public class CharacterPassive
    {
        public enum PasiveActiveType
        {
            Always,
            AfterXShootTurn,
            CastleHP,
        }

        public int Id;
        public PasiveActiveType ActiveType;
        public int ValueToActive;
        public float BaseHeroDamagePercent = 0f;
        public AdditionPassiveEffect AdditionEffect = new AdditionPassiveEffect();
    }

}

/*
 * Plain data holding one extra effect type and three float values; a new instance starts with no
 * effect and all values zero.
 */
using solrezo.model;
using UnityEngine;

namespace Solrezo.Character
{
    [SerializeField]
    public class AdditionPassiveEffect
    {
        public AdditionAttackEffect Type;
        public float AValue1;
        public float AValue2;
        public float AValue3;

        public AdditionPassiveEffect()
        {
            Type = AdditionAttackEffect.None;
            AValue1 = 0f;
            AValue2 = 0f;
            AValue3 = 0f;
        }
    }
}

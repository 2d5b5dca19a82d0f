/*
 * A plain, mutable record for one debuff: its kind, duration, damage per second, slow percentage,
 * two time counters and a completion flag.
 */
using UnityEngine;

namespace Solrezo.DK.BuffDebuff
{
    [SerializeField]
    public class Debuff
    {
        public enum Type
        {
            Burn        = 0,
            Poison      = 1,
            Slow        = 2,
            /// <summary>
            /// Normal is 100, apart from the 0–2 range of the other kinds, so integer casts must
            /// use these exact values.
            /// </summary>
            Normal      = 100,
        }
        public Type     DebuffType;
        public float    Duration;
        public float    DamagePerSecond;
        public float    SlowPercent;
        public float    TempTimeCounter;
        public float    TempTimeCounterTotal;
        public bool     Done;
    }
}

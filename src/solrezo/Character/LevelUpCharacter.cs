/*
 * Plain data record with one float per combat stat, named like the per-level growth fields that
 * HeroData reads, plus the integer fields stt and evolutionID; it has no behavior.
 */
using UnityEngine;

namespace solrezo.Character
{
    [SelectionBase]
    public class LevelUpCharacter
    {
        public int stt;
        public int evolutionID;
        public float damage;
        public float regain;
        public float range;
        public float timeReload;
        public float slow;
        public float stun;
        public float fallBack;
        public float atkRate;
        public float atkRange;
        public float crit;
        public float critRate;
        public float blood;
        public float armor;
        public float percentEffect;
    }
}

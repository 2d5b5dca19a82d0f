/*
 * A component that carries one BuffInfo, a serializable record of source enemy id, buff type, real
 * or percent value, and stack count.
 */
using UnityEngine;

namespace Solrezo.Base
{
    public class EnemyBuff : MonoBehaviour
    {
        public BuffInfo BuffInfo = null;
    }

    [System.Serializable]
    public class BuffInfo
    {
        public int EnemyId;
        public BuffType Buff;
        public BuffValueType ValueType;
        public float BuffValue;
        public int Stack;
    }
}

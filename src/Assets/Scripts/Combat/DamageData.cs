/*
 * Value bundle for one hit: amount, damage type, source object, and flags for special and critical
 * hits.
 */
using UnityEngine;

namespace PriroRex
{
    public enum DamageType { Physical, Fire, Lightning }

    public struct DamageData
    {
        public float Amount;
        public DamageType Type;
        public GameObject Source;
        public bool IsSpecial;
        public bool IsCritical;
    }
}

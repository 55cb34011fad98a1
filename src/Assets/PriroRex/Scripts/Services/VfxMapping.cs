/*
 * Serializable pairing of a VFX kind with the prefab that shows it.
 */
using UnityEngine;

namespace PriroRex
{
    public enum VfxType { ReviveNova, ReviveAura }

    [System.Serializable]
    public class VfxMapping
    {
        public VfxType type;
        public GameObject prefab;
    }
}

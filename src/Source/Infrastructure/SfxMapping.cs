/*
 * Serializable pairing of a sound-effect type with its candidate clips.
 */
using UnityEngine;

namespace PriroRex
{
    [System.Serializable]
    public class SfxMapping
    {
        public SfxType type;
        public AudioClip[] clips;
    }
}

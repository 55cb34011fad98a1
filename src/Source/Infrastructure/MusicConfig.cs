/*
 * Asset with the combat track and the music volume that cross-fades end at; GetTrack returns null
 * for other types.
 */
using UnityEngine;

namespace PriroRex
{
    [CreateAssetMenu(menuName = "Game/MusicConfig")]
    public class MusicConfig : ScriptableObject
    {
        public AudioClip combatTrack;
        [Range(0f, 1f)] public float volume = 0.5f;

        public AudioClip GetTrack(MusicType type) => type == MusicType.Combat ? combatTrack : null;
    }
}

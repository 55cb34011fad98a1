/*
 * Audio facade that builds a persistent runtime object once and forwards every play and stop call
 * to it. The constructor turns the list of sound-effect mappings into a lookup by effect type
 * before handing it over together with the music config.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriroRex
{
    public class AudioService : IAudioService
    {
        private readonly AudioRuntime _runtime;

        public AudioService(SfxMapping[] sfxMappings, MusicConfig music)
        {
            // DontDestroyOnLoad keeps the runtime and its sound sources alive across scene loads.
            var go = new GameObject("AudioRuntime");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _runtime = go.AddComponent<AudioRuntime>();
            _runtime.Init(BuildSfxTable(sfxMappings), music);
        }

        /// <summary>
        /// A null array gives an empty table. Mappings with no clips are skipped, and for a
        /// duplicate type the later mapping replaces the earlier one.
        /// </summary>
        private static Dictionary<SfxType, SfxMapping> BuildSfxTable(SfxMapping[] mappings)
        {
            var table = new Dictionary<SfxType, SfxMapping>();
            if (mappings == null) return table;
            foreach (var m in mappings)
                if (m.clips != null && m.clips.Length > 0)
                    table[m.type] = m;
            return table;
        }

        public void PlaySfx(SfxType type) => _runtime.PlaySfx(type);
        public void PlaySfx(SfxType type, float volumeScale) => _runtime.PlaySfx(type, volumeScale);
        /// <summary>
        /// With the default, a music change crossfades over 1 second.
        /// </summary>
        public void PlayMusic(MusicType type, float crossfadeDuration = 1f) => _runtime.PlayMusic(type, crossfadeDuration);
        public void StopMusic() => _runtime.StopMusic();
    }
}

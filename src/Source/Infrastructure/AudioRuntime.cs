/*
 * Init must run before any play call. It stores the SFX table and music config and adds one source
 * for effects and two looping sources for music. PlaySfx picks a random clip from the type's
 * mapping and plays it as a one-shot on the shared source. PlayMusic flips which music source is
 * active and starts the new clip silent. A coroutine then fades the old source out and the new one
 * in toward the config volume. _fade holds that coroutine so a later PlayMusic or StopMusic can
 * cancel it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Audio player driven by AudioService: SFX play one of their mapping's clips,
    /// music cross-fades between two looping sources per MusicType.
    /// </summary>
    public class AudioRuntime : MonoBehaviour
    {
        private Dictionary<SfxType, SfxMapping> _sfx;
        private MusicConfig _music;
        private AudioSource _sfxSource;
        private readonly AudioSource[] _musicSources = new AudioSource[2];
        private int _activeMusic;
        private Coroutine _fade;

        public void Init(Dictionary<SfxType, SfxMapping> sfx, MusicConfig music)
        {
            _sfx = sfx;
            _music = music;
            _sfxSource = gameObject.AddComponent<AudioSource>();
            for (int i = 0; i < _musicSources.Length; i++)
            {
                _musicSources[i] = gameObject.AddComponent<AudioSource>();
                _musicSources[i].loop = true;
            }
        }

        public void PlaySfx(SfxType type) => PlaySfx(type, 1f);

        public void PlaySfx(SfxType type, float volumeScale)
        {
            // Types with no entry in the table are skipped without a sound.
            if (!_sfx.TryGetValue(type, out var mapping)) return;
            // The int overload of Random.Range excludes its max, so any index from 0 to Length - 1
            // can be chosen.
            var clip = mapping.clips[Random.Range(0, mapping.clips.Length)];
            if (clip != null)
                _sfxSource.PlayOneShot(clip, volumeScale);
        }

        public void PlayMusic(MusicType type, float crossfadeDuration = 1f)
        {
            var clip = _music != null ? _music.GetTrack(type) : null;
            if (clip == null) return;
            var current = _musicSources[_activeMusic];
            // Asking for the track that is already playing does nothing, so repeated calls don't
            // restart it.
            if (current.isPlaying && current.clip == clip) return;

            // Toggles between 0 and 1, so the two sources take turns as the active one.
            _activeMusic = 1 - _activeMusic;
            var next = _musicSources[_activeMusic];
            next.clip = clip;
            next.volume = 0f;
            next.Play();
            if (_fade != null) StopCoroutine(_fade);
            _fade = StartCoroutine(CrossFade(current, next, crossfadeDuration));
        }

        public void StopMusic()
        {
            if (_fade != null) StopCoroutine(_fade);
            _fade = null;
            foreach (var source in _musicSources)
                source.Stop();
        }

        private IEnumerator CrossFade(AudioSource from, AudioSource to, float duration)
        {
            // Fades down from the source's current volume, so a source cut off partway through an
            // earlier fade starts from where that fade left it.
            float startVolume = from.volume;
            // Runs on unscaled time, so fades finish during a pause. A zero duration skips the
            // loop and sets the final volumes at once.
            for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
            {
                float k = t / duration;
                from.volume = startVolume * (1f - k);
                to.volume = _music.volume * k;
                yield return null;
            }
            from.Stop();
            to.volume = _music.volume;
            _fade = null;
        }
    }
}

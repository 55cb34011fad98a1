/*
 * Static shortcuts for sound and music. Each call looks up the audio service and does nothing if
 * none is registered, so code can play sounds without checking for the service first.
 */
using UnityEngine;

namespace PriroRex
{
    public static class Sfx
    {
        public static void Play(SfxType type)
        {
            if (ServiceLocator.TryGet<IAudioService>(out var audio))
                audio.PlaySfx(type);
        }

        public static void Play(SfxType type, float volumeScale)
        {
            if (ServiceLocator.TryGet<IAudioService>(out var audio))
                audio.PlaySfx(type, volumeScale);
        }
    }

    public static class Music
    {
        /// <summary>
        /// Uses PlayMusic's default crossfade of 1 second.
        /// </summary>
        public static void PlayCombat()
        {
            if (ServiceLocator.TryGet<IAudioService>(out var audio))
                audio.PlayMusic(MusicType.Combat);
        }

        public static void Stop()
        {
            if (ServiceLocator.TryGet<IAudioService>(out var audio))
                audio.StopMusic();
        }
    }
}

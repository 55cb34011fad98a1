namespace PriroRex
{
    public interface IAudioService
    {
        void PlaySfx(SfxType type);
        void PlaySfx(SfxType type, float volumeScale);
        void PlayMusic(MusicType type, float crossfadeDuration = 1f);
        void StopMusic();
    }
}

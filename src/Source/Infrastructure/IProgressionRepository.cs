namespace PriroRex
{
    public interface IProgressionRepository
    {
        SaveData Load();
        void Save(SaveData data);
    }
}

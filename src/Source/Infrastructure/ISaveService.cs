namespace PriroRex
{
    public interface ISaveService
    {
        void Save();
    }
}

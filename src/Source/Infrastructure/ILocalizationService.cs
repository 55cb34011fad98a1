namespace PriroRex
{
    public interface ILocalizationService
    {
        string Get(string key, params object[] args);
    }
}

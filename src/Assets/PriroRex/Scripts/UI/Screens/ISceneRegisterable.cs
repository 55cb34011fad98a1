namespace PriroRex
{
    public interface ISceneRegisterable
    {
        void RegisterSelf();
    }
}

namespace PriroRex
{
    public interface IScreenService
    {
        void Register(BaseScreen screen);
        T Show<T>() where T : BaseScreen;
        void Hide<T>() where T : BaseScreen;
    }
}

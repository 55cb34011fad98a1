namespace PriroRex
{
    public enum GameState { None, Death }
}

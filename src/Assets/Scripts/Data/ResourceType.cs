namespace PriroRex
{
    // Значения = индексы в ResourceService._amounts.
    public enum ResourceType { Ore = 0, Beer = 1, AncestralMemory = 2 }
}

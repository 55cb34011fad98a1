using System;

namespace PriroRex
{
    public interface IResourceService
    {
        event Action<ResourceType, int> OnResourceChanged;
        void Add(ResourceType type, int amount);
        bool Spend(ResourceType type, int amount);
        int Get(ResourceType type);
    }
}

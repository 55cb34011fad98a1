using System;

namespace PriroRex
{
    /// <summary>
    /// Holds ore, beer and ancestral memory amounts in an array indexed by the enum value. The
    /// amounts start from SaveData and are reported through OnResourceChanged with the new total
    /// after each change.
    /// </summary>
    public class ResourceService : IResourceService
    {
        public event Action<ResourceType, int> OnResourceChanged;

        /// <summary>
        /// Sized for the three resource types; the casts below rely on their enum values fitting 0
        /// to 2.
        /// </summary>
        private readonly int[] _amounts = new int[3];

        public ResourceService(SaveData saveData)
        {
            _amounts[(int)ResourceType.Ore] = saveData.Ore;
            _amounts[(int)ResourceType.Beer] = saveData.Beer;
            _amounts[(int)ResourceType.AncestralMemory] = saveData.AncestralMemory;
        }

        /// <summary>
        /// The amount is added without a sign check and the event reports the new total.
        /// </summary>
        public void Add(ResourceType type, int amount)
        {
            _amounts[(int)type] += amount;
            OnResourceChanged?.Invoke(type, _amounts[(int)type]);
        }

        /// <summary>
        /// Fails without changing anything when there is too little; for example, spending 7 from 5
        /// returns false and leaves 5.
        /// </summary>
        public bool Spend(ResourceType type, int amount)
        {
            if (_amounts[(int)type] < amount) return false;
            _amounts[(int)type] -= amount;
            OnResourceChanged?.Invoke(type, _amounts[(int)type]);
            return true;
        }

        /// <summary>
        /// Returns the in-memory amount; SaveData is only updated when the auto-save copies it
        /// back.
        /// </summary>
        public int Get(ResourceType type) => _amounts[(int)type];
    }
}

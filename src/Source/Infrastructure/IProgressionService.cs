namespace PriroRex
{
    public interface IProgressionService
    {
        int GetLevel(string upgradeId);
        bool CanUpgrade(string upgradeId);
        void Upgrade(string upgradeId);
        float GetStatBonus(StatType type);
    }
}

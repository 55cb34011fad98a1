namespace PriroRex
{
    public interface ISkillEffect
    {
        void Apply(PlayerController player, int level);
        void Remove(PlayerController player);
    }
}

namespace PriroRex
{
    /// <summary>
    /// Base for skill effects that subscribe to player systems (events/flags)
    /// instead of overriding PlayerController hooks. Tracks player and level
    /// so Subscribe/Unsubscribe implementations stay simple.
    /// </summary>
    public abstract class SkillModifier : ISkillEffect
    {
        protected int Level;
        protected PlayerController Player;

        protected abstract void Subscribe(PlayerController player);
        protected abstract void Unsubscribe(PlayerController player);

        /// <summary>
        /// Player and Level are set before Subscribe so handlers can read them. Level indexes the
        /// SkillDef value arrays. Calling Apply twice without Remove subscribes twice.
        /// </summary>
        public void Apply(PlayerController player, int level)
        {
            Player = player;
            Level = level;
            Subscribe(player);
        }

        /// <summary>
        /// Unsubscribe runs while Player is still set. Coroutines still running afterwards see
        /// Player as null.
        /// </summary>
        public void Remove(PlayerController player)
        {
            Unsubscribe(player);
            Player = null;
        }
    }
}

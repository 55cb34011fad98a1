/*
 * Keys for sound lookups: SfxType selects an SfxMapping in AudioRuntime, and MusicType selects a
 * MusicConfig track.
 */
namespace PriroRex
{
    public enum SfxType
    {
        PlayerAttack, SpecialAttack, Crit, Dash, Footstep, PlayerDeath, Revive, SkillPick,
        EnemyAggro, EnemyAttack, EnemyDeath, ArrowShot, BombExplosion, FireDemonShot, ScreamerScream,
        Detonation, ElectroShock, FireStrike, SeismicStrike,
    }

    public enum MusicType { Combat }
}

/*
 * Attack1 to Attack11 take implicit values 1 to 11; Unknown, listed first, is zero and the
 * default.
 */
namespace RPGCharacterAnims.Lookups
{
	public enum TwoHandedSwordAttack
	{
		Unknown,
		Attack1,
		Attack2,
		Attack3,
		Attack4,
		Attack5,
		Attack6,
		Attack7,
		Attack8,
		Attack9,
		Attack10,
		Attack11,
	}
}

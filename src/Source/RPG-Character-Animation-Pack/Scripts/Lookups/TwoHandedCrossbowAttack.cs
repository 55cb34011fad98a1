/*
 * Declares attack values Attack1 to Attack6 as 1 to 6, with Unknown as the default zero.
 */
namespace RPGCharacterAnims.Lookups
{
	public enum TwoHandedCrossbowAttack
	{
		Unknown,
		Attack1,
		Attack2,
		Attack3,
		Attack4,
		Attack5,
		Attack6,
	}
}

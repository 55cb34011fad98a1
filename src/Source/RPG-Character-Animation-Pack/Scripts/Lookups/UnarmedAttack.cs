/*
 * Unknown is zero; the left attacks take 1 to 3 and the right attacks 4 to 6, in declaration
 * order.
 */
namespace RPGCharacterAnims.Lookups
{
	public enum UnarmedAttack
	{
		Unknown,
		LeftAttack1,
		LeftAttack2,
		LeftAttack3,
		RightAttack1,
		RightAttack2,
		RightAttack3,
	}
}

/*
 * Lists eight merchants; Entries, value 8, equals their count.
 */
namespace Rogue {

	//========
	// Merchant
	//========

	public enum Merchant
	{
		Weaponsmith, Armoursmith1, Armoursmith2, Shieldsmith,
		Arrowsmith, Jewelsmith, Arcanist, Provisioner,
		Entries
	}

}

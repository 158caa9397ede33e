using Jaldalin.Utils;

namespace Rogue {
	//========================
	// Grammatic Gender
	//========================
	// Defines the gender for use in related grammatic constructs.

	public enum Articles
	{
		/// <summary>
		/// Lower-case forms come first, then the capitalised ones in the same order.
		/// </summary>
		a, an, the,
		A, An, The
	}
	public enum Pronoun
	{
		/// <summary>
		/// Each lower-case form has a capitalised twin five places later.
		/// </summary>
		he, his, a_man,	him, himself,
		He, His, A_man,	Him, Himself,
	}
}

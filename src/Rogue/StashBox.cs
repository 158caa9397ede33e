/*
 * Names five stash boxes; Entries, value 5, equals their count.
 */
using Jaldalin.XML;

namespace Rogue {
	//==========
	// Stash Box
	//==========

	public enum StashBox {
		StashBox1,StashBox2,StashBox3,StashBox4,StashBox5,Entries
	}

}

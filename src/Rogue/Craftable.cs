using Jaldalin.Utils;
using Jaldalin.XML;
using Jaldalin.Net;

namespace Rogue {
	//==========
	// Craftable
	//==========
	// A craftable type as displayed in the crafting menu.
	//
	public enum Craftable {
		OneHanders, TwoHanders, Thrown, Ranged, Shields,
		Armours, Helmets, Spaulders, Vambraces, Gloves, Boots,
		/// <summary>
		/// Entries is the count of craftable types, not a real type.
		/// </summary>
		Entries
	}
}

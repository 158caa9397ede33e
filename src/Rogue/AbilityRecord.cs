/*
 * Two enums name prefab colors (twelve, 0 to 11) and prefab effects (nine, 0 to 8).
 */
using Jaldalin.Net;
using Jaldalin.XML;

namespace Rogue {
	//========
	// Prefab
	//========

	public enum PrefabColor {
		Arcane, Blood, Death, Divine, Health, Magic, Fire, Frost, Shock, Poison,
		Disease, Elemental
	}

	public enum PrefabEffect {
		Missile, Blast, Buff1, Buff2, Burst, Dispel, Effect1, Effect2, Swirl
	}
}

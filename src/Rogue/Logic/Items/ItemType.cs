/*
 * Numbers sixteen item kinds from 0 to 15 without gaps, Armour first and Addon last.
 */
namespace Rogue.Logic.Items
{
	public enum ItemType
	{
		Armour = 0,
		Weapon = 1,
		Shield = 2,
		Arrow = 3,
		Amulet = 4,
		Ring  = 5,
		Scroll = 6,
		Potion = 7,
		Wand = 8,
        Tome = 9,
        Tool = 10,
        Food = 11,
        Coin = 12,
        Rune = 13,
        Charm = 14,
        Addon = 15
    }
}

/*
 * Names inventory window modes numbered 0 to 20 without gaps.
 */
namespace Rogue.Gfx.Windows
{
    public enum InventoryMode
    {
        Undefined = 0,
        Equip = 1,
        Unequip = 2,
        Drop = 3,
        Throw = 4,
        /// <summary>
        /// BaseModes holds 5, between Throw and Buy, so the values below it run from Undefined to
        /// Throw.
        /// </summary>
        BaseModes = 5,
        Buy = 6,
        Sell = 7,
        Repair = 8,
        Identify = 9,
        Enchant = 10,
        Craft = 11,
        Store = 12,
        Select = 13,
        SelectEnch = 14,
        DeadlyThrow = 15,
        BindRing = 16,
        Fetch = 17,
        Stash = 18,
        CopyPotion = 19,
        CopyScroll = 20
    }
}

/*
 * Names paint modes; Undefined sits at -1 so the real modes start at 0 with Floor.
 */
namespace Rogue.Gfx.Screens
{
    public enum PaintMode
    {
        Undefined = -1,
        Floor = 0,
        Overlay = 1,
        Lava = 2,
        Water = 3,
        Bridge = 4,
        Creature = 5,
        Shroom = 6,
        Blood = 7,
        Door = 8,
        ExitUp = 9,
        ExitDn = 10,
        Boulder = 11,
        Gate = 12,
        Lever = 13,
        Grave = 14,
        Torch = 15,
        Storage = 16,
        Trainer = 17,
        Trap = 18,
        Crusher = 19,
        Closer = 20,
        Alarmer = 21,
        Sign = 22,
        Pillar = 23,
        Player = 24,
        Decal = 25,
        Spawn = 26,
        Hidden = 27,
        /// <summary>
        /// The modes run without gaps from 0 to 31, and Select, Deselect, ZoomOut and Paste take
        /// the last four values.
        /// </summary>
        Select = 28,
        Deselect = 29,
        ZoomOut = 30,
        Paste = 31
    }
}

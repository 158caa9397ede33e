namespace Rogue.Logic.Knowledge
{
    /// <summary>
    /// How a spell, scroll or wand picks its target: not at all, the caster, a square under the
    /// cursor, a square or an inventory item, or an inventory item only.
    /// </summary>
    public enum TargetType
    {
        None   = 0,
        Self   = 1,
        Cursor = 2,
        Select = 3,
        Item   = 4
    }
}

/*
 * Names services numbered 0 to 10; unlike the other window enums it has no Undefined member, so
 * zero is PlayerStash.
 */
namespace Rogue.Gfx.Windows
{
    public enum ServiceType
    {
        PlayerStash = 0,
        MarketSquare = 1,
        LeosWorkshop = 2,
        ArtisanGuild = 3,
        DivinerGuild = 4,
        WizardGuild = 5,
        NibarShrine = 6,
        FubarShrine = 7,
        FrostmournInn = 8,
        ResetDungeon = 9,
        EnterDungeon = 10,
    }
}

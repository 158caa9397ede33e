/*
 * Guild service window: showing it closes the loot window if open, makes itself visible, and,
 * depending on the guild type, sets a localized description and opens the inventory window in the
 * matching mode (repair, identify or enchant).
 */
using Jaldalin.Gfx;

namespace Rogue.Gfx.Windows;

public class GuildWindow : ServiceWindow {
    public GuildWindow()
      : base("GuildWindow", 280, 0, 480, 620) {
    }

    public override AnimObject getFocusTarget() => null;

    public override void show(ServiceType type) {
        if (Singletons.lootWindow.isShown())
            Singletons.lootWindow.hide();
        this.setVisible(true);
        // Service types other than these three guilds leave the description unchanged and open no
        // inventory mode.
        switch (type) {
            case ServiceType.ArtisanGuild:
                this.setDescription(Localization.getString(StrCat.GUIDesc, Localization.ARTISAN_GUILD));
                Singletons.inventoryWindow.show(InventoryMode.Repair);
                break;
            case ServiceType.DivinerGuild:
                this.setDescription(Localization.getString(StrCat.GUIDesc, Localization.DIVINER_GUILD));
                Singletons.inventoryWindow.show(InventoryMode.Identify);
                break;
            case ServiceType.WizardGuild:
                this.setDescription(Localization.getString(StrCat.GUIDesc, Localization.WIZARD_GUILD));
                Singletons.inventoryWindow.show(InventoryMode.Enchant);
                break;
        }
    }
}

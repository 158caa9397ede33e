/*
 * Holds one schematic's name, five material amounts, heritage, schematic and statistic as a value
 * type, and fixes its display name once at construction by choosing a localization category from
 * the heritage.
 */
namespace Rogue
{
	public struct SchemaData
	{
		public SchemaData(string name, int tithril, int bearskin, int flexweave, int hardwood, int scrap, Heritage heritage, Schematic schematic, Statistic statistic)
		{
			this.name = name;
			this.tithril = tithril;
			this.bearskin = bearskin;
			this.flexweave = flexweave;
			this.hardwood = hardwood;
			this.scrap = scrap;
			this.heritage = heritage;
			this.schematic = schematic;
			this.statistic = statistic;
			// Each heritage group picks which string category the name is looked up in; for
			// example, Heritage.HARDENED_SKULL looks up name under StrCat.ArmourNames.
			switch (heritage)
			{
				case Heritage.SWORDS_N_STUFF:
				case Heritage.JUST_SMASHING:
				case Heritage.HEAVY_HITTERS:
				case Heritage.FLYING_TITHRIL:
				case Heritage.COMPLEX_TENSION:
					this.localized = Localization.getString(StrCat.WeaponNames, name);
					break;
				case Heritage.SOLID_PROTECTION:
					this.localized = Localization.getString(StrCat.ShieldNames, name);
					break;
				case Heritage.HARDENED_SKULL:
				case Heritage.SMART_CLOTHING:
					this.localized = Localization.getString(StrCat.ArmourNames, name);
					break;
				case Heritage.CRY_ON_MY_SHOULDER:
				case Heritage.BRACE_FOR_IMPACT:
				case Heritage.HAIRY_HANDGUARDS:
				case Heritage.DONT_TREAD_ON_ME:
					this.localized = Localization.getString(StrCat.AddonNames, name);
					break;
				// A heritage outside the listed cases gets no lookup and leaves localized null.
				default:
					this.localized = null;
					break;
			}
		}

		public string name;
		public int tithril;
		public int bearskin;
		public int flexweave;
		public int hardwood;
		public int scrap;
		public Heritage heritage;
		public Schematic schematic;
		public Statistic statistic;
		/// <summary>
		/// Set only by the constructor; default(SchemaData) also leaves it null, so readers must
		/// handle null.
		/// </summary>
		public string localized;
	}
}

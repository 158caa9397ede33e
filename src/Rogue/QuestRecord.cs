/*
 * Quest icons and quest types share names but not numeric values.
 */
using Jaldalin.XML;

namespace Rogue {
	//===========
	// QuestIcon
	//===========

	public enum QuestIcon {
		Undefined=-1,
		Bear,Drake,Floater,Glutopod,Infernal,Mamalob,Wraith,Banshee,AirElemental,
		EarthElemental,FireElemental,WaterElemental,
		Troll,Demonrat,
		/// <summary>
		/// Artificer is set to 16, so 14 and 15 go unused after Demonrat (13).
		/// </summary>
		Artificer=16,Equalizer,SpiderCave,Worshippers,Gurmur,Nabon,
		MainQuest,Balthar,Stealer, Marksman
	}
	public enum QuestType {
		/// <summary>
		/// Undefined is 0 here, unlike QuestIcon's -1.
		/// </summary>
		Undefined=0,
		Traveler,
		Artificer,Equalizer,SpiderCave,Worshippers,Gurmur,Nabon,
		MainQuest,Balthar,Stealer, Marksman
	}
}

/*
 * Holds one quest's settings as a value type with public fields, filled by a constructor that
 * copies each argument into the matching field; copies of a QuestData are independent.
 */
namespace Rogue
{
	public struct QuestData
	{
		/// <summary>
		/// Callers may omit the last two arguments, giving an acceptCost of 0 and a gameEvent of
		/// GameEvent.UNDEFINED.
		/// </summary>
		public QuestData(string mapFile, QuestType type, QuestIcon icon, string name, string desc, string checkDesc, string acceptDesc, string acceptLog, int acceptCost = 0, Rogue.Logic.Creatures.Player.GameEvent gameEvent = Rogue.Logic.Creatures.Player.GameEvent.UNDEFINED)
		{
			this.mapFile = mapFile;
			this.type = type;
			this.icon = icon;
			this.name = name;
			this.desc = desc;
			this.checkDesc = checkDesc;
			this.acceptDesc = acceptDesc;
			this.acceptLog = acceptLog;
			this.acceptCost = acceptCost;
			this.gameEvent = gameEvent;
		}

		public string mapFile;
		public QuestType type;
		public QuestIcon icon;
		public string name;
		public string desc;
		public string checkDesc;
		public string acceptDesc;
		public string acceptLog;
		public int acceptCost;
		public Rogue.Logic.Creatures.Player.GameEvent gameEvent;
	}
}

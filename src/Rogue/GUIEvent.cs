/*
 * Enumerates GUI actions numbered from ExitGame (0) upward, so inserting a member shifts every
 * later value.
 */
using Jaldalin.Net;

namespace Rogue {
	//=================
	// GUI Events
	//=================
	// Enums for responding to users pressing buttons.

	public enum GUIEvent {
		ExitGame,Login,Logout,PlayGame,
		LocaleEditor,DialogueEditor,DungeonEditor,
		TermsOfUse,Settings,Credits,Return,
		CreateHero,DeleteHero,SaveHero,RetireHero,JourneyOnward,
		MainMenu,LoadHighscores,
		RetireMenu,ConfigMenu,PasswordMenu,ChangePassword,
		AccountMenu,DeleteAccount,
		PlayerCheat,Broadcast,PlayerDied,PlayerWon,
		/// <summary>
		/// The save members run from SaveData (28) to SaveStatistics (33), the last value.
		/// </summary>
		SaveData,SaveSingletons,SaveAchievements,SaveHighscores,SaveKeyConfig,
		SaveStatistics
	}

}

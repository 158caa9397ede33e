namespace Rogue {

	//=================
	// Music
	//=================
	// Lists the current music
	//
	public enum Music {
		/// <summary>
		/// Undefined is -1, so LoginScreen has the value zero.
		/// </summary>
		Undefined=-1,
		LoginScreen,HeroScreen,GameScreen,MenuScreen,DeathScreen,CreditsScreen,
		ActionMusic,
		AxBalthar,AxStealer,AxSkaldir,AxMarksman
	}
}

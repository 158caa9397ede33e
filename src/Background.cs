/*
 * Enumerates three screen backgrounds, numbered 0 to 2 in declaration order.
 */
using Jaldalin.Gfx.Anims.DnD;

//===============
// Background
//===============

public enum Background {
	LoginScreen,
	GameScreen,
	DeathScreen
};

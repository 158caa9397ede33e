/*
 * Builds a full-screen layer with two views: a text summary of the player with a cause of death,
 * and a high-score list, each with buttons that send Logout, DeleteHero or JourneyOnward events to
 * the client. Making the layer visible resets it to the summary view, focuses the delete button
 * and starts the death music, while showHighscores swaps in the high-score list and the onward
 * button. The screen registers itself as input listener on its children, so handleInputEvent
 * receives their clicks, their focus traversal requests and their key and mouse events. It turns
 * clicks into client GUI events, cycles focus among the widgets that are visible, and forwards
 * scroll input to whichever scrollable area is showing. createSummaryString composes the summary
 * text from the player singleton and game statistics, returning null when there is no player.
 */
namespace Rogue.Gfx.Screens
{
	//===============================================================================================
	// DeathScreen
	//===============================================================================================
	public class DeathScreen : Jaldalin.Gfx.Anims.LayerAnim, Jaldalin.Gfx.InputListener
	{
		//-----------------------------------------------------------------------------------------
		// Constants
		//-----------------------------------------------------------------------------------------

		private const int LINES = 16;

		//-----------------------------------------------------------------------------------------
		// Members
		//-----------------------------------------------------------------------------------------

		private Jaldalin.Gfx.Anims.ImageAnim screenTitle;
		/// <summary>
		/// Holds the generated summary text; shown only in the summary view and part of the focus
		/// cycle there.
		/// </summary>
		private Jaldalin.Gfx.Anims.TextAreaAnim summaryArea;
		/// <summary>
		/// Shown only in the high-score view, where it takes the summary area's place in the focus
		/// cycle.
		/// </summary>
		private Rogue.Gfx.Anims.HighscoreAnim highscores;
		private Jaldalin.Gfx.Anims.ButtonAnim logoutButton;
		/// <summary>
		/// The delete and onward buttons share the same bottom-right position; setVisible and
		/// showHighscores keep exactly one of them visible.
		/// </summary>
		private Jaldalin.Gfx.Anims.ButtonAnim deleteButton;
		private Jaldalin.Gfx.Anims.ButtonAnim onwardButton;

		//-----------------------------------------------------------------------------------------
		// Construction
		//-----------------------------------------------------------------------------------------

		public DeathScreen() : base( name: "DeathScreen",
			                         x: 0,
			                         y: 0,
			                         w: Jaldalin.Gfx.AnimObject.screenWidth,
			                         h: Jaldalin.Gfx.AnimObject.screenHeight,
			                         align: Jaldalin.Gfx.AnimObject.Align.TopLeft )
		{
			// This call dispatches to the override below, which takes its hidden branch and stops
			// the music; it must run before the child fields are assigned, and only with false,
			// because the visible branch dereferences them.
			setVisible( false );
			// The title texture is split into one column of ten images, and setImageIndex picks
			// the row to draw.
			screenTitle = new Jaldalin.Gfx.Anims.ImageAnim(name: "TitleImage",
				                                      texture: ImageDefines.getScreenTitles(),
				                                  	  x: 400,
			                                          y: -360,
			                                          hrzImages: 1,
			                                          vrtImages: 10,
			                                          align: Jaldalin.Gfx.AnimObject.Align.Center );
			// Row 9 is the title used by the summary view; showHighscores switches to row 5 and
			// setVisible switches back.
			screenTitle.setImageIndex( 9, 0, 0 );
			addChild( screenTitle );
			// Sized for 20 lines at font size 26; longer summaries rely on the area's scroll bar,
			// which handleInputEvent drives while a button holds focus.
			summaryArea = new Jaldalin.Gfx.Anims.TextAreaAnim( name: "SummaryArea",
				                                            file: null,
				                                            x: 400,
			                                                y: 0,
			                                                w: 800,
			                                                lines: 20,
			                                                font: FontDefines.DEFAULT_FONT,
			                                                fontSize: 26, 
				                                            align: Jaldalin.Gfx.AnimObject.Align.Center );
			summaryArea.setTintColor( ColorDefines.ORANGE );
			// Registering the screen as listener is what routes this widget's focus traversal
			// events into handleInputEvent.
			summaryArea.addInputListener( this );
			addChild( summaryArea );
			highscores = new Rogue.Gfx.Anims.HighscoreAnim( x: 380,
		    	                                        y: -7,
			                                            align: Jaldalin.Gfx.AnimObject.Align.Center );
			// Registered for the same reason as the summary area, so traversal away from the list
			// can be handled here.
			highscores.addInputListener( this );
			addChild( highscores );

			// Anchored bottom-left, so it stays on screen in both views while the right-hand
			// button changes.
			logoutButton = new Jaldalin.Gfx.Anims.ButtonAnim( name: "LogoutButton",
			                                               file: null,
			                                               x: 10,
			                                               y: 12,
			                                               w: 300,
			                                               font: FontDefines.DEFAULT_FONT,
			                                               fontSize: 26,
			                                               align: Jaldalin.Gfx.AnimObject.Align.BottomLeft );
			logoutButton.addInputListener( this );
			// Button labels are looked up under the Buttons category, using the English text as
			// the key.
			logoutButton.setText( Localization.getString( StrCat.Buttons, "Logout" ) );
			addChild( logoutButton );

			// Visible only in the summary view.
			deleteButton = new Jaldalin.Gfx.Anims.ButtonAnim( name: "DeleteButton",
			                                               file: null,
			                                               x: 10,
			                                               y: 12,
			                                               w: 300,
			                                               font: FontDefines.DEFAULT_FONT,
			                                               fontSize: 26,
			                                               align: Jaldalin.Gfx.AnimObject.Align.BottomRight );
			deleteButton.addInputListener( this );
			deleteButton.setText( Localization.getString( StrCat.Buttons, "Rest in peace" ) );
			addChild( deleteButton );

			// Visible only in the high-score view.
			onwardButton = new Jaldalin.Gfx.Anims.ButtonAnim( name: "OnwardButton",
			                                               file: null,
			                                               x: 10,
			                                               y: 12,
			                                               w: 300,
			                                               font: FontDefines.DEFAULT_FONT,
			                                               fontSize: 26,
			                                               align: Jaldalin.Gfx.AnimObject.Align.BottomRight );
			onwardButton.addInputListener( this );
			onwardButton.setText( Localization.getString( StrCat.Buttons, "Journey onward" ) );
			addChild( onwardButton );
		}

		//-----------------------------------------------------------------------------------------
		// Methods
		//-----------------------------------------------------------------------------------------

		//-------------------------------------------------------------------------------------------

		public override void setEnabled( bool enabled )
		{
			// Calls the two-argument overload rather than this method, so there is no recursion;
			// the disabled state is drawn at half opacity.
			setEnabled( enabled, true );
			setOpacity( enabled ? 1.0f : 0.5f, true );
		}

		//-------------------------------------------------------------------------------------------

		public override void setVisible( bool visible )
		{
			// The base visibility changes first; the reset below then prepares the children for
			// the summary view every time the screen is shown.
			base.setVisible( visible );
			if( visible ) {
				// Brings the screen back to full opacity in case an earlier disable left it at
				// half.
				setEnabled( true );
				screenTitle.setImageIndex( 9, 0, 0 );
				// The summary is rebuilt on each show, so it reflects the player as they are now,
				// and is null if no player exists.
				summaryArea.setText( createSummaryString() );
				summaryArea.setVisible( true );
				highscores.setVisible( false );
				deleteButton.setVisible( true );
				onwardButton.setVisible( false );
				// The delete button starts with focus, which is where the forward and backward
				// focus cycles begin in this view.
				gfx.requestFocus( deleteButton );
				SoundDefines.playMusic( Music.DeathScreen );
				Singletons.client.setBackground( Background.DeathScreen );
			} else {
				// Hiding the screen only stops the music; the children keep whatever state they
				// had.
				SoundDefines.stopMusic();
			}
		}

		//-------------------------------------------------------------------------------------------

		public void showHighscores()
		{
			setEnabled( true );
			// Row 5 of the title strip is the high-score view's title.
			screenTitle.setImageIndex( 5, 0, 0 );
			// The summary area is cleared and hidden, so backward focus traversal from the logout
			// button moves to the high-score list in this view.
			summaryArea.setText( null );
			summaryArea.setVisible( false );
			highscores.setVisible( true );
			// Refreshes the list's lines each time this view opens.
			highscores.updateLines( true );
			deleteButton.setVisible( false );
			onwardButton.setVisible( true );
			// Focus moves to the only right-hand button that is now visible.
			gfx.requestFocus( onwardButton );
		}

		//-------------------------------------------------------------------------------------------

		public void handleInputEvent( Jaldalin.Gfx.InputEvent e )
		{
			// An action event with null text is a button activation; non-null text carries a focus
			// traversal request from the source widget.
			if( e.getID() == Jaldalin.Gfx.InputEvent.ACTION_EVENT ) {
				if( e.getText() == null ) {
					// The cast to object makes this a reference comparison against the stored
					// child.
					if( ( object )e.getSource() == logoutButton ) {
						// The button is disabled before the event goes out so a repeated
						// activation cannot send the same GUI event again.
						logoutButton.setEnabled( false );
						Singletons.client.handleGUIEvent( GUIEvent.Logout );
					} else if( ( object )e.getSource() == deleteButton ) {
						deleteButton.setEnabled( false );
						Singletons.client.handleGUIEvent( GUIEvent.DeleteHero );
					} else if( ( object )e.getSource() == onwardButton ) {
						onwardButton.setEnabled( false );
						Singletons.client.handleGUIEvent( GUIEvent.JourneyOnward );
					}
				} else if( e.getText().CompareTo( Jaldalin.Gfx.AnimObject.FOCUS_TRAVERSE_FORWARD ) == 0 ) {
					if( ( object )e.getSource() == logoutButton ) {
						// The visible right-hand button tells which view is active.
						if( deleteButton.isVisible() ) {
							gfx.requestFocus( deleteButton );
						} else {
							gfx.requestFocus( onwardButton );
						}
					} else if( ( object )e.getSource() == deleteButton ) {
						gfx.requestFocus( summaryArea );
					} else if( ( object )e.getSource() == onwardButton ) {
						gfx.requestFocus( highscores );
					} else if( ( object )e.getSource() == summaryArea || ( object )e.getSource() == highscores ) {
						gfx.requestFocus( logoutButton );
					}
				} else if( e.getText().CompareTo( Jaldalin.Gfx.AnimObject.FOCUS_TRAVERSE_BACKWARD ) == 0 ) {
					if( ( object )e.getSource() == logoutButton ) {
						// Summary area visibility tells which view is active, because
						// showHighscores hides it.
						if( summaryArea.isVisible() ) {
							gfx.requestFocus( summaryArea );
						} else {
							gfx.requestFocus( highscores );
						}
					} else if( ( object )e.getSource() == deleteButton ||
							   ( object )e.getSource() == onwardButton ) {
						gfx.requestFocus( logoutButton );
					} else if( ( object )e.getSource() == summaryArea ) {
						gfx.requestFocus( deleteButton );
					} else if( ( object )e.getSource() == highscores ) {
						gfx.requestFocus( onwardButton );
					}
				}
			} else if( e.getID() == Jaldalin.Gfx.InputEvent.KEY_PRESSED ||
					   e.getID() == Jaldalin.Gfx.InputEvent.KEY_HELD_DOWN ) {
				if( gfx.getFocusOwner() is Jaldalin.Gfx.Anims.ButtonAnim &&
					Jaldalin.Gfx.Anims.ScrollBarAnim.isScrollKey( e.getKey().keyCode ) ) {
					// The summary area wins when its scroll bar is showing; otherwise the
					// high-score list gets the key if it is visible.
					if( summaryArea.isScrollBarVisible() ) {
						summaryArea.handleInputEvent( e );
					} else if( highscores.isVisible() ) {
						highscores.handleInputEvent( e );
					}
				}
			} else if( e.getID() == Jaldalin.Gfx.InputEvent.MOUSE_PRESSED ) {
				// Mouse presses follow the same forwarding rule as scroll keys, but without any
				// key filter.
				if( gfx.getFocusOwner() is Jaldalin.Gfx.Anims.ButtonAnim ) {
					if( summaryArea.isScrollBarVisible() ) {
						summaryArea.handleInputEvent( e );
					} else if( highscores.isVisible() ) {
						highscores.handleInputEvent( e );
					}
				}
			} else if( e.getID() == Jaldalin.Gfx.InputEvent.FOCUS_LOST ) {
				// A focus loss is acted on only when no widget is currently requesting focus, and
				// in that case the pending focus request is cancelled.
				if( gfx.getFocusRequester() == null ) {
					gfx.cancelFocusRequest();
				}
			}
		}

		//-------------------------------------------------------------------------------------------

		public static string createSummaryString()
		{
			// Without a player there is nothing to describe, and the method returns null, which
			// setVisible passes straight to the summary area.
			if( Singletons.player != null ) {
				string talent = "";
				// Known-talent counts 1 to 7 each select their own phrase; any other count, such
				// as 0, takes the default phrase.
				switch( Singletons.player.getNumberOfKnownTalents() ) {
				      case 1:	talent += Localization.getString( StrCat.DeathScreen, "negligible talent"	); break;
				      case 2:	talent += Localization.getString( StrCat.DeathScreen, "trivial talent"		); break;
				      case 3:	talent += Localization.getString( StrCat.DeathScreen, "limited talent"		); break;
				      case 4:	talent += Localization.getString( StrCat.DeathScreen, "equitable talent"	); break;
				      case 5:	talent += Localization.getString( StrCat.DeathScreen, "considerable talent"	); break;
				      case 6:	talent += Localization.getString( StrCat.DeathScreen, "remarkable talent"	); break;
				      case 7:	talent += Localization.getString( StrCat.DeathScreen, "extraordinary talent"); break;
				    default:	talent += Localization.getString( StrCat.DeathScreen, "zero talent"			); break;
				}
				// Gold counts coins still carried plus coins spent, for example 120 carried and
				// 380 spent gives 500.
				int gold = Singletons.player.getCombinedGoldCoins() + Statistics.get( Statistic.GOLD_SPENT );
				int turns = Statistics.get( Statistic.TURNS_PLAYED );
				string causeOfDeath = Singletons.player.getCauseOfDeath();
				// With no recorded cause, a localized unknown cause is used, filled with the He
				// pronoun.
				if( causeOfDeath == null ) {
					causeOfDeath = Localization.getString( StrCat.CauseOfDeath, Localization.COD_UNKNOWN,
		                                  	Localization.getPronounString( Pronoun.He ) );
				}
				// The arguments are supplied in the positional order the summary format string
				// expects; the overload then appends the detailed sections.
				return createSummaryString( Localization.getString( StrCat.DeathScreen, Localization.DEATH_SCREEN_SUMMARY,
		                                  	Singletons.player.getName(),
		                                  	Localization.getPronounString(Pronoun.a_man),
		                                  	talent, causeOfDeath,
		                                  	Localization.getPronounString(Pronoun.He),
		                                  	gold,
		                                  	turns,
		                                  	Localization.getPronounString(Pronoun.his) ) );
			}
			return null;
		}

		//-------------------------------------------------------------------------------------------

		public static string createSummaryString( string summary )
		{
			// Returns null if either the player or the given summary is null; otherwise each
			// section is appended in a fixed order.
			if( Singletons.player != null && summary != null ) {
				//----------------------------------
				// SCORE
				summary = summary + "\n\n" + Localization.getString( StrCat.DeathScreen, "SCORE:" ) +
	                                           " " + Singletons.player.getScore() + "\n";
				//----------------------------------
				// ATTRIBUTES
				summary = summary + "\n" + Localization.getString( StrCat.DeathScreen, "ABILITIES:" ) + "\n" +
				          "- Str: " + Singletons.player.getModifiedStrength() +
				                "/" + Singletons.player.getStrength() +
					      " | Agi: " + Singletons.player.getModifiedAgility() +
							  "/" + Singletons.player.getAgility() +
					      " | Sta: " + Singletons.player.getModifiedStamina() +
					          "/" + Singletons.player.getStamina() +
					      " | Cha: " + Singletons.player.getModifiedCharisma() +
						      "/" + Singletons.player.getCharisma() + "\n";
				// RESISTANCES
				summary = summary + "\n" + Localization.getString( StrCat.DeathScreen, "RESISTANCES:" ) +"\n" +
				          "- Ph: " + Singletons.player.getModifiedPhysicalResistance( true ) + "/" +
				                     Singletons.player.getModifiedPhysicalResistance( false ) +
					    " | Fi: " + Singletons.player.getModifiedFireResistance( true ) + "/" +
							 		Singletons.player.getModifiedFireResistance( false ) +
					    " | Fr: " + Singletons.player.getModifiedFrostResistance( true ) + "/" +
							 		Singletons.player.getModifiedFrostResistance( false ) +
					    " | Sh: " + Singletons.player.getModifiedShockResistance( true ) + "/" +
							 		Singletons.player.getModifiedShockResistance( false ) +
				  	    " | Po: " + Singletons.player.getModifiedPoisonResistance( true ) + "/" +
							 		Singletons.player.getModifiedPoisonResistance( false ) +
					    " | Di: " + Singletons.player.getModifiedDiseaseResistance( true ) + "/" +
							 	 	Singletons.player.getModifiedDiseaseResistance( false ) + "\n";
				//-------------------------------------
				// EQUIPPED ITEMS
				summary = summary + "\n" + Localization.getString( StrCat.DeathScreen, "EQUIPMENT:" ) + "\n";
				// Walks every equipment slot by index; empty slots return null and are skipped.
				for( int index = 0; index < Logic.Creatures.Equipment.SLOTS; index++ ) {
					Logic.Items.Item item = Singletons.player.getEquippedItem( index );
					if( item != null ) {
						// Marking the item identified changes the player's item itself, so the
						// name printed here and any later use show its identified form.
						item.setIdentified( true );
						summary = summary + "- " + item.getLocalizedName() + "\n";
					}
				}
				//-------------------------------------
				// POSSESSED ITEMS
				summary = summary + "\n" + Localization.getString( StrCat.DeathScreen, "INVENTORY:" ) + "\n";
				// The item count is read once before the loop, and null entries are skipped.
				Logic.Items.ItemArray itemArray = Singletons.player.getItemArray();
				int count = itemArray.getItemCount();
				for( int index = 0; index < count; index++ ) {
					Logic.Items.Item item = itemArray.getItem( index );
					// Coins are left out of the inventory list because gold is already totalled in
					// the summary sentence.
					if( item != null && !(item is Logic.Items.Coin) ) {
						item.setIdentified( true );
						summary = summary + "- " + item.getLocalizedName() + "\n";
					}
				}
				//-------------------------------------
				// SPELLS & TALENTS
				if( Singletons.player.getNumberOfKnownSpells() > 0 ) {
					summary = summary + "\n" + Localization.getString( StrCat.DeathScreen, "SPELLS:" ) + "\n";
					for( int index = 0; index < Logic.Knowledge.Spells.ENTRIES; index++ ) {
						// The value looked up for each index is the key that both isSpellKnown and
						// getLocalizedName take, so every spell entry is tested in order.
						long bit = Jaldalin.Utils.BitDefines.BITSL[index];
						if( Singletons.player.isSpellKnown( bit ) ) {
							summary = summary + "- " + Logic.Knowledge.Spells.getLocalizedName( bit ) + "\n";
						}
					}
				}
				// Same pattern as spells, over the talent entries.
				if( Singletons.player.getNumberOfKnownTalents() > 0 ) {
					summary = summary + "\n" + Localization.getString( StrCat.DeathScreen, "TALENTS:" ) + "\n";
					for( int index = 0; index < Logic.Knowledge.Talents.ENTRIES; index++ ) {
						long bit = Jaldalin.Utils.BitDefines.BITSL[index];
						if( Singletons.player.isTalentKnown( bit ) ) {
							summary = summary + "- " + Logic.Knowledge.Talents.getLocalizedName( bit ) + "\n";
						}
					}
				}
				//-------------------------------------
				// KNOWLEDGE
				int amuletCount = Singletons.player.getNumberOfKnownAmulets();
				int ringCount = Singletons.player.getNumberOfKnownRings();
				int wandCount = Singletons.player.getNumberOfKnownWands();
				int scrollCount = Singletons.player.getNumberOfKnownScrolls();
				int potionCount = Singletons.player.getNumberOfKnownPotions();
				// The knowledge header appears only if some category has a known entry, and each
				// category's loop is skipped when its count is zero.
				if( amuletCount + ringCount + wandCount + scrollCount + potionCount > 0 ) {
					summary = summary + "\n" + Localization.getString( StrCat.DeathScreen, "KNOWLEDGE:" ) + "\n";
					if( amuletCount > 0 ) {
						// Amulet entries are tested in index order with the same lookup key used
						// for the name.
						for( int index = 0; index < Logic.Knowledge.Amulets.ENTRIES; index++ ) {
							long bit = Jaldalin.Utils.BitDefines.BITSL[index];
							if( Singletons.player.isAmuletKnown( bit ) ) {
								summary = summary + "- " + Logic.Knowledge.Amulets.getLocalizedName( bit ) + "\n";
							}
						}
					}
					if( ringCount > 0 ) {
						// Ring entries follow the same index-to-key pattern.
						for( int index = 0; index < Logic.Knowledge.Rings.ENTRIES; index++ ) {
							long bit = Jaldalin.Utils.BitDefines.BITSL[index];
							if( Singletons.player.isRingKnown( bit ) ) {
								summary = summary + "- " + Logic.Knowledge.Rings.getLocalizedName( bit ) + "\n";
							}
						}
					}
					if( wandCount > 0 ) {
						// Wand entries follow the same index-to-key pattern.
						for( int index = 0; index < Logic.Knowledge.Wands.ENTRIES; index++ ) {
							long bit = Jaldalin.Utils.BitDefines.BITSL[index];
							if( Singletons.player.isWandKnown( bit ) ) {
								summary = summary + "- " + Logic.Knowledge.Wands.getLocalizedName( bit ) + "\n";
							}
						}
					}
					if( scrollCount > 0 ) {
						// Scroll entries follow the same index-to-key pattern.
						for( int index = 0; index < Logic.Knowledge.Scrolls.ENTRIES; index++ ) {
							long bit = Jaldalin.Utils.BitDefines.BITSL[index];
							if( Singletons.player.isScrollKnown( bit ) ) {
								summary = summary + "- " + Logic.Knowledge.Scrolls.getLocalizedName( bit ) +"\n";
							}
						}
					}
					if( potionCount > 0 ) {
						// Potion entries follow the same index-to-key pattern.
						for( int index = 0; index < Logic.Knowledge.Potions.ENTRIES; index++ ) {
							long bit = Jaldalin.Utils.BitDefines.BITSL[index];
							if( Singletons.player.isPotionKnown( bit ) ) {
								summary = summary + "- " + Logic.Knowledge.Potions.getLocalizedName( bit ) + "\n";
							}
						}
					}
				}
				// Every section above ends with a newline, and each header is preceded by a blank
				// line.
				return summary;
			}
			return null;
		}
	}
}

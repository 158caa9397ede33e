using System;
using System.Collections.Generic;

using UnityEngine;

using Jaldalin.Utils;
using Jaldalin.XML;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Gfx.Anims;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Knowledge;
using Rogue.Logic.Items;
using Rogue.Logic.Dungeons;

namespace Rogue.Gfx.Windows
{
	/// <summary>
	/// Registers itself as input listener on its close button and as anim listener on itself, so
	/// close-button events and the end of its own slide both come back into this class.
	/// </summary>
	public class DialogueWindow : WindowAnim, AnimListener, InputListener
	{
		/// <summary>
		/// Number of text lines: slot 0 holds the prompt or response, slots 1 to 3 hold choices;
		/// textAnims, tintColors, dataNodes, the pointer bounds and the mouse hover band are all
		/// sized from it.
		/// </summary>
		private const int LINES = 4;
		/// <summary>
		/// Wrap width used only for the single free text block of tutorials, the verdict and death;
		/// choice lines are set with a width of 0.
		/// </summary>
		private const int WRAP_WIDTH = 624;
		private const int LINE_HEIGHT = 38;
		private const int POINTER_X = 192;
		/// <summary>
		/// Pointer top offset: the pointer is placed at 27 + choice * 38, 7 below the top of the
		/// line it marks.
		/// </summary>
		private const int POINTER_Y = 27;

		/// <summary>
		/// Portrait for ordinary speakers; hidden for the player, the genie illusion and the
		/// non-dialogue modes.
		/// </summary>
		private CreatureAnim	creatureAnim;
		/// <summary>
		/// Fixed portrait strip: image 0 is used for tutorials, the verdict, the player and the
		/// genie, image 1 for the death screen.
		/// </summary>
		private ImageAnim		portraits;
		/// <summary>
		/// Choice marker whose image index encodes both the line colour and whether it is drawn
		/// pressed.
		/// </summary>
		private ImageAnim		pointer;
		private TextAnim		textArea;
		private TextAnim[]		textAnims;
		/// <summary>
		/// XML node behind each line, same index as textAnims; handleEnterButton reads the result,
		/// next, threshold and text attributes from the chosen slot.
		/// </summary>
		private XMLNode[]		dataNodes;
		/// <summary>
		/// Colour last given to each line, kept so setPointer can pick the pointer image that
		/// matches the marked line.
		/// </summary>
		private Color32[]		tintColors;
		private ButtonAnim		closeButton;
		
		/// <summary>
		/// Last mode set by a show method; hide does not reset it, so escape handling, turn
		/// skipping and focus rules keep following it until the next show call.
		/// </summary>
		private DialogueMode	mode;
		private Tutorial		tutorial;
		private Creature		creature;
		/// <summary>
		/// Index of the marked line; 0 means no choice is marked, otherwise 1 to 3.
		/// </summary>
		private int				choice;
		/// <summary>
		/// Runs the slide in and slide out; its end events are filtered in handleAnimEvent by
		/// comparing the mutator.
		/// </summary>
		private Mutator			mover;
		/// <summary>
		/// True from the first show call until hide or the death close; guards the slide so
		/// repeated show calls do not restart it.
		/// </summary>
		private bool			shown;
		/// <summary>
		/// Resting y the slide ends at; the constructor's y argument is stored here rather than
		/// used as the start position.
		/// </summary>
		private int				showY;
		/// <summary>
		/// Set by a left press over a choice and cleared on release or when the cursor leaves that
		/// line; while set, hovering does not move the pointer.
		/// </summary>
		private bool			leftPressed;

		/// <summary>
		/// Starts at y -192, equal to its own height of 192, which is the same hidden position hide
		/// slides to and handleAnimEvent checks for.
		/// </summary>
		public DialogueWindow(int x, int y, Align align) : base("DialogueWindow", null, x, -192, 840, 192, align)
		{
			this.setClickable(true);
			this.setZOffset(1.5f);
			
			this.showY = y;
			// No tutorial is active until showTutorial sets one; the other show methods reset it
			// to this value.
			this.tutorial = Tutorial.UNDEFINED;
			
			// Created hidden; showDialogue shows it only when the speaker is neither the player
			// nor the genie illusion.
			this.creatureAnim = new CreatureAnim("Portrait", -8, -40, Align.Left);
			this.creatureAnim.setAnimScale(1.0f);
			this.creatureAnim.setVisible(false);
			this.addChild(this.creatureAnim);
			
			// Created hidden; each show method that uses a fixed portrait picks the image index
			// and reveals it.
			this.portraits = new ImageAnim("Portraits", ImageDefines.PORTRAITS, 24, 24, 2, 1, Align.TopLeft);
			this.portraits.setVisible(false);
			this.addChild(this.portraits);
			
			// Pointer images are laid out 4 by 2: indices 0 to 3 are the colour variants picked in
			// setPointer, and the mouse handlers add the horizontal image count to switch to the
			// pressed variant.
			this.pointer = new ImageAnim("TextPointer", "rogue/images/interface/textPointer",
				POINTER_X, 0, 4, 2, Align.TopLeft);
			this.pointer.setVisible(false);
			this.addChild(this.pointer);
			
			this.textArea = new TextAnim("TutorialText", POINTER_X, 20,
				null, FontDefines.DEFAULT_FONT, 30, Align.TopLeft);
			this.textArea.setTintColor(ColorDefines.DESC);
			this.addChild(this.textArea);
			
			this.tintColors = new Color32[LINES];
			this.tintColors[0] = ColorDefines.ORANGE;
			this.tintColors[1] = this.tintColors[2] = this.tintColors[3] = ColorDefines.DESC;
			
			this.textAnims = new TextAnim[LINES];
			for(int i = 0 ; i < LINES ; i++)
			{
				this.textAnims[i] = new TextAnim("TextAnim" + i, (i == 0 ? POINTER_X : POINTER_X + 36),
					20 + i * LINE_HEIGHT, null, FontDefines.DEFAULT_FONT, 30, Align.TopLeft);
				this.textAnims[i].setTintColor(this.tintColors[i]);
				this.addChild(this.textAnims[i]);
			}
			
			// Empty until showDialogue fills it; show clears it before each layout.
			this.dataNodes = new XMLNode[LINES];
			
			// Sits at the bottom right; its text is set per mode and it stays hidden for the
			// verdict and for dialogues spoken by the player.
			this.closeButton = new ButtonAnim("CloseButton", null, 10, 10, 120, FontDefines.DEFAULT_FONT, 26, Align.BottomRight);
			this.closeButton.addInputListener(this);
			this.closeButton.setEnabled(true);
			this.addChild(this.closeButton);

			// The mutator moves this window itself, so the slide changes the window's own
			// position.
			this.mover = new Mutator(this);
			
			// Needed so handleAnimEvent learns when the slide out ends and can make the window
			// invisible.
			this.addAnimListener(this);
		}

		// translates dialogues, results, requests and feedback
		private string parseString(string title, Creature creature)
		{
			if(title != null)
			{
				string result = title;
				
				// The checks use StartsWith, so where one key is a prefix of another the longer
				// one is tested first: STR_YES_PLEASE comes before STR_YES and STR_NO_THANKS
				// before STR_NO, and STR_FUBAR explicitly skips STR_FUBAR_SOUL_MATE so that key
				// reaches its own branch further down.
				if(result.StartsWith("STR_INTRO_BORED")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_BORED"); }
				else if(result.StartsWith("STR_INTRO_STERN")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_STERN"); }
				else if(result.StartsWith("STR_INTRO_SHADY")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_SHADY"); }
				else if(result.StartsWith("STR_INTRO_TOUGH")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_TOUGH"); }
				else if(result.StartsWith("STR_INTRO_POMPOUS")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_POMPOUS"); }
				else if(result.StartsWith("STR_INTRO_PIOUS")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_PIOUS"); }
				else if(result.StartsWith("STR_INTRO_HOLIER")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_HOLIER"); }
				else if(result.StartsWith("STR_INTRO_RUGGED")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_RUGGED"); }
				
				else if(result.StartsWith("STR_ASK_NAME_1")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ASK_NAME_1"); }
				else if(result.StartsWith("STR_ASK_NAME_2")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ASK_NAME_2"); }
				else if(result.StartsWith("STR_TELL_NAME_1")) { result = Localization.getString(StrCat.DialogueWindow, "STR_TELL_NAME_1"); }
				else if(result.StartsWith("STR_TELL_NAME_2")) { result = Localization.getString(StrCat.DialogueWindow, "STR_TELL_NAME_2"); }
				else if(result.StartsWith("STR_SAY_PLAYER")) { result = Localization.getString(StrCat.DialogueWindow, "STR_SAY_PLAYER"); }
				else if(result.StartsWith("STR_SAY_ALIAS")) { result = Localization.getString(StrCat.DialogueWindow, "STR_SAY_ALIAS"); }
				else if(result.StartsWith("STR_MEET_PLAYER")) { result = Localization.getString(StrCat.DialogueWindow, "STR_MEET_PLAYER"); }
				else if(result.StartsWith("STR_MEET_ALIAS")) { result = Localization.getString(StrCat.DialogueWindow, "STR_MEET_ALIAS"); }
				
				else if(result.StartsWith("STR_ASK_JOB_1")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ASK_JOB_1"); }
				else if(result.StartsWith("STR_ASK_JOB_2")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ASK_JOB_2"); }
				else if(result.StartsWith("STR_SECRET")) { result = Localization.getString(StrCat.DialogueWindow, "STR_SECRET"); }
				else if(result.StartsWith("STR_ARCHER")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ARCHER"); }
				else if(result.StartsWith("STR_BOWMAN")) { result = Localization.getString(StrCat.DialogueWindow, "STR_BOWMAN"); }
				else if(result.StartsWith("STR_MARKSMAN")) { result = Localization.getString(StrCat.DialogueWindow, "STR_MARKSMAN"); }
				else if(result.StartsWith("STR_CLERIC")) { result = Localization.getString(StrCat.DialogueWindow, "STR_CLERIC"); }
				else if(result.StartsWith("STR_FIGHTER")) { result = Localization.getString(StrCat.DialogueWindow, "STR_FIGHTER"); }
				else if(result.StartsWith("STR_HENCHMAN")) { result = Localization.getString(StrCat.DialogueWindow, "STR_HENCHMAN"); }
				else if(result.StartsWith("STR_MERCHANT_1")) { result = Localization.getString(StrCat.DialogueWindow, "STR_MERCHANT_1"); }
				else if(result.StartsWith("STR_MERCHANT_2")) { result = Localization.getString(StrCat.DialogueWindow, "STR_MERCHANT_2"); }
				else if(result.StartsWith("STR_PALADIN")) { result = Localization.getString(StrCat.DialogueWindow, "STR_PALADIN"); }
				else if(result.StartsWith("STR_PRIEST")) { result = Localization.getString(StrCat.DialogueWindow, "STR_PRIEST"); }
				else if(result.StartsWith("STR_RANGER")) { result = Localization.getString(StrCat.DialogueWindow, "STR_RANGER"); }
				else if(result.StartsWith("STR_WARLOCK")) { result = Localization.getString(StrCat.DialogueWindow, "STR_WARLOCK"); }
				else if(result.StartsWith("STR_WARRIOR")) { result = Localization.getString(StrCat.DialogueWindow, "STR_WARRIOR"); }
				else if(result.StartsWith("STR_WIZARD")) { result = Localization.getString(StrCat.DialogueWindow, "STR_WIZARD"); }
				
				else if(result.StartsWith("STR_INTRO_1")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_1"); }
				else if(result.StartsWith("STR_INTRO_2")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_2"); }
				else if(result.StartsWith("STR_INTRO_3")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_3"); }
				else if(result.StartsWith("STR_INTRO_4")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_4"); }
				else if(result.StartsWith("STR_INTRO_5")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_5"); }
				else if(result.StartsWith("STR_INTRO_6")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_6"); }
				
				else if(result.StartsWith("STR_TAUNT_1")) { result = Localization.getString(StrCat.DialogueWindow, "STR_TAUNT_1"); }
				else if(result.StartsWith("STR_WARNING_1")) { result = Localization.getString(StrCat.DialogueWindow, "STR_WARNING_1"); }
				else if(result.StartsWith("STR_ATTACK_1")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ATTACK_1"); }
				else if(result.StartsWith("STR_ATTACK_2")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ATTACK_2"); }
				else if(result.StartsWith("STR_ATTACK_3")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ATTACK_3"); }
				else if(result.StartsWith("STR_ATTACK_4")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ATTACK_4"); }
				else if(result.StartsWith("STR_ATTACK_5")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ATTACK_5"); }
				else if(result.StartsWith("STR_ATTACK_6")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ATTACK_6"); }
				else if(result.StartsWith("STR_ATTACK_7")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ATTACK_7"); }
				else if(result.StartsWith("STR_ATTACK_8")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ATTACK_8"); }
				else if(result.StartsWith("STR_FUBAR") && !result.StartsWith("STR_FUBAR_SOUL_MATE")) { result = Localization.getString(StrCat.DialogueWindow, "STR_FUBAR"); }
				
				else if(result.StartsWith("STR_ASK_MASTER")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ASK_MASTER"); }
				else if(result.StartsWith("STR_TELL_YOU_CANT")) { result = Localization.getString(StrCat.DialogueWindow, "STR_TELL_YOU_CANT"); }
				
				else if(result.StartsWith("STR_INTIMIDATE")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTIMIDATE"); }
				else if(result.StartsWith("STR_PERSUADE")) { result = Localization.getString(StrCat.DialogueWindow, "STR_PERSUADE"); }
				
				else if(result.StartsWith("STR_INTRO_SCARED")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_SCARED"); }
				else if(result.StartsWith("STR_INTRO_SMITTEN")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_SMITTEN"); }
				else if(result.StartsWith("STR_BREAK_UP_1")) { result = Localization.getString(StrCat.DialogueWindow, "STR_BREAK_UP_1"); }
				else if(result.StartsWith("STR_BREAK_UP_2")) { result = Localization.getString(StrCat.DialogueWindow, "STR_BREAK_UP_2"); }
				
				else if(result.StartsWith("STR_INTRO_SOUL_MATE")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_SOUL_MATE"); }
				else if(result.StartsWith("STR_ATTACK_SOUL_MATE")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ATTACK_SOUL_MATE"); }
				else if(result.StartsWith("STR_FUBAR_SOUL_MATE")) { result = Localization.getString(StrCat.DialogueWindow, "STR_FUBAR_SOUL_MATE"); }
				
				else if(result.StartsWith("STR_ASK_TRICKS")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ASK_TRICKS"); }
				else if(result.StartsWith("STR_ASK_MOVES")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ASK_MOVES"); }
				else if(result.StartsWith("STR_SHOW_WARES")) { result = Localization.getString(StrCat.DialogueWindow, "STR_SHOW_WARES"); }
				else if(result.StartsWith("STR_IDENTIFY")) { result = Localization.getString(StrCat.DialogueWindow, "STR_IDENTIFY"); }
				else if(result.StartsWith("STR_TELL_PERHAPS")) { result = Localization.getString(StrCat.DialogueWindow, "STR_TELL_PERHAPS"); }
				
				else if(result.StartsWith("STR_INTRO_TRICKS")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_TRICKS"); }
				else if(result.StartsWith("STR_INTRO_MOVES")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_MOVES"); }
				
				else if(result.StartsWith("STR_ASK_SPELLS_1")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ASK_SPELLS_1"); }
				else if(result.StartsWith("STR_ASK_SPELLS_2")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ASK_SPELLS_2"); }
				else if(result.StartsWith("STR_TELL_SPELLS")) { result = Localization.getString(StrCat.DialogueWindow, "STR_TELL_SPELLS"); }
				else if(result.StartsWith("STR_ASK_TEACH_OTHER")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ASK_TEACH_OTHER"); }
				else if(result.StartsWith("STR_INTRO_LESSON")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_LESSON"); }
				
				else if(result.StartsWith("STR_INTRO_READY")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_READY"); }
				else if(result.StartsWith("STR_INTRO_GO_AWAY")) { result = Localization.getString(StrCat.DialogueWindow, "STR_INTRO_GO_AWAY"); }
				else if(result.StartsWith("STR_CONFIRM")) { result = Localization.getString(StrCat.DialogueWindow, "STR_CONFIRM"); }
				else if(result.StartsWith("STR_YES_PLEASE")) { result = Localization.getString(StrCat.DialogueWindow, "STR_YES_PLEASE"); }
				else if(result.StartsWith("STR_NO_THANKS")) { result = Localization.getString(StrCat.DialogueWindow, "STR_NO_THANKS"); }
				else if(result.StartsWith("STR_YES")) { result = Localization.getString(StrCat.DialogueWindow, "STR_YES"); }
				else if(result.StartsWith("STR_NO")) { result = Localization.getString(StrCat.DialogueWindow, "STR_NO"); }
				else if(result.StartsWith("STR_OF_COURSE")) { result = Localization.getString(StrCat.DialogueWindow, "STR_OF_COURSE"); }
				else if(result.StartsWith("STR_ALLRIGHT")) { result = Localization.getString(StrCat.DialogueWindow, "STR_ALLRIGHT"); }
				else if(result.StartsWith("STR_CERTAINLY")) { result = Localization.getString(StrCat.DialogueWindow, "STR_CERTAINLY"); }
				else if(result.StartsWith("STR_WHATEVER")) { result = Localization.getString(StrCat.DialogueWindow, "STR_WHATEVER"); }
				else if(result.StartsWith("STR_RETHINK")) { result = Localization.getString(StrCat.DialogueWindow, "STR_RETHINK"); }
				
				else if(result.StartsWith("STR_TEACH_TALENT")) { result = Localization.getString(StrCat.DialogueWindow, "STR_TEACH_TALENT"); }
				else if(result.StartsWith("STR_TEACH_SPELL")) { result = Localization.getString(StrCat.DialogueWindow, "STR_TEACH_SPELL"); }
				
				// Talents
				else if(result.StartsWith("STR_ASK_TEACH_TALENT_"))
				{
					// The prefix is 21 characters long, so a length of 22 or 23 means a one or two
					// digit index; "STR_ASK_TEACH_TALENT_12" has length 23 and Substring(21)
					// yields "12".
					if(result.Length == 22 || result.Length == 23)
					{
						// 0-99
						try
						{
							// A suffix that is not a number makes Int32.Parse throw; the exception
							// is swallowed and the key text is kept as the result.
							int talent = Int32.Parse(result.Substring(21));
							// An index outside 0 to Talents.ENTRIES - 1 also leaves the key text
							// unchanged.
							if(talent >= 0 && talent < Talents.ENTRIES)
							{
								// The index selects the BITSL entry, whose localized talent name
								// fills the sentence.
								result = Localization.getString(StrCat.DialogueWindow, "I would like to learn this '%s'.", Talents.getLocalizedName(BitDefines.BITSL[talent]));
							}
						}
						catch(Exception) { }
					}
				}
				
				// Spells
				else if(result.StartsWith("STR_ASK_TEACH_SPELL_"))
				{
					// This prefix is 20 characters long, so "STR_ASK_TEACH_SPELL_5" has length 21
					// and the index starts at position 20.
					if(result.Length == 21 || result.Length == 22)
					{
						// 0-99
						try
						{
							// As with talents, a non-numeric suffix falls into the catch and keeps
							// the key text.
							int spell = Int32.Parse(result.Substring(20));
							// Out-of-range spell indices leave the key text unchanged.
							if(spell >= 0 && spell < Spells.ENTRIES)
							{
								result = Localization.getString(StrCat.DialogueWindow, "Can you teach me this '%s' spell?", Spells.getLocalizedName(BitDefines.BITSL[spell]));
							}
						}
						catch(Exception) { }
					}
				}
				
				// Player placeholders use the global player, so they work for any title regardless
				// of which creature is speaking.
				if(result.IndexOf("STR_PLAYER") >= 0) { result = result.Replace("STR_PLAYER", Singletons.player.getName()); }
				// STR_ALIAS picks the female or male alias string by the player's sex.
				if(result.IndexOf("STR_ALIAS") >= 0) { string alias = Singletons.player.isFemale() ? Localization.getString(StrCat.DialogueWindow, "STR_FEMALE_ALIAS") : Localization.getString(StrCat.DialogueWindow, "STR_MALE_ALIAS"); result = result.Replace("STR_ALIAS", alias); }
				// Creature placeholders read the creature argument, so callers must pass the
				// speaking creature whenever a title may contain STR_NAME, STR_MAN, STR_HIM,
				// STR_HIS, STR_HIMSELF or STR_MASTER.
				if(result.IndexOf("STR_NAME") >= 0) { result = result.Replace("STR_NAME", creature.getLocalizedName()); }
				if(result.IndexOf("STR_MAN") >= 0) { string man = creature.isFemale() ? Localization.getString(StrCat.DialogueWindow, "STR_WOMAN") : Localization.getString(StrCat.DialogueWindow, "STR_MAN"); result = result.Replace("STR_MAN", man); }
				// STR_HIMSELF must be replaced before STR_HIM, because STR_HIM is its prefix; in
				// the other order the reflexive placeholder would become the object pronoun
				// followed by "SELF".
				if(result.IndexOf("STR_HIMSELF") >= 0) { string himself = creature.isFemale() ? Localization.getString(StrCat.Grammar, Localization.PRONOUN_herself) : Localization.getString(StrCat.Grammar, Localization.PRONOUN_himself); result = result.Replace("STR_HIMSELF", himself); }
				// The female form uses the her pronoun and the male form the him pronoun from the
				// grammar category.
				if(result.IndexOf("STR_HIM") >= 0) { string him = creature.isFemale() ? Localization.getString(StrCat.Grammar, Localization.PRONOUN_her) : Localization.getString(StrCat.Grammar, Localization.PRONOUN_him); result = result.Replace("STR_HIM", him); }
				if(result.IndexOf("STR_HIS") >= 0) { string his = creature.isFemale() ? Localization.getString(StrCat.Grammar, Localization.PRONOUN_hers) : Localization.getString(StrCat.Grammar, Localization.PRONOUN_his); result = result.Replace("STR_HIS", his); }
				
				// STR_MASTER names the creature's first friend, or a generic word when it has
				// none.
				if(result.IndexOf("STR_MASTER") >= 0)
				{
					// Stays null if the friend id does not resolve to a creature or that creature
					// is not Human; String.Replace with a null replacement removes the placeholder
					// altogether.
					string master = null;
					
					// Only a creature with no first friend at all gets the generic localized
					// master text.
					if(creature.getFriend(0) != null)
					{
						Creature c = Singletons.area.getCreature(creature.getFriend(0));
						if(c != null)
						{
							if(c is Human)
							{
								// An unknown human master receives a random alias and is marked
								// known, the same step SET_KNOWN performs, so its name is the one
								// shown.
								if(!c.isKnown() && c.getDialogue() != null)
								{
									c.getDialogue().setAlias(Human.getRandomName(c.isFemale()));
									c.setKnown(true); // high priority in order to display actual name
								}
								
								master = c.getLocalizedName();
							}
						}
					}
					else
					{
						master = Localization.getString(StrCat.DialogueWindow, "STR_MASTER");
					}
					
					result = result.Replace("STR_MASTER", master);
				}
				
				return result;
			}

			// Reached only for a null title.
			return "null";
		}

		public bool isShown()
		{
			return this.shown;
		}
		
		/// <summary>
		/// Reflects the last show call, even after hide has slid the window away.
		/// </summary>
		public DialogueMode getMode()
		{
			return this.mode;
		}
		
		public Tutorial getTutorial()
		{
			return this.tutorial;
		}
		
		/// <summary>
		/// Null in tutorial, verdict and death modes; set only by showDialogue.
		/// </summary>
		public Creature getCreature()
		{
			return this.creature;
		}

		/// <summary>
		/// Lists result names for dialogue nodes: a fixed set, an extra set only when running
		/// inside the Unity editor, then "LEARN_" joined with every TALENTS and SPELLS entry. Among
		/// these, handleEnterButton does not act on "(Clear)" or SET_FRIEND; SET_FRIEND only
		/// colours its line green in showDialogue.
		/// </summary>
		public static List<string> getResultStrings()
		{
			List<string> results = new List<string>();

			results.Add("(Clear)");
			results.Add("SET_KNOWN");
			results.Add("SET_ENEMY");
			results.Add("SET_FRIEND");
			results.Add("INTIMIDATE");
			results.Add("PERSUADE");
            results.Add("SHOW_WARES");
			results.Add("IDENTIFY");
			results.Add("ABORT_QUEST");
			results.Add("FINISH_QUEST");
			results.Add("CLOSE_DIALOGUE");
			
			// internal use only
			if(Application.isEditor)
			{
				results.Add("SET_FIRST_WISH");
				results.Add("SET_SECOND_WISH");
				results.Add("SET_THIRD_WISH");
                results.Add("SET_THREE_WISHES");

				results.Add("SET_DWARFAGEDDON");

				results.Add("SET_FINAL_PHASE_2");
				results.Add("SET_FINAL_PHASE_3");
				results.Add("SET_FINAL_PHASE_4");
				results.Add("SET_CRUEL");
				results.Add("SET_FAIR");
				results.Add("SET_GENTLE");
				results.Add("SET_VERDICT");
				
				results.Add("STEAL_RING_1");
				results.Add("STEAL_RING_2");
			}

			// Built from the same arrays that showDialogue and handleEnterButton match with
			// EndsWith, so every listed LEARN_ name resolves to a talent or spell index there.
			for(int i = 0 ; i < TALENTS.Length ; i++)
			{
				results.Add("LEARN_" + TALENTS[i]);
			}
			
			for(int i = 0 ; i < SPELLS.Length ; i++)
			{
				results.Add("LEARN_" + SPELLS[i]);
			}

			return results;
		}
		
		/// <summary>
		/// Clears the panel for new content and slides it in only if it is not already shown;
		/// callers reveal the parts they need afterwards. Because showDialogue calls this for every
		/// node, moving to the next node inside an open window only wipes the lines and does not
		/// replay the slide.
		/// </summary>
		private void show()
		{
			// Choice 0 hides the pointer and resets the choice, so a stale choice cannot be
			// confirmed before new lines exist.
			this.setPointer(0);
			
			this.creatureAnim.setVisible(false);
			this.portraits.setVisible(false);
			
			this.textArea.setVisible(false);
			
			for(int i = 0 ; i < LINES ; i++)
			{
				this.textAnims[i].setVisible(false);
			}
			
			// Clearing the node slots keeps a line that is not refilled from acting on an XML node
			// from the previous layout.
			for(int i = 0 ; i < dataNodes.Length ; i++)
			{
				this.dataNodes[i] = null;
			}
			
			// Hidden by default; tutorial, death and most dialogues show it again with their own
			// text.
			this.closeButton.setVisible(false);

			if(!this.shown)
			{
				this.shown = true;
				// Stopping and clearing drops any slide still running, such as an unfinished hide;
				// the new slide always starts from the hidden position.
				this.mover.stop();
				this.mover.clearMutations();
				
				// overshoot
				this.mover.addMutation(new Mutation(300L, new Position(this.getX(), -this.getHeight()),
					new Position(this.getX(), this.showY + 16), Mutation.Movement.Linear));
				// Bounce sequence: with showY 40 the window goes from -192 to 56 in 300, up to 32
				// in 100, down to 44 in 50 and back to 40 in 50, 500 in total.
				this.mover.addMutation(new Mutation(100L, new Position(this.getX(), this.showY + 16),
					new Position(this.getX(), this.showY - 8), Mutation.Movement.Linear));
				this.mover.addMutation(new Mutation(50L, new Position(this.getX(), this.showY - 8),
					new Position(this.getX(), this.showY + 4), Mutation.Movement.Linear));
				this.mover.addMutation(new Mutation(50L, new Position(this.getX(), this.showY + 4),
					new Position(this.getX(), this.showY), Mutation.Movement.Linear));
				
				// Made visible before starting, because handleAnimEvent may have hidden it after
				// the last slide out.
				this.setVisible(true);
				this.mover.start();
				SoundDefines.playSound(Sound.ShowWindow, null, null);
			}
		}
		
		/// <summary>
		/// Slides the window back to the hidden position over 150 and clears shown at once, so a
		/// second call does nothing; the window only becomes invisible when handleAnimEvent sees
		/// the slide end.
		/// </summary>
		public void hide()
		{
			if(this.shown)
			{
				this.shown = false;
				this.mover.stop();
				this.mover.clearMutations();
				
				this.mover.addMutation(new Mutation(150L, new Position(this.getX(), this.showY),
					new Position(this.getX(), -this.getHeight()), Mutation.Movement.Linear));
				this.mover.start();
				SoundDefines.playSound(Sound.HideWindow, null, null);
				
				// Focus returns to the game screen unless in death mode or when the game screen is
				// not visible, and closing a conversation also passes the turn.
				if(this.mode != DialogueMode.Death && Singletons.gameScreen.isVisible())
				{
					gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
					if(this.mode == DialogueMode.Dialogue) GameLogic.skipTurn();
				}
			}
		}
		
		/// <summary>
		/// Each tutorial is shown at most once: it is marked completed before it is displayed, and
		/// an already completed tutorial leaves the window unchanged.
		/// </summary>
		public void showTutorial(Tutorial tutorial)
		{
			if(!Achievements.isCompleted(tutorial))
			{
				Achievements.setCompleted(tutorial, true);
				this.mode = DialogueMode.Tutorial;
				this.tutorial = tutorial;
				// No speaker, so creature placeholders and the dialogue escape path are not used
				// in this mode.
				this.creature = null;
				
				this.show();
				
				// tutorials have exactly one portrait
				this.portraits.setImageIndex(0, 0, 0);
				this.portraits.setVisible(true);
				
				// The tutorial text is wrapped at WRAP_WIDTH in the free text block; the four
				// lines stay hidden.
				this.textArea.setText(Achievements.getTutorialDesc(tutorial), WRAP_WIDTH);
				this.textArea.setVisible(true);

				this.closeButton.setText(Localization.getString(StrCat.Buttons, "Okay"));
				this.closeButton.setVisible(true);
				// The close button takes focus, and handleInputEvent refuses to let it lose focus
				// while a tutorial is shown.
				gfx.requestFocus(this.closeButton);
			}
		}
		
		public void showDialogue(Creature creature)
		{
			if(creature != null && creature.getDialogue() != null)
			{
				this.mode = DialogueMode.Dialogue;
				this.tutorial = Tutorial.UNDEFINED;
				this.creature = creature;
				
				Dialogue dialogue = creature.getDialogue();
				XMLTree data = dialogue.getData();
				
				if(data != null)
				{
					XMLNode root = data.getRoot();
					if(root != null)
					{
						// The entry is the id of the node to show; handleEnterButton and
						// handleEscapeButton change it to move through the tree.
						String entry = dialogue.getEntry();
						if(entry != null)
						{
							// Runs once the entry is known; if no node matches the id, the window
							// is still cleared and slid in, but with no lines.
							this.show();
							
							XMLNode intro = root.findChildByAttribute("id", entry);
							if(intro != null)
							{
								string title = intro.getAttribute("title");
								this.textAnims[0].setText(this.parseString(title, creature), 0);
								this.textAnims[0].setVisible(true);
								// Slot 0 keeps the node itself; only slots 1 to 3 are ever read
								// back when confirming.
								this.dataNodes[0] = intro;
								
								// find choices
								int lineCount = 1;
								XMLNode child = intro.getChild();
								// The loop walks the siblings with getNext exactly as many times
								// as countChildren reports.
								int children = intro.countChildren();
								
								for(int i = 0 ; i < children ; i++)
								{
									// A null text means the choice is skipped; the filters below
									// set it to null to hide an option.
									string desc = this.parseString(child.getAttribute("title"), creature);
									Color32 color = ColorDefines.DESC;
									string next = child.getAttribute("next");
									string result = child.getAttribute("result");
									
									// A child leading to fourth_wish_0 is tested only against the
									// challenge, so its result attribute is not checked for
									// colours or other filters.
									if(next != null && next.CompareTo("fourth_wish_0") == 0)
									{
										// hide this option once the Dwarfageddon challenge is completed
										if(Achievements.isCompleted(Challenge.DWARFAGEDDON))
										{
											desc = null;
										}
									}
									else if(result != null && result.Length > 0)
									{
										// The result decides the line colour: red for SET_ENEMY,
										// green for SET_FRIEND, the enchant colour for an
										// available INTIMIDATE or PERSUADE; setPointer later maps
										// these colours to pointer images.
										if(result.CompareTo("SET_ENEMY") == 0)
										{
											color = ColorDefines.RED;
										}
										else if(result.CompareTo("SET_FRIEND") == 0)
										{
											color = ColorDefines.GREEN;
										}
										else if(result.CompareTo("INTIMIDATE") == 0)
										{
											// Default strength requirement of 10, replaced by the
											// node's threshold attribute when present.
											int threshold = 10;
											if(child.getAttribute("threshold") != null)
											{
												threshold = child.getIntAttribute("threshold");
											}
											
											// Intimidation is offered only to a male player facing
											// a female creature with strength at or above the
											// threshold; handleEnterButton checks the same sex
											// pairing again before rolling.
											if(creature.isFemale() && Singletons.player.isMale() && Singletons.player.getModifiedStrength() >= threshold)
											{
												color = ColorDefines.ENCHANT;
											}
											else
											{
												desc = null;
											}
										}
										else if(result.CompareTo("PERSUADE") == 0)
										{
											// Default charisma requirement of 10, replaced by the
											// node's threshold attribute when present.
											int threshold = 10;
											if(child.getAttribute("threshold") != null)
											{
												threshold = child.getIntAttribute("threshold");
											}
											
											// Persuasion mirrors intimidation: a female player, a
											// male creature and charisma at or above the
											// threshold, otherwise the option is hidden.
											if(creature.isMale() && Singletons.player.isFemale() && Singletons.player.getModifiedCharisma() >= threshold)
											{
												color = ColorDefines.ENCHANT;
											}
											else
											{
												desc = null;
											}
										}
										else if(result.CompareTo("SET_FIRST_WISH") == 0)
										{
											// Each wish option disappears once its game event has
											// been recorded, which handleEnterButton does when the
											// wish is granted.
											if(Singletons.player.isCompleted(Player.GameEvent.FIRST_WISH))
											{
												// the genie may not misuse first wish again
												desc = null;
											}
										}
										else if(result.CompareTo("SET_SECOND_WISH") == 0)
										{
											if(Singletons.player.isCompleted(Player.GameEvent.SECOND_WISH))
											{
												// the genie may not misuse second wish again
												desc = null;
											}
										}
										else if(result.CompareTo("SET_THIRD_WISH") == 0)
										{
											if(Singletons.player.isCompleted(Player.GameEvent.THIRD_WISH))
											{
												// the genie may not misuse third wish again
												desc = null;
											}
										}
										else if(result.StartsWith("LEARN_"))
										{
											// The name after LEARN_ is matched by suffix against
											// TALENTS first and SPELLS only if no talent matched;
											// the array index selects the BITSL entry, and 0 means
											// no match.
											Int64 talentEntry = 0L;
											Int64 spellEntry = 0L;
											
											for(int j = 0 ; j < TALENTS.Length ; j++)
											{
												if(result.EndsWith(TALENTS[j]))
												{
													talentEntry = BitDefines.BITSL[j];
													break;
												}
											}
											
											if(talentEntry == 0L)
											{
												for(int j = 0 ; j < SPELLS.Length ; j++)
												{
													if(result.EndsWith(SPELLS[j]))
													{
														spellEntry = BitDefines.BITSL[j];
														break;
													}
												}
											}
											
											if(talentEntry > 0L)
											{
												if(Singletons.player.isTalentKnown(talentEntry))
												{
													desc = Localization.getString(StrCat.DialogueWindow, "You already know %s.", Talents.getLowerCaseName(talentEntry));
													Singletons.combatLog.reprintln(desc);
													this.textAnims[0].setText(desc, 0);
													desc = null;
												}
												else if(Singletons.player.getNumberOfKnownTalents() >= Singletons.player.getTalentChoices())
												{
													desc = Localization.getString(StrCat.DialogueWindow, "You can't learn more talents at the moment.");
													Singletons.combatLog.reprintln(desc);
													this.textAnims[0].setText(desc, 0);
													desc = null;
												}
											}
											
											// A spell option is hidden only when already known;
											// there is no limit on the number of spells here.
											if(spellEntry > 0L && Singletons.player.isSpellKnown(spellEntry))
											{
												desc = Localization.getString(StrCat.DialogueWindow, "You already know %s.", Spells.getLowerCaseName(spellEntry));
												Singletons.combatLog.reprintln(desc);
												this.textAnims[0].setText(desc, 0);
												desc = null;
											}
										}
									}
									
									// Slots are filled only for kept choices, so visible lines
									// stay contiguous from 1 and dataNodes keeps the same index;
									// with three children and the second hidden, the third child
									// goes to slot 2.
									if(desc != null)
									{
										// The colour is stored as well as applied, since
										// setPointer reads it back to choose the pointer image.
										this.tintColors[lineCount] = color;
										this.textAnims[lineCount].setTintColor(color);
										this.textAnims[lineCount].setText(desc, 0);
										this.textAnims[lineCount].setVisible(true);
										this.dataNodes[lineCount] = child;
										lineCount++;
									}

									child = child.getNext();
								}

								// set pointer to first choice if exists
								if(lineCount > 1) this.setPointer(1);
								
								// The player speaking uses the fixed portrait and gets no close
								// button, so such prompts are left by choosing an option or
								// escaping.
								if(creature == Singletons.player)
								{
									this.portraits.setImageIndex(0, 0, 0);
									this.portraits.setVisible(true);
								}
								else if(creature == Illusion.EVIL_GENIE)
								{
									this.portraits.setImageIndex(0, 0, 0);
									this.portraits.setVisible(true);
									
									this.closeButton.setText(Localization.getString(StrCat.Buttons, "Close"));
									this.closeButton.setVisible(true);
								}
								else
								{
									// Any other speaker shows its own creature portrait.
									this.creatureAnim.setCreature(creature);
									this.creatureAnim.setVisible(true);
									
									this.closeButton.setText(Localization.getString(StrCat.Buttons, "Close"));
									this.closeButton.setVisible(true);
								}
								
								// children counts all XML children, including hidden ones, so the
								// window takes focus for keyboard choice whenever the node has
								// children at all, and the close button only when it has none.
								if(children > 0) { gfx.requestFocus(this); } else { gfx.requestFocus(this.closeButton); }
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Gives the player a fresh dialogue starting at its intro node and shows it with the
		/// player as speaker, which means the fixed portrait and no close button.
		/// </summary>
		public void showExitPrompt()
		{
			Singletons.player.setDialogue(new Dialogue("sideQuestExitPrompt"));
			Singletons.player.getDialogue().setEntry("intro");
			
			this.showDialogue(Singletons.player);
		}
		
		/// <summary>
		/// Shows the final verdict text with the fixed portrait; no close button is shown and no
		/// focus is requested.
		/// </summary>
		public void showVerdict()
		{
			this.mode = DialogueMode.Verdict;
			this.tutorial = Tutorial.UNDEFINED;
			this.creature = null;
			
			// The ruler title follows the player's sex and is passed with the player's name and
			// verdict title into the localized verdict text.
			string title = Singletons.player.isFemale() ? Localization.getString(StrCat.CreatureNames, "Queen") : Localization.getString(StrCat.CreatureNames, "King");
			string verdict = Localization.getString(StrCat.DialogueWindow, Localization.DLG_FINAL_VERDICT, title, Singletons.player.getName(), Singletons.player.getVerdictTitle());
			
			this.show();
			
			// verdict has exactly one portrait
			this.portraits.setImageIndex(0, 0, 0);
			this.portraits.setVisible(true);
			
			this.textArea.setText(verdict, WRAP_WIDTH);
			this.textArea.setVisible(true);
		}
		
		/// <summary>
		/// Builds the death text from a greeting and one of six phrases chosen by turns played,
		/// then shows it with the grave portrait and an Okay button. The thresholds are checked
		/// from the top: 2500 turns is below 10000 but at least 1000, so ROUNDS_PLAYED_2 is used,
		/// while 5 turns gives ROUNDS_PLAYED_5.
		/// </summary>
		public void showDeath()
		{
			this.mode = DialogueMode.Death;
			this.tutorial = Tutorial.UNDEFINED;
			this.creature = null;
			
			// generate appropriate string
			string death = Localization.getString(StrCat.DialogueWindow, Localization.DLG_DEATH_GREETING) + " ";
			int rounds = Statistics.get(Statistic.TURNS_PLAYED);
			
			if(rounds >= 100000)
			{
				death += Localization.getString(StrCat.DialogueWindow, Localization.DLG_ROUNDS_PLAYED_0);
			}
			else if(rounds >= 10000)
			{
				death += Localization.getString(StrCat.DialogueWindow, Localization.DLG_ROUNDS_PLAYED_1);
			}
			else if(rounds >= 1000)
			{
				death += Localization.getString(StrCat.DialogueWindow, Localization.DLG_ROUNDS_PLAYED_2);
			}
			else if(rounds >= 100)
			{
				death += Localization.getString(StrCat.DialogueWindow, Localization.DLG_ROUNDS_PLAYED_3);
			}
			else if(rounds >= 10)
			{
				death += Localization.getString(StrCat.DialogueWindow, Localization.DLG_ROUNDS_PLAYED_4);
			}
			else
			{
				death += Localization.getString(StrCat.DialogueWindow, Localization.DLG_ROUNDS_PLAYED_5);
			}
			
			this.show();
			
			// death has exactly two portraits with grave indexed second
			this.portraits.setImageIndex(1, 0, 0);
			this.portraits.setVisible(true);
			
			this.textArea.setText(death, WRAP_WIDTH);
			this.textArea.setVisible(true);
			
			this.closeButton.setText(Localization.getString(StrCat.Buttons, "Okay"));
			this.closeButton.setVisible(true);
			// The close button keeps focus in death mode because handleInputEvent cancels any
			// request that would take it away.
			gfx.requestFocus(this.closeButton);
		}
		
		
		/// <summary>
		/// Marks a choice line: the pointer moves to that line and takes the image that matches its
		/// colour. A value of 0 or one outside the line range hides the pointer and resets the
		/// choice, while a valid index whose line is hidden leaves pointer and choice unchanged.
		/// </summary>
		private void setPointer(int choice)
		{
			if(choice > 0 && choice < LINES)
			{
				if(this.textAnims[choice].isVisible())
				{
					// For choice 2 the pointer goes to 27 + 2 * 38 = 103, 7 below the line top at
					// 96.
					this.pointer.setY(POINTER_Y + choice * LINE_HEIGHT);

					// Red, green and enchant lines get images 1, 2 and 3; any other colour, such
					// as DESC, gets image 0.
					Color32 tintColor = this.tintColors[choice];
					if(tintColor.Equals(ColorDefines.RED))
					{
						this.pointer.setImageIndex(1, 0, 0);
					}
					else if(tintColor.Equals(ColorDefines.GREEN))
					{
						this.pointer.setImageIndex(2, 0, 0);
					}
					else if(tintColor.Equals(ColorDefines.ENCHANT))
					{
						this.pointer.setImageIndex(3, 0, 0);
					}
					else
					{
						this.pointer.setImageIndex(0, 0, 0);
					}

					this.pointer.setVisible(true);
					this.choice = choice;
					
					// Returns early so the hiding branch below runs only for out-of-range values.
					return;
				}
			}
			else
			{
				// Reached for choice 0 or for indices of 4 and up.
				this.pointer.setVisible(false);
				this.choice = 0;
			}
		}
		
		/// <summary>
		/// Moves the marker by dy lines without wrapping: from choice 1 a step of -1 gives 0 and is
		/// ignored, and from choice 3 a step of +1 gives 4 and is ignored. A step onto a hidden
		/// line is also ignored, and the sound plays only when the pointer actually moves.
		/// </summary>
		private void movePointer(int dy)
		{
			int newChoice = this.choice + dy;
			if(newChoice > 0 && newChoice < LINES)
			{
				if(this.textAnims[newChoice].isVisible())
				{
					SoundDefines.playDefaultTypeSound();
					this.setPointer(newChoice);
				}
			}
		}

		/// <summary>
		/// Decides what closing means for the current mode; the verdict mode has no case, so escape
		/// does nothing there.
		/// </summary>
		private void handleEscapeButton()
		{
			switch(this.mode)
			{
				case DialogueMode.Tutorial:
				{
					// Chains to the following tutorial if there is one, leaving the window open
					// for it; only the last tutorial hides the window.
					Tutorial next = Achievements.getNextTutorial(this.tutorial);
					if(next != Tutorial.UNDEFINED)
					{
						this.showTutorial(next);
						break;
					}
					
					this.hide();
					break;
				}
				
				case DialogueMode.Dialogue:
				{
					// In a conversation the outro node's title holds the id of the node to start
					// from next time; it becomes the entry only if a node with that id exists, and
					// the window hides either way.
					Dialogue dialogue = this.creature.getDialogue();
					XMLTree data = dialogue.getData();
					
					if(data != null)
					{
						XMLNode root = data.getRoot();
						if(root != null)
						{
							XMLNode outro = root.findChildByAttribute("id", "outro");
							if(outro != null)
							{
								String defaultExit = outro.getAttribute("title");
								if(defaultExit != null)
								{
									if(root.findChildByAttribute("id", defaultExit) != null)
									{
										dialogue.setEntry(defaultExit);
									}
								}
							}
						}
					}
					
					this.hide();
					break;
				}
				
				case DialogueMode.Death:
				{
					// The death screen vanishes at once without the slide and reports the death to
					// the client instead of returning focus to the game.
					this.shown = false;
					this.setVisible(false);
					Singletons.combatLog.hideHistory();
					Singletons.client.handleGUIEvent(GUIEvent.PlayerDied);
					
					// Plays an extra game-over voice only when isBloodyClub reports true.
					if(SoundDefines.isBloodyClub())
					{
						SoundDefines.playSound(Sound.FpsVoiceGameOver, null, null);
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// Acts on the marked choice: intimidation and persuasion roll dice, other choices log the
		/// exchange, follow the next node and then run the node's result. Nothing happens when no
		/// valid visible choice is marked.
		/// </summary>
		private void handleEnterButton()
		{
			if(this.choice > 0 && this.choice < LINES)
			{
				if(this.textAnims[this.choice].isVisible())
				{
					// Slot and line index match, so the node is the one whose text the player
					// chose.
					XMLNode node = this.dataNodes[this.choice];
					
					SoundDefines.playDefaultClickSound();
					
					string result = node.getAttribute("result");
					
					// The same sex pairing as in showDialogue is required; if it does not hold,
					// the choice falls to the general branch below like any other result.
					if(result != null && result.CompareTo("INTIMIDATE") == 0 && Singletons.player.isMale() && this.creature.isFemale())
					{
						// The chosen line is echoed to the combat log before the roll.
						Singletons.combatLog.println("$6- " + this.parseString(node.getAttribute("title"), this.creature), false);
						
						int threshold = 10;
						if(node.getAttribute("threshold") != null)
						{
							threshold = node.getIntAttribute("threshold");
						}
						
						// With strength below the threshold nothing else happens and the window
						// stays open.
						if(Singletons.player.getModifiedStrength() >= threshold)
						{
							// Default difficulty of 12, replaced by the node's difficulty
							// attribute when present.
							int difficulty = 12;
							if(node.getAttribute("difficulty") != null)
							{
                                difficulty = node.getIntAttribute("difficulty");
							}
							
							if(Dice.isSuccess(Dice.intimidateCheck(Singletons.player, difficulty)))
							{
								// On success the creature switches allegiance to the player and
								// all its items are made static.
								this.creature.changeAllegiance(Singletons.player);
                                this.creature.setAllItemsStatic();
								
								string intimidateSuccess = this.parseString(node.getAttribute("success"), this.creature);
								Singletons.combatLog.println("- " + intimidateSuccess, false);
								
								// A next node is laid out first, but hide then slides the window
								// away regardless.
								string next = node.getAttribute("next");
								if(next != null && next.Length > 0)
								{
									this.creature.getDialogue().setEntry(next);
									this.showDialogue(this.creature);
								}

								this.hide();
								return;
							}
							else
							{
								string intimidateFailure = this.parseString(node.getAttribute("failure"), this.creature);
								Singletons.combatLog.println("- " + intimidateFailure, false);

								// A failed roll makes the player an enemy of the creature and
								// closes the window.
								this.creature.addEnemy(Singletons.player);
								this.hide();
								return;
							}
						}
					}
					else if(result != null && result.CompareTo("PERSUADE") == 0 && Singletons.player.isFemale() && this.creature.isMale())
					{
						// Persuasion follows the same flow as intimidation, with charisma and
						// persuadeCheck in place of strength and intimidateCheck.
						Singletons.combatLog.println("$6- " + this.parseString(node.getAttribute("title"), this.creature), false);
						
						int threshold = 10;
						if(node.getAttribute("threshold") != null)
						{
							threshold = node.getIntAttribute("threshold");
						}
						
						// Below the charisma threshold nothing else happens and the window stays
						// open.
						if(Singletons.player.getModifiedCharisma() >= threshold)
						{
							// Default difficulty of 12 unless the node gives one.
							int difficulty = 12;
							if(node.getAttribute("difficulty") != null)
							{
                                difficulty = node.getIntAttribute("difficulty");
							}

							if(Dice.isSuccess(Dice.persuadeCheck(Singletons.player, difficulty)))
							{
								// Success has the same effects as a successful intimidation.
								this.creature.changeAllegiance(Singletons.player);
                                this.creature.setAllItemsStatic();
								
								string persuadeSuccess = this.parseString(node.getAttribute("success"), this.creature);
								Singletons.combatLog.println("- " + persuadeSuccess, false);
								
								// A next node is laid out, but the window still hides right after.
								string next = node.getAttribute("next");
								if(next != null && next.Length > 0)
								{
									this.creature.getDialogue().setEntry(next);
									this.showDialogue(this.creature);
								}

								this.hide();
								return;
							}
							else
							{
								string persuadeFailure = this.parseString(node.getAttribute("failure"), this.creature);
								Singletons.combatLog.println("- " + persuadeFailure, false);

								// Failure makes the player an enemy of the creature and closes the
								// window.
								this.creature.addEnemy(Singletons.player);
								this.hide();
								return;
							}
						}
					}
					else
					{
						// result must be carried out before next dialogue is shown
						if(result != null && result.CompareTo("SET_KNOWN") == 0)
						{
							// An alias is assigned when the creature is unknown or has no alias
							// yet, so later STR_NAME substitutions show that alias.
							if(!this.creature.isKnown() || this.creature.getDialogue().getAlias() == null)
							{
								this.creature.getDialogue().setAlias(Human.getRandomName(this.creature.isFemale()));
								this.creature.setKnown(true); // high priority in order to display actual name
							}
						}
						
						// The chosen line and the creature's response go to the combat log, the
						// first with the same prefix used for the dice paths.
						Singletons.combatLog.println("$6- " + this.parseString(node.getAttribute("title"), this.creature), false);
						string response = this.parseString(node.getAttribute("response"), this.creature);
						Singletons.combatLog.println("- " + response, false);

						// Choices are hidden before laying out the next node, so nothing from this
						// node stays clickable if there is no next node.
						for(int i = 1 ; i < LINES ; i++)
						{
							this.textAnims[i].setVisible(false);
						}
						
						// With a next node showDialogue rebuilds the lines; without one only the
						// pointer is hidden, and the old choice index cannot be confirmed because
						// its line is now hidden.
						string next = node.getAttribute("next");
						if(next != null && next.Length > 0)
						{
							this.creature.getDialogue().setEntry(next);
							this.showDialogue(this.creature);
						}
						else
						{
							this.pointer.setVisible(false);
						}
						
						this.textAnims[0].setText(response, 0);
						
						// Results run after the next node is laid out; most of them then hide the
						// window.
						if(result != null && result.Length > 0)
						{
							if(result.CompareTo("SHOW_WARES") == 0)
							{
								// Opens the loot window on the creature's square and closes the
								// dialogue.
								Singletons.lootWindow.show(this.creature.getLocation());
								this.hide();
							}
							else if(result.CompareTo("IDENTIFY") == 0)
							{
								// Opens the inventory in identify mode and closes the dialogue.
								Singletons.inventoryWindow.toggleShown(InventoryMode.Identify);
								this.hide();
							}
							else if(result.CompareTo("SET_ENEMY") == 0)
							{
								this.creature.addEnemy(Singletons.player);
								// The creature becomes hostile, and if its dialogue has a
								// set_enemy node, later conversations start there.
								if(this.creature.getDialogue().contains("set_enemy"))
								{
									this.creature.getDialogue().setEntry("set_enemy");
								}
								this.hide();
							}
							else if(result.CompareTo("ABORT_QUEST") == 0)
							{
								// Abort and finish share finishQuest; true marks the quest as
								// failed.
								this.finishQuest(true);
								this.hide();
							}
							else if(result.CompareTo("FINISH_QUEST") == 0)
							{
								this.finishQuest(false);
								this.hide();
							}
							else if(result.CompareTo("CLOSE_DIALOGUE") == 0)
							{
								this.hide();
							}
							else if(result.CompareTo("SET_FIRST_WISH") == 0)
							{
								// the first wish
								Item item = Illusion.EVIL_GENIE.getItemArray().getItem(0);
								// Every wish works on the first item the genie illusion carries
								// and does nothing but close the window if that item is not a
								// Wand.
								if(item != null && item is Wand)
								{
									// Recorded first, so showDialogue hides this wish option from
									// then on whatever the wand's state.
									Singletons.player.setCompleted(Player.GameEvent.FIRST_WISH, true);

									Wand wand = (Wand)item;
									// A blessed wand only loses its blessing, stays in play, and
									// grants 50 coin stacks.
									if(wand.isBlessed())
									{
										// drop the blessing
										wand.setBlessed(false);
										Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s is no longer blessed.", wand.getTheName(true)), false);
										this.summonCoins(50);
									}
									else
									{
										if(wand.isCursed())
										{
											// A cursed wand puts a giant rat on every location
											// returned within radius 2, not on a random subset.
											List<Location> available = Singletons.area.getLocationsWithinRadius(Singletons.player.getX(), Singletons.player.getY(), 2, false, false);
											if(available != null && available.Count > 0)
											{
												for(int i = 0 ; i < available.Count ; i++)
												{
													Location random = available[i];
													Creature rat = Creature.createNamedCreature("Giant rat");
													if(rat != null)
													{
														Singletons.area.addCreature(rat, random.x, random.y);
														ParticleEffects.showSpellEffect(Spells.SUMMON_DAEMON, random.x, random.y, false);
													}
												}
											}
											
											Singletons.combatLog.println(Localization.getString(StrCat.DialogueWindow, Localization.DLG_FIRST_WISH), false);
										}
										else
										{
											// A plain wand grants 30 coin stacks.
											this.summonCoins(30);
										}
										
										// Any wand that was not blessed is removed after granting
										// the wish.
										this.destroyWand(wand);
									}
								}
								
								this.hide();
							}
							else if(result.CompareTo("SET_SECOND_WISH") == 0)
							{
								// the second wish
								Item item = Illusion.EVIL_GENIE.getItemArray().getItem(0);
								if(item != null && item is Wand)
								{
									Singletons.player.setCompleted(Player.GameEvent.SECOND_WISH, true);

									Wand wand = (Wand)item;
									if(wand.isBlessed())
									{
										// drop the blessing
										wand.setBlessed(false);
										Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s is no longer blessed.", wand.getTheName(true)), false);
										// The && means a second wizard is summoned only if the
										// first succeeded, and the extra message appears only when
										// both did.
										if(this.summonFriend("Wizard") && this.summonFriend("Wizard"))
										{
											Singletons.combatLog.println(Localization.getString(StrCat.DialogueWindow, Localization.DLG_SECOND_WISH), false);
										}
									}
									else
									{
										if(wand.isCursed())
										{
											// A cursed wand summons a giant snail as the
											// companion.
											this.summonFriend("Giant snail");
										}
										else
										{
											// A plain wand summons one wizard.
											this.summonFriend("Wizard");
										}
										
										this.destroyWand(wand);
									}
								}
								
								this.hide();
							}
							else if(result.CompareTo("SET_THIRD_WISH") == 0)
							{
								// the third wish
								Item item = Illusion.EVIL_GENIE.getItemArray().getItem(0);
								if(item != null && item is Wand)
								{
									Singletons.player.setCompleted(Player.GameEvent.THIRD_WISH, true);

									Wand wand = (Wand)item;
									if(wand.isBlessed())
									{
										// drop the blessing
										wand.setBlessed(false);
										Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s is no longer blessed.", wand.getTheName(true)), false);
									}
									else
									{
										if(wand.isCursed())
										{
											// A cursed wand cloaks the player in brown.
											Singletons.player.setCloaked(true);
											Singletons.player.setCloakColor(CloakColor.Brown);
										}

										this.destroyWand(wand);
									}

									// The third-wish message and miscast effect appear whenever a
									// wand was present, blessed or not.
									Singletons.combatLog.println(Localization.getString(StrCat.DialogueWindow, Localization.DLG_THIRD_WISH), false);
									ParticleEffects.showMiscastEffect(Singletons.player.getX(), Singletons.player.getY(), 0);
								}
								
								this.hide();
							}
                            else if(result.CompareTo("SET_THREE_WISHES") == 0)
                            {
                                // Unlike the single wishes, this one records no game event, so
                                // showDialogue never hides its option.
                                Item item = Illusion.EVIL_GENIE.getItemArray().getItem(0);
                                if(item != null && item is Wand)
                                {
                                    Wand wand = (Wand)item;
                                    
                                    // foe or thief?
                                    List<Location> available = Singletons.area.getLocationsWithinRadius(Singletons.player.getX(), Singletons.player.getY(), 2, false, false);
                                    if(available.Count > 0)
                                    {
                                        // One location within radius 2 is picked at random for the
                                        // summoned creature.
                                        Location random = available[RNG.random(available.Count)];
                                        Creature foeOrThief = null;
                                    
                                        // A cursed wand brings a troll; any other wand brings a
                                        // loot hoarder.
                                        if(wand.isCursed())
                                        {
                                            foeOrThief = Creature.createNamedCreature("Troll");
                                        }
                                        else
                                        {
                                            foeOrThief = Creature.createNamedCreature("Loot hoarder");
                                        }
                                        
                                        if(foeOrThief != null)
                                        {
                                            Singletons.area.addCreature(foeOrThief, random.x, random.y);
                                            ParticleEffects.showSpellEffect(Spells.SUMMON_DAEMON, random.x, random.y, false);
                                        }
                                    }
                                    
                                    // A blessed wand is kept and unblessed; any other is removed.
                                    if(wand.isBlessed())
                                    {
                                        wand.setBlessed(false);
                                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s is no longer blessed.", wand.getTheName(true)), false);
                                    }
                                    else
                                    {
                                        this.destroyWand(wand);
                                    }
                                }
                                
                                this.hide();
                            }
                            else if(result.CompareTo("SET_DWARFAGEDDON") == 0)
                            {
                                Item item = Illusion.EVIL_GENIE.getItemArray().getItem(0);
                                if(item != null && item is Wand)
                                {
                                    // challenge accepted
                                    Achievements.setCompleted(Challenge.DWARFAGEDDON, true, true);
                                    
                                    Wand wand = (Wand)item;
                                    // The wand is removed first; its blessed and cursed flags are
                                    // then read from the same object to size the reward.
                                    this.destroyWand(wand);
                                    
                                    if(wand.isBlessed())
                                    {
                                        // Blessed gives 6 runes, cursed 1 and plain 3.
                                        this.summonRunes(6);
                                    }
                                    else if(wand.isCursed())
                                    {
                                        this.summonRunes(1);
                                    }
                                    else
                                    {
                                        this.summonRunes(3);
                                    }
                                }
                                
                                this.hide();
                            }
							else if(result.CompareTo("SET_FINAL_PHASE_2") == 0)
							{
								// Each final phase runs only when the previous phase is recorded
								// and this one is not, so repeating the choice only moves focus to
								// the close button.
								if(Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_1) && !Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_2))
								{
									Singletons.player.setCompleted(Player.GameEvent.FINAL_PHASE_2, true);
									
									// The amulet is created here and passed to handleAmuletHit
									// with the king as the one using it.
									Amulet amulet = (Amulet)Item.createItem("Amulet of Necromancy", true);
									// Iterates backwards because bodies may be removed inside the
									// loop, which would shift later indices.
									for(int i = Singletons.area.getCreatureCount() - 1 ; i >= 0 ; i--)
									{
										Creature c = Singletons.area.getCreature(i);
										if(c.isDead() && c is Human) // leave undead bodies as is
										{
											// Only dead humans inside the band 16 <= y < height -
											// 16 on a square with no creature reach
											// handleAmuletHit; with a height of 100 that is y 16
											// to 83, and all other such bodies are removed.
											if(c.getY() >= 16 && c.getY() < Singletons.area.getHeight() - 16 && Singletons.area.getCreature(c.getX(), c.getY()) == null)
											{
												Amulets.handleAmuletHit(Singletons.king, amulet, c.getX(), c.getY());
											}
											else
											{
												Singletons.area.removeCreature(c);
											}
										}
									}

									SoundDefines.playSound(Sound.SpawnUndead, null, null);
									
									// The client is asked to save the hero after the phase.
									Singletons.client.handleGUIEvent(GUIEvent.SaveHero);
								}

								// Focus goes to the close button whether or not the phase ran.
								gfx.requestFocus(this.closeButton);
							}
							else if(result.CompareTo("SET_FINAL_PHASE_3") == 0)
							{
								if(Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_2) && !Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3))
								{
									// An active invisibility effect is announced and removed
									// before the phase is recorded.
									Effect effect = Singletons.player.getEffects().findEffect(Effects.INVISIBLE);
									if(effect != null)
									{
										Singletons.combatLog.println(Effects.getRemoveString(Singletons.player, effect.getType()), false);
										Singletons.player.getEffects().removeEffect(effect);
									}
									
									Singletons.player.setCompleted(Player.GameEvent.FINAL_PHASE_3, true);
									
									// Backwards again, since each dead undead body is removed
									// along with the items on its square.
									for(int i = Singletons.area.getCreatureCount() - 1 ; i >= 0 ; i--)
									{
										Creature c = Singletons.area.getCreature(i);
										if(c.isDead() && c is Undead)
										{
											int x = c.getX();
											int y = c.getY();
											ParticleEffects.showBloodSplash(x, y);
											Singletons.area.removeCreature(c);
											Singletons.area.removeAllItems(x, y);
										}
									}

									// The king is placed on the third spawn location; without one,
									// no retinue is created.
									Location location = Singletons.area.getSpawnLocation(Rogue.Logic.Dungeons.SpawnType.Third);
									if(location != null)
									{
										Singletons.area.addCreature(Singletons.king, location.x, location.y);
										
										// form arc around king
										Location[] knights = {
											new Location(location.x - 1, location.y + 8), new Location(location.x + 1, location.y + 8),
											new Location(location.x - 1, location.y + 4), new Location(location.x + 1, location.y + 4)
										};
										// Knights sit two and one squares to either side at 8 and
										// 4 squares below the king, mages at 6 and 2, so the rows
										// alternate with mages nearest.
										Location[] mages = {
											new Location(location.x - 1, location.y + 6), new Location(location.x + 1, location.y + 6),
											new Location(location.x - 1, location.y + 2), new Location(location.x + 1, location.y + 2)
										};
										
										// Each summoned knight and mage is made a friend of the
										// king.
										for(int i = 0 ; i < knights.Length ; i++)
										{
											Creature knight = Creature.createNamedCreature("Knight");
											Singletons.area.addCreature(knight, knights[i].x, knights[i].y);
											Singletons.king.addFriend(knight);
										}
										for(int i = 0 ; i < mages.Length ; i++)
										{
											Creature mage = Creature.createNamedCreature("Archmage");
											Singletons.area.addCreature(mage, mages[i].x, mages[i].y);
											Singletons.king.addFriend(mage);
										}
									}

									// Plays the stairs sound and saves the hero after the king
									// arrives.
									SoundDefines.playSound(Sound.UseStairs, null, null);

									Singletons.client.handleGUIEvent(GUIEvent.SaveHero);
								}

								gfx.requestFocus(this.closeButton);
							}
							else if(result.CompareTo("SET_FINAL_PHASE_4") == 0)
							{
								// Music is stopped before the phase is recorded and restarted
								// afterwards with the game screen's current track.
								if(Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3) && !Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_4))
								{
									SoundDefines.stopMusic();
									
									Singletons.player.setCompleted(Player.GameEvent.FINAL_PHASE_4, true);

									SoundDefines.playMusic(Singletons.gameScreen.getCurrentMusic());
									SoundDefines.playVictorySound();

									// Outside heroic mode, every living Human whose localized name
									// is exactly Knight or Archmage receives the charmed effect
									// tied to the player's id.
									if(!Singletons.isHeroic())
									{
										for(int i = Singletons.area.getCreatureCount() - 1 ; i >= 0 ; i--)
										{
											Creature c = Singletons.area.getCreature(i);
											if(!c.isDead() && c is Human)
											{
												String localizedName = c.getLocalizedName();
												if(localizedName != null)
												{
													if(localizedName.CompareTo("Knight") == 0 || localizedName.CompareTo("Archmage") == 0)
													{
														c.getEffects().addStatusEffect(Effects.CHARMED, 6000, 5, Singletons.player.getID(), false);
													}
												}
											}
										}
									}
									
									// Tells the client the player has won.
									Singletons.client.handleGUIEvent(GUIEvent.PlayerWon);
								}
								
								gfx.requestFocus(this.closeButton);
							}
							else if(result.CompareTo("SET_CRUEL") == 0)
							{
								Singletons.player.setCompleted(Player.GameEvent.CRUEL, true);
								// Each verdict choice records its game event and then passes the
								// result name on as an action event through processInputEvent.
								this.processInputEvent(InputEvent.ACTION_EVENT, "SET_CRUEL");
							}
							else if(result.CompareTo("SET_FAIR") == 0)
							{
								Singletons.player.setCompleted(Player.GameEvent.FAIR, true);
								this.processInputEvent(InputEvent.ACTION_EVENT, "SET_FAIR");
							}
							else if(result.CompareTo("SET_GENTLE") == 0)
							{
								Singletons.player.setCompleted(Player.GameEvent.GENTLE, true);
								this.processInputEvent(InputEvent.ACTION_EVENT, "SET_GENTLE");
							}
							else if(result.CompareTo("SET_VERDICT") == 0)
							{
								Singletons.player.setCompleted(Player.GameEvent.VERDICT, true);
								this.processInputEvent(InputEvent.ACTION_EVENT, "SET_VERDICT");
							}
							else if(result.CompareTo("STEAL_RING_1") == 0)
							{
								// The ring moves to the creature only if the player actually gave
								// it up.
								Item item = Singletons.player.getEquippedItem(Equipment.RING_1);
								if(item != null && Singletons.player.removeItem(item))
								{
									this.creature.getItemArray().addItem(item);
								}
							}
							else if(result.CompareTo("STEAL_RING_2") == 0)
							{
								Item item = Singletons.player.getEquippedItem(Equipment.RING_2);
								if(item != null && Singletons.player.removeItem(item))
								{
									this.creature.getItemArray().addItem(item);
								}
							}
							else if(result.StartsWith("LEARN_"))
							{
								// Resolves the LEARN_ suffix exactly as showDialogue does, so the
								// option that was offered is the one learned.
								Int64 talentEntry = 0L;
								Int64 spellEntry = 0L;
								
								for(int i = 0 ; i < TALENTS.Length ; i++)
								{
									if(result.EndsWith(TALENTS[i]))
									{
										talentEntry = BitDefines.BITSL[i];
										break;
									}
								}
								
								if(talentEntry == 0L)
								{
									for(int i = 0 ; i < SPELLS.Length ; i++)
									{
										if(result.EndsWith(SPELLS[i]))
										{
											spellEntry = BitDefines.BITSL[i];
											break;
										}
									}
								}
								
								if(talentEntry > 0L)
								{
									// A talent is marked known and announced with the talent
									// sound.
									Singletons.player.setTalentKnown(talentEntry, true);
									Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "You have learned a new talent."), false);
									SoundDefines.playSound(Sound.TalentGained, null, null);
								}
								else if(spellEntry > 0L)
								{
									// A spell marks both its tome and the spell as known and plays
									// the spell's own effect on the player.
									Singletons.player.setTomeKnown(spellEntry, true);
									Singletons.player.setSpellKnown(spellEntry, true);
									Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "You learn how to cast %s.", Spells.getLowerCaseName(spellEntry)), false);
									ParticleEffects.showSpellEffect(spellEntry, Singletons.player.getX(), Singletons.player.getY(), false);
								}
								
								this.hide();
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Makes the window invisible once a slide of its own mutator ends at the hidden position;
		/// the end of the slide in leaves it visible because it stops at showY.
		/// </summary>
		public void handleAnimEvent(AnimEvent e)
		{
			if(e.getID() == AnimEvent.ANIM_ENDED)
			{
				if(e.getMutator() == this.mover && this.getY() == -this.getHeight())
				{
					this.setVisible(false);
				}
			}
		}

		/// <summary>
		/// Handles two sources: the close button, whose events cover focus keeping, closing and
		/// combat log paging, and the window itself, whose events drive the choice pointer. Mouse
		/// coordinates for the window arrive relative to it.
		/// </summary>
		public override void handleInputEvent(InputEvent e)
		{
			if(e.getSource() == this.closeButton)
			{
				// keep the focus on the close button while the dialogue is shown
				if(e.getID() == InputEvent.FOCUS_LOST)
				{
					// In tutorial and death mode the close button never gives up focus while shown
					// and visible.
					if(this.shown && this.closeButton.isVisible() && (this.mode == DialogueMode.Tutorial || this.mode == DialogueMode.Death))
					{
						gfx.cancelFocusRequest();
						return;
					}

					// In other modes it may pass focus only to this window or to itself; any other
					// request is cancelled while the window is shown.
					if(this.shown && this.closeButton.isVisible() && !(gfx.getFocusRequester() == this || gfx.getFocusRequester() == this.closeButton))
					{
						gfx.cancelFocusRequest();
						return;
					}
				}
				
				if(e.getID() == InputEvent.ACTION_EVENT)
				{
					// A null text or the escape traversal text counts as pressing the button and
					// runs the mode's escape handling.
					if(e.getText() == null || e.getText().CompareTo(AnimObject.FOCUS_TRAVERSE_ESCAPE) == 0)
					{
						this.handleEscapeButton();
					}
				}
				else if(e.getID() == InputEvent.KEY_PRESSED)
				{
					// Keys reaching the button are translated through the key config before being
					// matched.
					KeyConfig.Key key = KeyConfig.getKey(e.getKey().keyCode);
					
					if(key == KeyConfig.Key.Sec_Use)
					{
						// don't release
						if(e.getID() == InputEvent.KEY_PRESSED)
						{
							// Sec_Use toggles the combat log history.
							if(Singletons.combatLog.isHistoryShown())
							{
								Singletons.combatLog.hideHistory();
							}
							else
							{
								Singletons.combatLog.showHistory();
							}
						}
					}
					else if(Singletons.combatLog.isHistoryShown())
					{
						// While the history is open, north and south scroll a line, the east
						// diagonals a page and the west diagonals jump to the start or the end.
						switch(key)
						{
							case KeyConfig.Key.Move_N:
							{
								Singletons.combatLog.handleKeyUp();
								break;
							}
							case KeyConfig.Key.Move_S:
							{
								Singletons.combatLog.handleKeyDown();
								break;
							}
							case KeyConfig.Key.Move_NE:
							{
								Singletons.combatLog.handlePageUp();
								break;
							}
							case KeyConfig.Key.Move_SE:
							{
								Singletons.combatLog.handlePageDown();
								break;
							}
							case KeyConfig.Key.Move_NW:
							{
								Singletons.combatLog.handleHomeKey();
								break;
							}
							case KeyConfig.Key.Move_SW:
							{
								Singletons.combatLog.handleEndKey();
								break;
							}
						}
					}
				}
			}
			else if(e.getSource() == this)
			{
				// the coordinates are relative to the dialogue
				int mouseX = e.getX();
				int mouseY = e.getY();
				
				int hoverChoice = 0;
				if(mouseX >= POINTER_X && mouseX < 820 && mouseY >= 20 + LINE_HEIGHT && mouseY < 20 + LINES * LINE_HEIGHT)
				{
					// For y = 100: (100 - 58) / 38 = 1, plus 1 gives choice 2; the lowest hovered
					// y of 171 gives 3.
					hoverChoice = (mouseY - (20 + LINE_HEIGHT)) / LINE_HEIGHT + 1;
				}

				switch(e.getID())
				{
					case InputEvent.KEY_PRESSED:
					{
						KeyCode keyCode = e.getKey().keyCode;
						KeyConfig.Key key = KeyConfig.getKey(keyCode);
						
						// Escape and Space are matched by raw key code, independent of the key
						// config.
						if(keyCode == KeyCode.Escape)
						{
							this.handleEscapeButton();
						}
						else if(keyCode == KeyCode.Space)
						{
							this.handleEnterButton();
						}
						
						// With a custom gamepad, its Y button confirms and its X button escapes.
						if(gfx.getGamepadType() == GamepadType.Custom)
						{
							if(keyCode == Gamepad.getKeyCode(Gamepad.Y))
							{
								this.handleEnterButton();
							}
							else if(keyCode == Gamepad.getKeyCode(Gamepad.X))
							{
								this.handleEscapeButton();
							}
						}
						
						// The configured Enter key confirms, and north and south move the pointer
						// by one line.
						if(key == KeyConfig.Key.Enter)
						{
							this.handleEnterButton();
						}
						else if(key == KeyConfig.Key.Move_N)
						{
							this.movePointer(-1);
						}
						else if(key == KeyConfig.Key.Move_S)
						{
							this.movePointer(1);
						}
						
						break;
					}
					
					case InputEvent.MOUSE_PRESSED:
					{
						// A left press counts only over a choice line; it does not move the
						// pointer, only shows it pressed.
						if(e.getButton() == InputEvent.LEFT_BUTTON && hoverChoice > 0)
						{
							// press down pointer
							if(this.pointer.getImageIndex() < this.pointer.getHrzImageCount())
							{
								// An unpressed image gets the horizontal image count added to
								// become its pressed variant; with four images per row, green
								// image 2 becomes 6.
								this.pointer.setImageIndex(this.pointer.getImageIndex() + this.pointer.getHrzImageCount(), 0, 0);
							}
							
							// don't set pointer explicitly until mouse is released, indicating a passive choice
							this.leftPressed = true;
						}

						break;
					}
					
					case InputEvent.MOUSE_RELEASED:
					{
						if(e.getButton() == InputEvent.LEFT_BUTTON)
						{
							// actuate choice only if released over the chosen line
							if(hoverChoice == this.choice)
							{
								// Releasing over the marked line confirms it; releasing elsewhere
								// only unpresses the pointer.
								this.handleEnterButton();
							}
							
							// release pointer
							if(this.pointer.getImageIndex() >= this.pointer.getHrzImageCount())
							{
								// Subtracting the horizontal count restores the unpressed image of
								// the same colour.
								this.pointer.setImageIndex(this.pointer.getImageIndex() - this.pointer.getHrzImageCount(), 0, 0);
							}
							
							this.leftPressed = false;
						}
						
						break;
					}
					
					case InputEvent.MOUSE_MOVED:
					{
						// Without a held button, hovering over a choice marks it; setPointer
						// ignores hidden lines.
						if(!this.leftPressed)
						{
							// if cursor hovered over another line and mouse isn't pressed
							if(hoverChoice > 0)
							{
								this.setPointer(hoverChoice);
							}
						}
						else if(hoverChoice != this.choice)
						{
							// release pointer if cursor is moved away from previous pressed line
							if(this.pointer.getImageIndex() >= this.pointer.getHrzImageCount())
							{
								// Moving off the pressed line while holding cancels the press, so
								// the later release will not confirm.
								this.pointer.setImageIndex(this.pointer.getImageIndex() - this.pointer.getHrzImageCount(), 0, 0);
							}
							
							this.leftPressed = false;
						}
						
						break;
					}
					
					case InputEvent.MOUSE_HELD_DOWN:
					case InputEvent.GAMEPAD_INPUT:
					{
						// Wheel input moves the pointer one line up or down, the same as the north
						// and south keys.
						if(e.getButton() == InputEvent.WHEEL_UP)
						{
							this.movePointer(-1);
						}
						else if(e.getButton() == InputEvent.WHEEL_DOWN)
						{
							this.movePointer(1);
						}
						
						break;
					}

					case InputEvent.FOCUS_LOST:
					{
						// unset pointer when close button is focused
						if(gfx.getFocusRequester() == this.closeButton)
						{
							// Handing focus to the close button clears the pointer and the choice.
							this.setPointer(0);
						}
						// if dialogue has focus but shouldn't blocking input with close button
						else if(this.shown && this.closeButton.isVisible() && gfx.getFocusRequester() != this)
						{
							// While the close button is visible, focus may not go from the window
							// anywhere but the button.
							gfx.cancelFocusRequest();
						}
						// if dialogue may lose focus
						else if(this.shown && this != Singletons.dialogueWindow)
						{
							// For any dialogue window other than the global one: a focus request
							// with no target is cancelled, and a request for a different target
							// hides the window when the game screen is visible or the player's
							// name is "[DialogueTester]".
							if(gfx.getFocusRequester() == null)
							{
								gfx.cancelFocusRequest();
							}
							// immediately hide dialogue window if a different window has focus
							else if(Singletons.gameScreen.isVisible() || Singletons.player.getName().CompareTo("[DialogueTester]") == 0)
							{
								this.hide();
							}
						}
						
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Removes the wand from the player's items and shows the miscast effect only when the
		/// removal succeeded; returns whether it did.
		/// </summary>
		private bool destroyWand(Wand wand)
		{
			if(wand != null && Singletons.player.removeItem(wand))
			{
				ParticleEffects.showMiscastEffect(Singletons.player.getX(), Singletons.player.getY(), 0);
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Summons a named creature on a random square next to the player as the player's companion
		/// and returns true on success. It fails when no adjacent square or no such creature can be
		/// made.
		/// </summary>
		private bool summonFriend(string name)
		{
			if(name != null)
			{
				Location random = Singletons.area.getRandomAdjacentLocation(Singletons.player.getX(), Singletons.player.getY(), false);
				if(random != null)
				{
					Creature friend = Creature.createNamedCreature(name);
					if(friend != null)
					{
						// The companion is always of the opposite sex to the player, with its face
						// uncovered, not hostile and given the soul mate dialogue.
						friend.setFemale(!Singletons.player.isFemale());
						friend.setFaceCover(false);
						friend.setHostile(false);
						friend.setDialogue(new Dialogue("npcHumanSoulMate"));
						
						Singletons.area.addCreature(friend, random.x, random.y);
						
						// It inherits the player's friends and enemies before becoming the
						// player's friend, so it takes the player's side in existing fights.
						Singletons.player.copyFriendsToFriend(Singletons.area, friend);
						Singletons.player.copyEnemiesToFriend(Singletons.area, friend);
						
						Singletons.player.addFriend(friend);
						ParticleEffects.showSpellEffect(Spells.SUMMON_DAEMON, random.x, random.y, false);
						friend.setAllItemsStatic();
						return true;
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Drops the given number of gold coin stacks on random locations within radius 2 of the
		/// player; each stack holds 6D6 coins, 6 to 36, so 30 stacks give 180 to 1080 coins.
		/// </summary>
		private bool summonCoins(int stacks)
		{
			if(stacks > 0)
			{
				List<Location> available = Singletons.area.getLocationsWithinRadius(Singletons.player.getX(), Singletons.player.getY(), 2, true, false);
				if(available != null && available.Count > 0)
				{
					for(int i = 0 ; i < stacks ; i++)
					{
						Item item = Item.createItem("Gold Coin");
						((Coin)item).setItemCount(Dice.roll("6D6"));

						// Locations are picked with repeats allowed, so several stacks can land on
						// the same square.
						Location random = available[RNG.random(available.Count)];
						Actions.checkWaterAndAddItem(item, random.x, random.y, null);
						ParticleEffects.showPrefab(random.x, random.y, 0, PrefabColor.Arcane, PrefabEffect.Blast, Variation.Default, true);
					}
					
					// The blast sounds play once after all stacks, not per stack.
					SoundDefines.playSound(Sound.SpellCastBlast, Singletons.player, null);
					SoundDefines.playSound(Sound.SpellCastEffect, Singletons.player, null);
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Drops the given number of random runes within radius 1 of the player, like summonCoins
		/// but with death-coloured blasts and a smaller area.
		/// </summary>
		private bool summonRunes(int runes)
		{
			if(runes > 0)
			{
				List<Location> available = Singletons.area.getLocationsWithinRadius(Singletons.player.getX(), Singletons.player.getY(), 1, true, false);
				if(available != null && available.Count > 0)
				{
					for(int i = 0 ; i < runes ; i++)
					{
						// random runes
						Item item = Item.createRandomItem(ItemType.Rune);
						Location random = available[RNG.random(available.Count)];
						Actions.checkWaterAndAddItem(item, random.x, random.y, null);
						ParticleEffects.showPrefab(random.x, random.y, 0, PrefabColor.Death, PrefabEffect.Blast, Variation.Default, true);
					}
					
					SoundDefines.playSound(Sound.SpellCastBlast, Singletons.player, null);
					SoundDefines.playSound(Sound.SpellCastEffect, Singletons.player, null);
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Ends the current quest, failed or not, then finishes the game screen's action, shows the
		/// town, resets the dungeon and refreshes the town buttons, in that order.
		/// </summary>
		private void finishQuest(bool failed)
		{
			Singletons.player.finishQuest(failed);
			Singletons.gameScreen.finishAction();
			Singletons.townWindow.show();
			Singletons.resetDungeon();
			Singletons.townWindow.updateButtonStates();
		}

		/// <summary>
		/// The position of each name is the BITSL index used for the talent, so reordering these
		/// entries changes which talent a LEARN_ result teaches and what getResultStrings lists.
		/// </summary>
		private static string[] TALENTS = {
			"AIMED_SHOT", "MULTI_SHOT", "QUICK_SHOT", "STEADY_SHOT",
			"BLADE_FLURRY", "DEADLY_THROW", "HEROIC_CHARGE",
			"CRUSHING_BLOW", "KILLING_BLOW", "SWEEPING_BLOW", "SHIELD_BASH",
			"SILENT_MOVE", "LITERACY_COMMON", "LITERACY_CELESTIAL", "LITERACY_DRACONIC", "LITERACY_INFERNAL",
			"FOCUSED_CAST", "SILENT_CAST", "DARK_VISION", "DUAL_WIELD", "KEEN_EYE", "SIXTH_SENSE", "STRONG_WILL", "TRAP_MASTER",
			"SHAPESHIFT_WOLF", "SHAPESHIFT_BEAR", "BESTIAL_WRATH", "SLOW_AND_STEADY"};
		
		/// <summary>
		/// As with TALENTS, each name's position selects the BITSL index of the spell learned, and
		/// these are only checked when no talent name matched the suffix first.
		/// </summary>
		private static string[] SPELLS = {
				"CURE_DISEASE", "CURE_POISON", "DISPEL_MAGIC", "DIVINE_GRACE", "DIVINE_MIGHT", "DIVINE_REACH",
				"HEALING_TOUCH", "HEALING_WAVE", "RENEWING_TOUCH", "TURN_UNDEAD",
				"AMPLIFY_MAGIC", "ELECTRIC_ORB", "ENLARGE_ORB", "FLAMING_ORB", "FROZEN_ORB", "ILLUMINATION", "MAGE_ARMOUR", "MIRROR_IMAGE", "REMOVE_CURSE", "TELEKINESIS",
				"BANISH_DAEMON", "BESTOW_CURSE", "CAPTURE_SOUL", "DEMONIC_VISAGE", "ENSLAVE_DAEMON", "PLANE_SHIFT", "RELEASE_SOUL", "SUMMON_DAEMON", "VENOMOUS_ORB", "VIRULENT_ORB",
				"DIVINE_SHIELD", 
				"CONJURE_DAEMON", "IDENTIFY_ITEM", "ENCHANT_ITEM", "ELEMENTAL_ORB", "CLONE_CREATURE", "ANIMATE_DEAD", "TRANSMUTE_ITEM",
				"ARCANE_MISSILE",
				"ALTER_TERRAIN", "BIG_BEAR_SLAP", "COMMAND_BEAST", "CURE_BLEEDING", "EXPOSE_ROOTS", "FAIRY_FLIGHT", "INSECT_SWARM", "RAPTOR_STRIKE", "SHROOM_GRENADE", "SOOTHE_BEAST", "SPIRIT_WOLVES",
				"ABYSSAL_GRASP", "ARMY_OF_THE_DEAD", "CORRUPTING_CLOUD", "DANCING_WEAPONS", "GROUNDING_ORB", "MASS_DISMISSAL", "REPELLING_SMITE", "RITUAL_SACRIFICE", "SACRIFICIAL_CIRCLE", "SPECTRAL_GATEWAY"
			};		
	}
}

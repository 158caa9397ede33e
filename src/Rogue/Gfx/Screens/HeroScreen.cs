/*
 * Builds and runs the hero creation screen: one layer of widgets for name, gender, appearance,
 * optional cloak and title unlocks, four ability scores and heritage item rewards, plus a casual
 * mode that swaps manual point spending for a class choice. The screen is its own input listener,
 * so every widget event goes through handleInputEvent. That method keeps a preview creature in
 * step with the appearance fields and recomputes the ability caps and the Accept button. Showing
 * the screen restores the last draft from users/herocreate.tmp or resets to defaults. The cloak,
 * colour and title lists are rebuilt from completed challenges on every gender change or draft
 * load. getPlayer turns the widget state into a new Player, rejects unspent or over-budget points,
 * and saves the draft.
 */
using System;
using System.Collections.Generic;
using Jaldalin;
using Jaldalin.XML;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Logic.Creatures;
using Rogue.Gfx.Anims;
using UnityEngine;

namespace Rogue.Gfx.Screens
{
	/// <summary>
	/// Created hidden; it becomes usable through setVisible(true), which enables it and then loads
	/// the saved draft or resets every field.
	/// </summary>
	public class HeroScreen : LayerAnim, InputListener
	{
		private InputAnim heroNameInput;
		private GenderAnim maleSignBox;
		private GenderAnim femaleSignBox;
		/// <summary>
		/// Preview-only Player drawn by creatureAnim; appearance edits change this object, while
		/// getPlayer always builds a separate Player from the widget values.
		/// </summary>
		private Creature creature;
		private CreatureAnim creatureAnim;
		/// <summary>
		/// The six SelectAnim fields show the same label at every index, so only the selected index
		/// carries the choice; it is cast to an enum or used to index a parallel list.
		/// </summary>
		private SelectAnim baseColorField;
		private SelectAnim hairStyleField;
		private SelectAnim hairColorField;
		private SelectAnim cloakStyleField;
		private SelectAnim cloakColorField;
		private SelectAnim heroTitleField;
		private LayerAnim abilityLayer;
		/// <summary>
		/// Each RangeAnim holds one ability value inside a min/max range that the gender and
		/// remaining-points logic keep rewriting.
		/// </summary>
		private RangeAnim strengthRange;
		private RangeAnim agilityRange;
		private RangeAnim staminaRange;
		private RangeAnim charismaRange;
		/// <summary>
		/// Shows countRemaining(), refreshed by setMaleAbilityRanges and setFemaleAbilityRanges.
		/// </summary>
		private TextAnim remainingText;
		private ButtonAnim acceptButton;

		private CheckBoxAnim casualCheckBox;
		private ButtonAnim logoutButton;
		
		private LayerAnim heritageLayer;
		/// <summary>
		/// Checkbox i belongs to ITEM_REWARDS[i]; the two arrays share indices and length.
		/// </summary>
		private CheckBoxAnim[] itemRewards;
		
		private TextAreaAnim casualTextArea;
		private SelectAnim casualClassField;
		
		/// <summary>
		/// Parallel to cloakStyleField's indices and null while cloaks are locked; index 0 is
		/// always CloakStyle.None when the list exists.
		/// </summary>
		private List<CloakStyle> cloakStyles;
		/// <summary>
		/// Parallel to cloakColorField's indices and null while cloaks are locked; index 0 is
		/// always CloakColor.Brown when the list exists.
		/// </summary>
		private List<CloakColor> cloakColors;
		/// <summary>
		/// Fetched from Achievements and shown as the title field's data as is; index 0 is treated
		/// as "no title" when building or saving the hero.
		/// </summary>
		private List<string> titleRewards;

		/// <summary>
		/// Unlockable starting items; each name is both the checkbox text lookup key and the label,
		/// and each heritage is tested with Achievements to decide whether the box can be used.
		/// </summary>
		private static HeroScreen.ItemReward[] ITEM_REWARDS =
		{
			new HeroScreen.ItemReward("Wizard's staff", Heritage.WIZARD_STAFF),
			new HeroScreen.ItemReward("Bow and arrows", Heritage.BOW_AND_ARROWS),
			new HeroScreen.ItemReward("Throwing knives", Heritage.THROWING_KNIVES),
			new HeroScreen.ItemReward("Sword and buckler", Heritage.SWORD_AND_BUCKLER),
			new HeroScreen.ItemReward("Leather armour set", Heritage.LEATHER_ARMOUR_SET),
			new HeroScreen.ItemReward("Potion of antidote", Heritage.POTION_OF_ANTIDOTE),
			new HeroScreen.ItemReward("Potion of healing", Heritage.POTION_OF_HEALING),
			new HeroScreen.ItemReward("Common literacy", Heritage.COMMON_LITERACY),
			new HeroScreen.ItemReward("Dog companion", Heritage.CANIS_WOOFUS)
		};

		/// <summary>
		/// Index 0 is the "Select Class" placeholder and indices 1–7 match the cases in
		/// getClassDesc. The selected index is also cast straight to Player.HeroType, so this order
		/// has to follow that enum's values.
		/// </summary>
		private static string[] CLASS_NAMES =
		{
			"Select Class",
			"Warrior",
			"Archer",
			"Assassin",
			"Paladin",
			"Wizard",
			"Warlock",
			"Rogue"
		};

		/// <summary>
		/// Coordinates are offsets for the given alignment; with Align.Center, negative x places
		/// widgets left of centre and negative y above it.
		/// </summary>
		public HeroScreen() : base("HeroScreen", 0, 0, screenWidth, screenHeight, Align.TopLeft)
		{
			// This runs the overridden setVisible before any field is assigned; the false branch
			// only calls the base method and stops music, so no unset field is touched.
			setVisible(false);

			// Title banner taken as frame 0 of the shared screen-title image set.
			ImageAnim    titleImage      = new ImageAnim("TitleImage", ImageDefines.getScreenTitles(), 0, -360, 1, 10, Align.Center);
			             titleImage.setImageIndex(0, 0, 0);
			             addChild(titleImage);
			// The name box is its own listener source: typing produces TEXT_TYPED events that
			// reformat the name and re-check the Accept button.
			heroNameInput = new InputAnim("HeroNameInput", null, 0, -200, 320, FontDefines.DEFAULT_FONT, 26, Align.Center);
			heroNameInput.addInputListener(this);
			heroNameInput.setEnabled(true);
			addChild(heroNameInput);
			// The label is a child of the input, so its offset of -40 is measured from the input
			// and moves with it.
			TextAnim     heroNameLabel   = new TextAnim("HeroNameLabel", 0, -40, Localization.getString(StrCat.HeroScreen, "Name"), FontDefines.DEFAULT_FONT, 32, Align.Top);
			             heroNameLabel.setTintColor(ColorDefines.ORANGE);
			             heroNameInput.addChild(heroNameLabel);
			// The last constructor argument differs between the two gender boxes (false for male,
			// true for female); handleInputEvent keeps exactly one of them checked.
			maleSignBox = new GenderAnim("MaleSignBox", "rogue/images/interface/genders", -192, -200, Align.Center, false);
			maleSignBox.addInputListener(this);
			addChild(maleSignBox);
			femaleSignBox = new GenderAnim("FemaleSignBox", "rogue/images/interface/genders", 200, -200, Align.Center, true);
			femaleSignBox.addInputListener(this);
			addChild(femaleSignBox);

			// Starts as a nameless NormalRogue with no heritages; only its looks matter here,
			// since it is never returned to callers.
			creature = new Player(null, new List<Heritage>(), Player.HeroType.NormalRogue);
			// Empties the primary main-hand slot on the preview creature.
			creature.setEquippedItem(Equipment.PRI_MH, null);
			creatureAnim = new CreatureAnim("HeroViewer", -500, -260, Align.Center);
			creatureAnim.setCreature(creature);
			creatureAnim.setAnimScale(1.0f);
			addChild(creatureAnim);

			// Eight copies of one label give indices 0–7, each later cast to ShirtColor; the hair
			// style and hair colour fields below work the same way.
			baseColorField = new SelectAnim("BaseColor", null, -500, -90, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			baseColorField.setData(getStringList(Localization.getString(StrCat.HeroScreen, "Base Color"), 8), 0);
			baseColorField.setTintColor(ColorDefines.ORANGE);
			baseColorField.addInputListener(this);
			addChild(baseColorField);

			hairStyleField = new SelectAnim("HairStyle", null, -500, -30, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			hairStyleField.setData(getStringList(Localization.getString(StrCat.HeroScreen, "Hair Style"), 8), 0);
			hairStyleField.setTintColor(ColorDefines.ORANGE);
			hairStyleField.addInputListener(this);
			addChild(hairStyleField);

			hairColorField = new SelectAnim("HairColor", null, -500, 30, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			hairColorField.setData(getStringList(Localization.getString(StrCat.HeroScreen, "Hair Color"), 8), 0);
			hairColorField.setTintColor(ColorDefines.ORANGE);
			hairColorField.addInputListener(this);
			addChild(hairColorField);

			cloakStyleField = new SelectAnim("CloakStyle", null, -500, 90, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			// Cloak and title fields start with a single entry; clearChallengeRewards replaces
			// their data once unlocks are known.
			cloakStyleField.setData(getStringList(Localization.getString(StrCat.HeroScreen, "Cloak Style"), 1), 0);
			cloakStyleField.setTintColor(ColorDefines.ORANGE);
			cloakStyleField.addInputListener(this);
			addChild(cloakStyleField);

			cloakColorField = new SelectAnim("CloakColor", null, -500, 150, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			cloakColorField.setData(getStringList(Localization.getString(StrCat.HeroScreen, "Cloak Color"), 1), 0);
			cloakColorField.setTintColor(ColorDefines.ORANGE);
			cloakColorField.addInputListener(this);
			addChild(cloakColorField);
			
			heroTitleField = new SelectAnim("HeroTitle", null, -500, 210, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			heroTitleField.setData(getStringList(Localization.getString(StrCat.HeroScreen, "Select Title"), 1), 0);
			heroTitleField.setTintColor(ColorDefines.ORANGE);
			heroTitleField.addInputListener(this);
			addChild(heroTitleField);
			
			// Holds the four ability ranges and the points-remaining row, so casual mode can hide
			// them all with one setVisible call.
			abilityLayer = new LayerAnim("AbilityLayer", 0, 65, 440, 300, Align.Center);
			addChild(abilityLayer);
			
			strengthRange = new RangeAnim("StrengthField", null, 0, 0, 200, FontDefines.DEFAULT_FONT, 26, Align.TopLeft);
			strengthRange.addInputListener(this);
			abilityLayer.addChild(strengthRange);
			TextAnim     strengthLabel   = new TextAnim("StrengthLabel", 0, -30, Localization.getString(StrCat.Abilities, "Strength"), FontDefines.DEFAULT_FONT, 24, Align.Top);
			             strengthLabel.setTintColor(ColorDefines.ORANGE);
			             strengthRange.addChild(strengthLabel);

			// Strength and agility share y = 0 and split the layer by TopLeft/TopRight alignment;
			// stamina and charisma form a second row at y = 110.
			agilityRange = new RangeAnim("AgilityField", null, 0, 0, 200, FontDefines.DEFAULT_FONT, 26, Align.TopRight);
			agilityRange.addInputListener(this);
			abilityLayer.addChild(agilityRange);
			TextAnim     agilityLabel    = new TextAnim("AgilityLabel", 0, -30, Localization.getString(StrCat.Abilities, "Agility"), FontDefines.DEFAULT_FONT, 24, Align.Top);
			             agilityLabel.setTintColor(ColorDefines.ORANGE);
			             agilityRange.addChild(agilityLabel);

			staminaRange = new RangeAnim("StaminaField", null, 0, 110, 200, FontDefines.DEFAULT_FONT, 26, Align.TopLeft);
			staminaRange.addInputListener(this);
			abilityLayer.addChild(staminaRange);
			TextAnim     staminaLabel    = new TextAnim("StaminaLabel", 0, -30, Localization.getString(StrCat.Abilities, "Stamina"), FontDefines.DEFAULT_FONT, 24, Align.Top);
			             staminaLabel.setTintColor(ColorDefines.ORANGE);
			             staminaRange.addChild(staminaLabel);

			charismaRange = new RangeAnim("CharismaField", null, 0, 110, 200, FontDefines.DEFAULT_FONT, 26, Align.TopRight);
			charismaRange.addInputListener(this);
			abilityLayer.addChild(charismaRange);
			TextAnim     charismaLabel   = new TextAnim("CharismaLabel", 0, -30, Localization.getString(StrCat.Abilities, "Charisma"), FontDefines.DEFAULT_FONT, 24, Align.Top);
			             charismaLabel.setTintColor(ColorDefines.ORANGE);
			             charismaRange.addChild(charismaLabel);

			// Label and number share a position but use opposite alignments, so they sit at the
			// left and right of the same row.
			TextAnim     remainingLabel  = new TextAnim("RemainingLabel", 100, 200, Localization.getString(StrCat.HeroScreen, "Points remaining:"), FontDefines.DEFAULT_FONT, 32, Align.TopLeft);
			             remainingLabel.setTintColor(ColorDefines.ORANGE);
			             abilityLayer.addChild(remainingLabel);

			// The initial "0" is a placeholder; the real count is written by the gender ability
			// methods.
			remainingText = new TextAnim("RemainingText", 100, 200, "0", FontDefines.DEFAULT_FONT, 32, Align.TopRight);
			remainingText.setTintColor(ColorDefines.WHITE);
			abilityLayer.addChild(remainingText);

			acceptButton = new ButtonAnim("AcceptButton", null, 0, 220, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			acceptButton.addInputListener(this);
			acceptButton.setText(Localization.getString(StrCat.Buttons, "Accept"));
			addChild(acceptButton);

			// Checked means casual mode; toggling it arrives as a FOCUS_TRAVERSE_CHECK command,
			// which calls setCasualMode.
			casualCheckBox = new CheckBoxAnim("CasualCheckBox", null, 0, 280, 300, FontDefines.DEFAULT_FONT, 26, Align.Center, false);
			casualCheckBox.setTintColor(ColorDefines.ORANGE);
			casualCheckBox.addInputListener(this);
			casualCheckBox.setText(Localization.getString(StrCat.HeroScreen, "Please don't hurt me!"), 8);
			addChild(casualCheckBox);

			logoutButton = new ButtonAnim("LogoutButton", null, 10, 12, 300, FontDefines.DEFAULT_FONT, 26, Align.BottomLeft);
			logoutButton.addInputListener(this);
			logoutButton.setText(Localization.getString(StrCat.Buttons, "Logout"));
			addChild(logoutButton);
			
			// Item reward checkboxes live here so casual mode can hide all of them together.
			heritageLayer = new LayerAnim("HeritageLayer", 500, 40, 300, 360, Align.Center);
			addChild(heritageLayer);

			itemRewards = new CheckBoxAnim[ITEM_REWARDS.Length];
			for(int i = 0; i < ITEM_REWARDS.Length; i++)
			{
				// Rows are 45 px apart; with nine rewards the last row sits at y = 360, the
				// layer's height.
				itemRewards[i] = new CheckBoxAnim("ItemReward" + i, null, 0, i*45, 300, FontDefines.DEFAULT_FONT, 26, Align.TopLeft, false);
				itemRewards[i].setTintColor(ColorDefines.ORANGE);
				itemRewards[i].setText(Localization.getString(StrCat.HeroScreen, ITEM_REWARDS[i].name), 8);
				itemRewards[i].addInputListener(this);
				heritageLayer.addChild(itemRewards[i]);
			}

			// Visible only in casual mode, where it shows the casual summary or the selected
			// class's description.
			casualTextArea = new TextAreaAnim("CasualTextArea", null, 570, 15, 440, 14, FontDefines.DEFAULT_FONT, 26, Align.Center);
			casualTextArea.setTintColor(ColorDefines.CREDITS);
			casualTextArea.setVisible(false);
			addChild(casualTextArea);
			
			// Class names are localized once here; CLASS_NAMES keeps the untranslated keys.
			List<string> casualClassNames = new List<string>();
			for(int i = 0; i < CLASS_NAMES.Length; i++)
				casualClassNames.Add(Localization.getString(StrCat.HeroScreen, CLASS_NAMES[i]));

			// Hidden until casual mode is switched on; index 0 leaves Accept disabled in casual
			// mode.
			casualClassField = new SelectAnim("CasualClass", null, 0, 12, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			casualClassField.setData(casualClassNames, 0);
			casualClassField.addInputListener(this);
			casualClassField.setVisible(false);
			addChild(casualClassField);
		}

		/// <summary>
		/// Each bullet is looked up separately by its English text as the key, then joined with
		/// single or double newlines to form paragraphs.
		/// </summary>
		private string getCasualDesc()
		{
			return Localization.getString(StrCat.HeroScreen, "Casual difficulty level:")+"\n\n"+
			       Localization.getString(StrCat.HeroScreen, "- Start with class specific abilities.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- Start with class specific equipment.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- Start with class specific talents.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- Enemies are progressively weaker.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- Traps and snares do less damage.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- Unidentified items can be sold.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- Artisans have more materials.")+"\n\n"+
			       Localization.getString(StrCat.HeroScreen, "- Some heritages can't be unlocked.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- Challenges can't be unlocked.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- Kings won't be remembered.");
		}
		
		/// <summary>
		/// The class description methods fill a localized template, picked by a Localization
		/// constant, with localized talent and spell names as its arguments.
		/// </summary>
		private string getWarriorDesc()
		{
			return Localization.getString(StrCat.HeroScreen, Localization.HERO_SCREEN_WARRIOR_DESC,
			                              Localization.getString(StrCat.TalentNames, "Heroic Charge"),
			                              Localization.getString(StrCat.TalentNames, "Crushing Blow"),
			                              Localization.getString(StrCat.TalentNames, "Literacy: Common"));
		}
		
		private string getArcherDesc()
		{
			return Localization.getString(StrCat.HeroScreen, Localization.HERO_SCREEN_ARCHER_DESC, 
			                              Localization.getString(StrCat.TalentNames, "Aimed Shot"),
			                              Localization.getString(StrCat.TalentNames, "Dark Vision"),
			                              Localization.getString(StrCat.TalentNames, "Literacy: Common"));
		}

		private string getAssassinDesc()
		{
			return Localization.getString(StrCat.HeroScreen, Localization.HERO_SCREEN_ASSASSIN_DESC, 
			                              Localization.getString(StrCat.TalentNames, "Blade Flurry"),
			                              Localization.getString(StrCat.TalentNames, "Silent Move"),
			                              Localization.getString(StrCat.TalentNames, "Literacy: Common"));
		}
		
		private string getPaladinDesc()
		{
			return Localization.getString(StrCat.HeroScreen, Localization.HERO_SCREEN_PALADIN_DESC, 
			                              Localization.getString(StrCat.TalentNames, "Strong Will"),
			                              Localization.getString(StrCat.TalentNames, "Literacy: Common"),
			                              Localization.getString(StrCat.TalentNames, "Literacy: Celestial"),
			                              Localization.getString(StrCat.SpellNames,  "Divine Might"),
			                              Localization.getString(StrCat.SpellNames,  "Healing Touch"));
		}
		
		private string getWizardDesc()
		{
			return Localization.getString(StrCat.HeroScreen, Localization.HERO_SCREEN_WIZARD_DESC, 
			                              Localization.getString(StrCat.TalentNames, "Focused Cast"),
			                              Localization.getString(StrCat.TalentNames, "Literacy: Common"),
			                              Localization.getString(StrCat.TalentNames, "Literacy: Draconic"),
			                              Localization.getString(StrCat.SpellNames,  "Illumination"),
			                              Localization.getString(StrCat.SpellNames,  "Flaming Orb"));
		}
		
		private string getWarlockDesc()
		{
			return Localization.getString(StrCat.HeroScreen, Localization.HERO_SCREEN_WARLOCK_DESC, 
			                              Localization.getString(StrCat.TalentNames, "Focused Cast"),
			                              Localization.getString(StrCat.TalentNames, "Literacy: Common"),
			                              Localization.getString(StrCat.TalentNames, "Literacy: Infernal"),
			                              Localization.getString(StrCat.SpellNames,  "Demonic Visage"),
			                              Localization.getString(StrCat.SpellNames,  "Venomous Orb"));
		}
		
		/// <summary>
		/// Built like getCasualDesc, from separately localized lines joined with newlines.
		/// </summary>
		private string getRogueDesc()
		{
			return Localization.getString(StrCat.HeroScreen, "Heroic difficulty level:")+"\n\n"+
			       Localization.getString(StrCat.HeroScreen, "- Start with average abilities.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- Start with a shirt and dagger.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- Level 20 enemies are stronger.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- Enemies are better equipped.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- Most heritages are not available.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- Artisans have no materials.")+"\n\n"+
			       Localization.getString(StrCat.HeroScreen, "- The snail cushion is not there.")+"\n"+
			       Localization.getString(StrCat.HeroScreen, "- The cultists should be stopped.")+"\n\n"+
			       Localization.getString(StrCat.HeroScreen, "- Unlocks the Kingslayer title.");
		}
		
		/// <summary>
		/// Maps a casualClassField index to its text: 1 gives the warrior text and 7 the rogue
		/// text, while 0 ("Select Class") or any value outside 1–7 falls to the casual summary.
		/// </summary>
		private string getClassDesc(int index)
		{
			switch(index)
			{
			case 1:
				return getWarriorDesc();
			case 2:
				return getArcherDesc();
			case 3:
				return getAssassinDesc();
			case 4:
				return getPaladinDesc();
			case 5:
				return getWizardDesc();
			case 6:
				return getWarlockDesc();
			case 7:
				return getRogueDesc();
			default:
				return getCasualDesc();
			}
		}
		
		/// <summary>
		/// Returns count copies of the same title; a count of 0 gives an empty list.
		/// </summary>
		private List<string> getStringList(string title, int count)
		{
			List<string> list = new List<string>();
			for(int i = 0; i < count; i++)
				list.Add(title);
			return list;
		}

		public string getHeroName()
		{
			return heroNameInput.getText();
		}
		
		/// <summary>
		/// Builds the final hero from the widget state; in casual mode it also overwrites the
		/// on-screen ability ranges and values. Returns null when the points don't total 28 or the
		/// ability score exceeds the player's maximum, and saves the draft only on success.
		/// </summary>
		public Player getPlayer()
		{
			List<Heritage> heritages = new List<Heritage>();
			for(int i = 0; i < ITEM_REWARDS.Length; i++)
			{
				// A heritage is granted only if it is unlocked and still checked; the checkboxes
				// are read whether or not the heritage layer is visible.
				if(Achievements.isCompleted(ITEM_REWARDS[i].heritage, false))
				{
					if(itemRewards[i].isChecked())
						heritages.Add(ITEM_REWARDS[i].heritage);
				}
			}
			// The class index is cast straight to HeroType, so a non-casual draft passes index 0,
			// the value setCasualMode(false) leaves in the field.
			Player player = new Player(heroNameInput.getText(), heritages, (Player.HeroType) casualClassField.getIndex());

			// Gender defaults to male on the new Player; only the female case needs a call.
			if(femaleSignBox.isChecked())
				player.setFemale(true);
			player.setShirtColor((ShirtColor) baseColorField.getIndex());
			player.setHairStyle((HairStyle) hairStyleField.getIndex());
			player.setHairColor((HairColor) hairColorField.getIndex());

			// Index 0 is CloakStyle.None, so it is skipped and the player keeps its default with
			// no cloak flags set.
			if(cloakStyles != null)
			{
				int cloakStyleIndex = cloakStyleField.getIndex();
				if(cloakStyleIndex > 0 && cloakStyleIndex < cloakStyles.Count)
				{
					switch(cloakStyles[cloakStyleIndex])
					{
					case CloakStyle.Back:
						player.setCloaked(true);
						break;
					case CloakStyle.Left:
						player.setLeftCloak(true);
						break;
					case CloakStyle.Right:
						player.setRightCloak(true);
						break;
					case CloakStyle.LeftBack:
						player.setCloaked(true);
						player.setLeftCloak(true);
						break;
					case CloakStyle.RightBack:
						player.setCloaked(true);
						player.setRightCloak(true);
						break;
					}
				}
			}
			// Unlike style, colour index 0 (Brown) is applied, so any unlocked cloak colour list
			// yields a colour.
			if(cloakColors != null)
			{
				int cloakColorIndex = cloakColorField.getIndex();
				if(cloakColorIndex >= 0 && cloakColorIndex < cloakColors.Count)
					player.setCloakColor(cloakColors[cloakColorIndex]);
			}
			// Index 0 of the title list means no title, so only higher indices set one.
			if(titleRewards != null)
			{
				int heroTitleIndex = heroTitleField.getIndex();
				if(heroTitleIndex > 0 && heroTitleIndex < titleRewards.Count)
					player.setTitle(titleRewards[heroTitleIndex]);
			}
			
			// Casual mode writes fixed scores into the range widgets so the reads below pick them
			// up; ranges are set first so each value falls inside them.
			if(casualCheckBox.isChecked())
			{
				// Female ranges are shifted: strength 5–7 and charisma 7–9, with agility and
				// stamina at 6–8 as for males.
				if(femaleSignBox.isChecked())
				{
					strengthRange.setRange(5, 7);
					agilityRange.setRange(6, 8);
					staminaRange.setRange(6, 8);
					charismaRange.setRange(7, 9);
				}
				else
				{
					strengthRange.setRange(6, 8);
					agilityRange.setRange(6, 8);
					staminaRange.setRange(6, 8);
					charismaRange.setRange(6, 8);
				}
				// Each preset totals 28; e.g. male warrior 8+6+8+6 = 28 and female warrior 7+6+8+7
				// = 28, so countRemaining() becomes 0. An index that matches no case leaves the
				// values as they were.
				switch((Player.HeroType) casualClassField.getIndex())
				{
				case Player.HeroType.CasualWarrior:
					if(femaleSignBox.isChecked())
					{
						strengthRange.setValue(7);
						agilityRange.setValue(6);
						staminaRange.setValue(8);
						charismaRange.setValue(7);
					}
					else
					{
						strengthRange.setValue(8);
						agilityRange.setValue(6);
						staminaRange.setValue(8);
						charismaRange.setValue(6);
					}
					break;
				case Player.HeroType.CasualArcher:
				case Player.HeroType.CasualAssassin:
					if(femaleSignBox.isChecked())
					{
						strengthRange.setValue(6);
						agilityRange.setValue(8);
						staminaRange.setValue(7);
						charismaRange.setValue(7);
					}
					else
					{
						strengthRange.setValue(6);
						agilityRange.setValue(8);
						staminaRange.setValue(8);
						charismaRange.setValue(6);
					}
					break;
				case Player.HeroType.CasualPaladin:
					strengthRange.setValue(7);
					agilityRange.setValue(6);
					staminaRange.setValue(7);
					charismaRange.setValue(8);
					break;
				case Player.HeroType.CasualWizard:
				case Player.HeroType.CasualWarlock:
					strengthRange.setValue(6);
					agilityRange.setValue(6);
					staminaRange.setValue(8);
					charismaRange.setValue(8);
					break;
				// Flat 7 in every ability: 4 × 7 = 28, inside both the male and female ranges.
				case Player.HeroType.HeroicRogue:
					strengthRange.setValue(7);
					agilityRange.setValue(7);
					staminaRange.setValue(7);
					charismaRange.setValue(7);
					break;
				}
			}

			// Scores are copied onto the player before health and energy are refilled, so the
			// refills can use maximums based on these scores.
			player.setStrength(strengthRange.getValue());
			player.setAgility(agilityRange.getValue());
			player.setStamina(staminaRange.getValue());
			player.setCharisma(charismaRange.getValue());
			// Adding the gap between maximum and current value fills health and energy to full.
			player.adjustHealth(player.getMaxHealth()-player.getHealth(), null);
			player.adjustEnergy(player.getMaxEnergy()-player.getEnergy());
			
			// Validation runs after the player is built, so a rejected attempt still changes
			// nothing outside this method except the casual range values set above.
			if(countRemaining() != 0)
				return null;
			if(player.getAbilityScore() > player.getMaxAbilityScore())
				return null;
			// Saved only once validation passes, so the draft file reflects the last accepted
			// hero.
			saveCharacter();
			return player;
		}

		/// <summary>
		/// Enabling also re-checks the heritage boxes to their unlocked defaults and re-evaluates
		/// Accept; disabling dims the whole screen to half opacity.
		/// </summary>
		public override void setEnabled(bool enabled)
		{
			setEnabled(enabled, true);
			setOpacity(enabled ? 1.0f : 0.5f, true);
			if(enabled)
			{
				clearHeritageRewards();
				enableAcceptButton();
			}
		}

		/// <summary>
		/// Showing enables the screen, restores the saved draft or resets every field, and starts
		/// the screen's music and login background; hiding stops the music.
		/// </summary>
		public override void setVisible(bool visible)
		{
			base.setVisible(visible);
			if(visible)
			{
				// Enabled before loading so the heritage reset and Accept check in setEnabled run
				// first; loadCharacter then overwrites them.
				setEnabled(true);
				// No readable draft: reset to a blank name, default looks for the checked gender,
				// fresh unlock lists, and casual mode with no class chosen.
				if(!loadCharacter())
				{
					acceptButton.setEnabled(false);
					heroNameInput.setText(null);
					gfx.requestFocus(heroNameInput);
					if(femaleSignBox.isChecked())
						showFemaleAbilities();
					else
						showMaleAbilities();
					clearChallengeRewards();
					clearHeritageRewards();
					// New heroes start in casual mode; the text and class index set on the next
					// two lines repeat what setCasualMode already does.
					setCasualMode(true);
					casualTextArea.setText(getCasualDesc());
					casualClassField.setIndex(0);
				}
				SoundDefines.playMusic(Music.HeroScreen);
				Singletons.client.setBackground(Background.LoginScreen);
			}
			else
			{
				SoundDefines.stopMusic();
			}
		}
		
		/// <summary>
		/// Switches between casual mode (class choice, description, abilities and heritages hidden)
		/// and manual mode (point spending and heritage boxes). Both paths reset the class to
		/// "Select Class", so a caller restoring a class must set it after this call.
		/// </summary>
		public void setCasualMode(bool casual)
		{
			// Only changes the checkbox when it differs, so calling this from the checkbox's own
			// event leaves its state alone.
			if(casual != casualCheckBox.isChecked())
				casualCheckBox.setChecked(casual);
			
			casualTextArea.setText(getCasualDesc());
			casualClassField.setIndex(0);

			// Casual mode disables Accept outright because the class index was just reset to 0.
			if(casual)
			{
				abilityLayer.setVisible(false);
				heritageLayer.setVisible(false);
				strengthRange.setEnabled(false);
				agilityRange.setEnabled(false);
				staminaRange.setEnabled(false);
				charismaRange.setEnabled(false);
				casualTextArea.setVisible(true);
				casualClassField.setVisible(true);
				acceptButton.setEnabled(false);
			}
			else
			{
				abilityLayer.setVisible(true);
				heritageLayer.setVisible(true);
				strengthRange.setEnabled(true);
				agilityRange.setEnabled(true);
				staminaRange.setEnabled(true);
				charismaRange.setEnabled(true);
				casualTextArea.setVisible(false);
				casualClassField.setVisible(false);
				// Manual mode uses the normal rule: a valid name and all 28 points spent.
				enableAcceptButton();
			}
		}

		/// <summary>
		/// Writes the draft to users/herocreate.tmp as one &lt;hero&gt; element whose attributes
		/// are all strings. Cloak style and colour are stored as enum values rather than list
		/// indices, so a draft still loads after the unlock lists change.
		/// </summary>
		private void saveCharacter()
		{
			XMLTree xml = new XMLTree("<hero/>");
			xml.getRoot().addAttribute("name", heroNameInput.getText());
			xml.getRoot().addAttribute("female", femaleSignBox.isChecked().ToString());
			xml.getRoot().addAttribute("basecolor", "" + baseColorField.getIndex());
			xml.getRoot().addAttribute("hairstyle", "" + hairStyleField.getIndex());
			xml.getRoot().addAttribute("haircolor", "" + hairColorField.getIndex());

			// Style index 0 (None) writes no attribute; loading treats a missing attribute as
			// None.
			if(cloakStyles != null)
			{
				int cloakStyleIndex = cloakStyleField.getIndex();
				if(cloakStyleIndex > 0 && cloakStyleIndex < cloakStyles.Count)
					xml.getRoot().addAttribute("cloakstyle", "" + (int)cloakStyles[cloakStyleIndex]);
			}
			
			if(cloakColors != null)
			{
				int cloakColorIndex = cloakColorField.getIndex();
				// Colour is written for every valid index, including 0 (Brown).
				if(cloakColorIndex >= 0 && cloakColorIndex < cloakColors.Count)
					xml.getRoot().addAttribute("cloakcolor", "" + (int)cloakColors[cloakColorIndex]);
			}
			
			if(titleRewards != null)
			{
				int heroTitleIndex = heroTitleField.getIndex();
				// Stores the title text itself; loading finds it again by string comparison.
				if(heroTitleIndex > 0 && heroTitleIndex < titleRewards.Count)
					xml.getRoot().addAttribute("title", titleRewards[heroTitleIndex]);
			}

			xml.getRoot().addAttribute("strength", "" + strengthRange.getValue());
			xml.getRoot().addAttribute("agility", "" + agilityRange.getValue());
			xml.getRoot().addAttribute("stamina", "" + staminaRange.getValue());
			xml.getRoot().addAttribute("charisma", "" + charismaRange.getValue());
			// Outside casual mode setCasualMode(false) leaves this index at 0, so loadCharacter
			// reads a 0 back as manual mode.
			xml.getRoot().addAttribute("herotype", "" + casualClassField.getIndex());
			Singletons.writeData("users/herocreate.tmp", xml);
		}

		/// <summary>
		/// Restores the draft written by saveCharacter; returns false without touching any widget
		/// when no readable file exists. Gender is applied first because
		/// showMaleAbilities/showFemaleAbilities reset looks and abilities; the unlock lists are
		/// rebuilt next; saved values are laid on top after that.
		/// </summary>
		private bool loadCharacter()
		{
			XMLTree xml = Singletons.readData("users/herocreate.tmp");
			if (xml != null && xml.getRoot() != null)
			{
				XMLNode root = xml.getRoot();
				if(root.getAttribute("name") != null)
					heroNameInput.setText(root.getAttribute("name"));
				// A missing or unparsable "female" attribute gives male here, as
				// getBooleanAttribute returns false.
				if(root.getBooleanAttribute("female"))
					showFemaleAbilities();
				else
					showMaleAbilities();
				// Must run before the cloak and title lookups below, since it rebuilds the lists
				// they search.
				clearChallengeRewards();
				clearHeritageRewards();

				// Each appearance attribute falls back to index 0 and its matching enum value when
				// missing.
				if(root.getAttribute("basecolor") != null)
				{
					int colorIndex = root.getIntAttribute("basecolor");
					baseColorField.setIndex(colorIndex);
					creature.setShirtColor((ShirtColor) colorIndex);
				}
				else
				{
					baseColorField.setIndex(0);
					creature.setShirtColor(ShirtColor.Black);
				}
				if(root.getAttribute("hairstyle") != null)
				{
					int styleIndex = root.getIntAttribute("hairstyle");
					hairStyleField.setIndex(styleIndex);
					creature.setHairStyle((HairStyle) styleIndex);
				}
				else
				{
					hairStyleField.setIndex(0);
					creature.setHairStyle(HairStyle.Short1);
				}
				if(root.getAttribute("haircolor") != null)
				{
					int colorIndex = root.getIntAttribute("haircolor");
					hairColorField.setIndex(colorIndex);
					creature.setHairColor((HairColor) colorIndex);
				}
				else
				{
					hairColorField.setIndex(0);
					creature.setHairColor(HairColor.Black);
				}
				
				// A saved cloak style counts only if it is still in the unlocked list; e.g. a
				// saved LeftBack with only None and Back unlocked falls back to None.
				bool foundCloakStyle = false;
				if(cloakStyles != null)
				{
					if(root.getAttribute("cloakstyle") != null)
					{
						int styleIndex = root.getIntAttribute("cloakstyle");
						for(int i = 0; i < cloakStyles.Count; i++)
						{
							// The saved number is an enum value; its position i in cloakStyles is
							// the index the dropdown needs.
							if(styleIndex == (int) cloakStyles[i])
							{
								cloakStyleField.setIndex(i);
								setCloakStyle((CloakStyle) styleIndex);
								foundCloakStyle = true;
								break;
							}
						}
					}
				}
				if(!foundCloakStyle)
				{
					cloakStyleField.setIndex(0);
					setCloakStyle(CloakStyle.None);
				}
				
				bool foundCloakColor = false;
				if(cloakColors != null)
				{
					if(root.getAttribute("cloakcolor") != null)
					{
						int colorIndex = root.getIntAttribute("cloakcolor");
						for(int i = 0; i < cloakColors.Count; i++)
						{
							if(colorIndex == (int) cloakColors[i])
							{
								cloakColorField.setIndex(i);
								creature.setCloakColor((CloakColor) colorIndex);
								foundCloakColor = true;
								break;
							}
						}
					}
				}
				// Colour falls back to Brown when cloaks are locked, nothing was saved, or the
				// saved colour is no longer unlocked.
				if(!foundCloakColor)
				{
					cloakColorField.setIndex(0);
					creature.setCloakColor(CloakColor.Brown);
				}
				
				bool foundTitleReward = false;
				// titleRewards was just reloaded by clearChallengeRewards; with one entry or fewer
				// there is no real title to restore.
				if(titleRewards.Count > 1)
				{
					if(root.getAttribute("title") != null)
					{
						string titleReward = root.getAttribute("title");
						for(int i = 0; i < titleRewards.Count; i++)
						{
							if(titleReward.CompareTo(titleRewards[i]) == 0)
							{
								heroTitleField.setIndex(i);
								foundTitleReward = true;
								break;
							}
						}
					}
				}
				if(!foundTitleReward)
				{
					heroTitleField.setIndex(0);
				}
				
				// Abilities are restored after the gender ranges are set; the range caps are
				// recomputed further down.
				if(root.getAttribute("strength") != null)
					strengthRange.setValue(root.getIntAttribute("strength"));
				if(root.getAttribute("agility") != null)
					agilityRange.setValue(root.getIntAttribute("agility"));
				if(root.getAttribute("stamina") != null)
					staminaRange.setValue(root.getIntAttribute("stamina"));
				if(root.getAttribute("charisma") != null)
					charismaRange.setValue(root.getIntAttribute("charisma"));
				// Values 1–7 restore a casual class; 0, negatives or anything past CLASS_NAMES
				// restore manual mode.
				if(root.getAttribute("herotype") != null)
				{
					int heroType = root.getIntAttribute("herotype");
					if(heroType > 0 && heroType < CLASS_NAMES.Length)
					{
						// setCasualMode resets the class index to 0, so the saved class is applied
						// after it, along with its description.
						setCasualMode(true);
						casualClassField.setIndex(heroType);
						casualTextArea.setText(getClassDesc(heroType));
					}
					else
					{
						setCasualMode(false);
					}
				}
				else
				{
					setCasualMode(false);
				}

				// Recomputes remaining points, range caps, the remaining text and Accept for the
				// restored values.
				if(femaleSignBox.isChecked())
					setFemaleAbilityRanges();
				else
					setMaleAbilityRanges();
				// Focus goes to Accept when the draft is already complete, otherwise to the name
				// box.
				enableAcceptButton();
				if(acceptButton.isEnabled())
					gfx.requestFocus(acceptButton);
				else
					gfx.requestFocus(heroNameInput);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The ability budget is 28; male defaults of 6+6+6+6 = 24 and female defaults of 5+6+6+7 =
		/// 24 both leave 4. Negative results mean overspending.
		/// </summary>
		private int countRemaining()
		{
			return 28 - strengthRange.getValue() - agilityRange.getValue() - staminaRange.getValue() - charismaRange.getValue();
		}
		
		/// <summary>
		/// Reformats the typed name in place: letters only, the first letter and any letter after a
		/// hyphen or apostrophe upper case and the rest lower case. At most one apostrophe and one
		/// hyphen are kept, never as the first character, and every other ASCII character is
		/// dropped. E.g. "o'BRIEN-smith 2" becomes "O'Brien-Smith".
		/// </summary>
		private void capitalizeName()
		{
			string name = heroNameInput.getText();
			if(name != null && name.Length > 0)
			{
				int numApostrophes = 0;
				int numHyphens = 0;
				string newName = "";
				bool capitalize = true;
				// capitalize is true at the start and right after a kept apostrophe or hyphen; the
				// first letter after that clears it.
				for(int i = 0; i < name.Length; i++)
				{
					char c = name[i];
					// Converts by ASCII arithmetic, so only a–z and A–Z change case.
					if(capitalize && c >= 'a' && c <= 'z')
					{
						newName += (char)(c - 'a' + 'A');
						capitalize = false;
					}
					else if(!capitalize && c >= 'A' && c <= 'Z')
					{
						newName += (char)(c - 'A' + 'a');
					}
					else if((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
					{
						newName += c;
						capitalize = false;
					}
					else if(c == '\'' && numApostrophes == 0 && newName.Length > 0)
					{
						newName += c;
						numApostrophes++;
						capitalize = true;
					}
					else if(c == '-' && numHyphens == 0 && newName.Length > 0)
					{
						newName += c;
						numHyphens++;
						capitalize = true;
					}
					else if(c >= 128 && Singletons.client.isOffline() && Localization.isCustomLocale())
					{
						newName += c;
					}
				}
				// A name reduced to nothing is stored as null, which isAllowedHeroname rejects.
				if(newName.Length > 0)
				{
					heroNameInput.setText(newName);
				}
				else
				{
					heroNameInput.setText(null);
				}
			}
		}

		/// <summary>
		/// Accept needs a non-empty name, plus either all points spent or casual mode with a real
		/// class chosen (index not 0).
		/// </summary>
		private void enableAcceptButton()
		{
			if(isAllowedHeroname(heroNameInput.getText()) && (countRemaining() == 0 || (casualCheckBox.isChecked() && casualClassField.getIndex() != 0)))
				acceptButton.setEnabled(true);
			else
				acceptButton.setEnabled(false);
		}

		/// <summary>
		/// Only checks that the name is non-null and non-empty; characters were already limited by
		/// capitalizeName.
		/// </summary>
		private bool isAllowedHeroname(string name)
		{
			if(name == null || name.Length <= 0)
				return false;
			return true;
		}

		/// <summary>
		/// Sets the preview creature's three cloak flags as a group, so each style also clears the
		/// flags it doesn't use.
		/// </summary>
		private void setCloakStyle(CloakStyle cloakStyle)
		{
			switch(cloakStyle)
			{
			case CloakStyle.None:
				creature.setCloaked(false);
				creature.setLeftCloak(false);
				creature.setRightCloak(false);
				break;
			case CloakStyle.Back:
				creature.setCloaked(true);
				creature.setLeftCloak(false);
				creature.setRightCloak(false);
				break;
			case CloakStyle.Left:
				creature.setCloaked(false);
				creature.setLeftCloak(true);
				creature.setRightCloak(false);
				break;
			case CloakStyle.Right:
				creature.setCloaked(false);
				creature.setLeftCloak(false);
				creature.setRightCloak(true);
				break;
			case CloakStyle.LeftBack:
				creature.setCloaked(true);
				creature.setLeftCloak(true);
				creature.setRightCloak(false);
				break;
			case CloakStyle.RightBack:
				creature.setCloaked(true);
				creature.setLeftCloak(false);
				creature.setRightCloak(true);
				break;
			}
		}

		/// <summary>
		/// Switches to the male look and resets abilities to 6 each (4 points left). Hair style
		/// index 2 is the male default, where the female default is 0.
		/// </summary>
		public void showMaleAbilities()
		{
			baseColorField.setIndex(0);
			hairStyleField.setIndex(2);
			hairColorField.setIndex(0);
			creature.setFemale(false);
			creature.setShirtColor((ShirtColor) baseColorField.getIndex());
			creature.setHairStyle((HairStyle) hairStyleField.getIndex());
			creature.setHairColor((HairColor) hairColorField.getIndex());
			maleSignBox.setChecked(true);
			femaleSignBox.setChecked(false);
			// Ranges are widened before the values are set so the starting values fall inside
			// them.
			strengthRange.setRange(6, 8);
			agilityRange.setRange(6, 8);
			staminaRange.setRange(6, 8);
			charismaRange.setRange(6, 8);
			strengthRange.setValue(6);
			agilityRange.setValue(6);
			staminaRange.setValue(6);
			charismaRange.setValue(6);
			// Narrows the caps if needed and refreshes the remaining text and Accept.
			setMaleAbilityRanges();
		}

		/// <summary>
		/// While points remain, each ability may move anywhere in 6–8; once none remain, each
		/// range's top is capped at its current value so nothing can rise. E.g. 8,6,7,7 leaves 0
		/// points, so strength keeps 6–8, agility becomes 6–6, and stamina and charisma become 6–7.
		/// </summary>
		public void setMaleAbilityRanges()
		{
			int count = countRemaining();
			if(count > 0)
			{
				strengthRange.setRange(6, 8);
				agilityRange.setRange(6, 8);
				staminaRange.setRange(6, 8);
				charismaRange.setRange(6, 8);
			}
			else
			{
				if(strengthRange.getValue() == 6)
					strengthRange.setRange(6, 6);
				else
					strengthRange.setRange(6, strengthRange.getValue());
				if(agilityRange.getValue() == 6)
					agilityRange.setRange(6, 6);
				else
					agilityRange.setRange(6, agilityRange.getValue());
				if(staminaRange.getValue() == 6)
					staminaRange.setRange(6, 6);
				else
					staminaRange.setRange(6, staminaRange.getValue());
				if(charismaRange.getValue() == 6)
					charismaRange.setRange(6, 6);
				else
					charismaRange.setRange(6, charismaRange.getValue());
			}
			// The count is shown even when negative, e.g. after a loaded draft overspent.
			remainingText.setText("" + count, 0);
			enableAcceptButton();
		}

		/// <summary>
		/// Female counterpart of showMaleAbilities: hair style 0, and starting abilities 5/6/6/7
		/// inside ranges 5–7, 6–8, 6–8 and 7–9, leaving 4 points.
		/// </summary>
		public void showFemaleAbilities()
		{
			baseColorField.setIndex(0);
			hairStyleField.setIndex(0);
			hairColorField.setIndex(0);
			creature.setFemale(true);
			creature.setShirtColor((ShirtColor) baseColorField.getIndex());
			creature.setHairStyle((HairStyle) hairStyleField.getIndex());
			creature.setHairColor((HairColor) hairColorField.getIndex());
			maleSignBox.setChecked(false);
			femaleSignBox.setChecked(true);
			strengthRange.setRange(5, 7);
			agilityRange.setRange(6, 8);
			staminaRange.setRange(6, 8);
			charismaRange.setRange(7, 9);
			strengthRange.setValue(5);
			agilityRange.setValue(6);
			staminaRange.setValue(6);
			charismaRange.setValue(7);
			setFemaleAbilityRanges();
		}

		/// <summary>
		/// Same capping rule as setMaleAbilityRanges using the female floors: strength 5, agility
		/// 6, stamina 6, charisma 7.
		/// </summary>
		public void setFemaleAbilityRanges()
		{
			int count = countRemaining();
			if(count > 0)
			{
				strengthRange.setRange(5, 7);
				agilityRange.setRange(6, 8);
				staminaRange.setRange(6, 8);
				charismaRange.setRange(7, 9);
			}
			else
			{
				if(strengthRange.getValue() == 5)
					strengthRange.setRange(5, 5);
				else
					strengthRange.setRange(5, strengthRange.getValue());
				if(agilityRange.getValue() == 6)
					agilityRange.setRange(6, 6);
				else
					agilityRange.setRange(6, agilityRange.getValue());
				if(staminaRange.getValue() == 6)
					staminaRange.setRange(6, 6);
				else
					staminaRange.setRange(6, staminaRange.getValue());
				if(charismaRange.getValue() == 7)
					charismaRange.setRange(7, 7);
				else
					charismaRange.setRange(7, charismaRange.getValue());
			}
			remainingText.setText("" + count, 0);
			enableAcceptButton();
		}

		/// <summary>
		/// Rebuilds the cloak and title options from completed challenges and resets them to their
		/// first entry and the preview to no cloak. Cloak colour and style exist only after
		/// BAD_ROMANCE; without it both lists are null and the fields are disabled with one
		/// placeholder entry.
		/// </summary>
		public void clearChallengeRewards()
		{
			if(Achievements.isCompleted(Challenge.BAD_ROMANCE))
			{
				cloakStyles = new List<CloakStyle>();
				cloakStyles.Add(CloakStyle.None);
				cloakStyles.Add(CloakStyle.Back);
				// UNDEAD_PARTY adds the four side and combined styles, giving six in all.
				if(Achievements.isCompleted(Challenge.UNDEAD_PARTY))
				{
					cloakStyles.Add(CloakStyle.Left);
					cloakStyles.Add(CloakStyle.Right);
					cloakStyles.Add(CloakStyle.LeftBack);
					cloakStyles.Add(CloakStyle.RightBack);
				}
				// The dropdown gets one repeated label per unlocked style, so its indices line up
				// with cloakStyles.
				cloakStyleField.setData(getStringList(Localization.getString(StrCat.HeroScreen, "Cloak Style"), cloakStyles.Count), 0);
				cloakStyleField.setEnabled(true);
				cloakStyleField.setIndex(0);
				setCloakStyle(CloakStyle.None);
				
				// Brown is always first; each completed colour challenge appends one colour in a
				// fixed order, so a colour's index depends on which others are unlocked.
				cloakColors = new List<CloakColor>();
				cloakColors.Add(CloakColor.Brown);
				if(Achievements.isCompleted(Challenge.THE_RED_MIST))
					cloakColors.Add(CloakColor.Red);
				if(Achievements.isCompleted(Challenge.POISON_BLADE))
					cloakColors.Add(CloakColor.Green);
				if(Achievements.isCompleted(Challenge.FROSTY_TOUCH))
					cloakColors.Add(CloakColor.Blue);
				if(Achievements.isCompleted(Challenge.MY_PRECIOUS))
					cloakColors.Add(CloakColor.Purple);
				if(Achievements.isCompleted(Challenge.DARK_SHROUD))
					cloakColors.Add(CloakColor.Black);
				if(Achievements.isCompleted(Challenge.FULLY_BUFFED))
					cloakColors.Add(CloakColor.White);
				cloakColorField.setData(getStringList(Localization.getString(StrCat.HeroScreen, "Cloak Color"), cloakColors.Count), 0);
				cloakColorField.setEnabled(true);
				cloakColorField.setIndex(0);
				creature.setCloakColor(CloakColor.Brown);
			}
			else
			{
				cloakStyles = null;
				cloakStyleField.setData(getStringList(Localization.getString(StrCat.HeroScreen, "Cloak Style"), 1), 0);
				cloakStyleField.setEnabled(false);
				cloakStyleField.setIndex(0);
				cloakColors = null;
				cloakColorField.setData(getStringList(Localization.getString(StrCat.HeroScreen, "Cloak Color"), 1), 0);
				cloakColorField.setEnabled(false);
				cloakColorField.setIndex(0);
			}
			// The title field stays enabled here, even when the list has only the no-title entry.
			titleRewards = Achievements.getTitleRewards();
			heroTitleField.setData(titleRewards, 0);
			heroTitleField.setEnabled(true);
			heroTitleField.setIndex(0);
		}
		
		/// <summary>
		/// Resets every reward box: unlocked heritages are enabled and checked, locked ones
		/// disabled and unchecked.
		/// </summary>
		public void clearHeritageRewards()
		{
			for(int i = 0; i < ITEM_REWARDS.Length; i++)
			{
				if(Achievements.isCompleted(ITEM_REWARDS[i].heritage, false))
				{
					itemRewards[i].setEnabled(true);
					itemRewards[i].setChecked(true);
				}
				else
				{
					itemRewards[i].setEnabled(false);
					itemRewards[i].setChecked(false);
				}
			}
		}

		/// <summary>
		/// Single entry point for all widget events. ACTION_EVENT with no text means a widget was
		/// activated or changed; with text it is a focus command (forward, backward, escape,
		/// check). Mouse events drive heritage tooltips, typing reformats the name, and key presses
		/// map movement keys onto focus commands.
		/// </summary>
		public void handleInputEvent(InputEvent e)
		{
			if(e.getID() == InputEvent.ACTION_EVENT)
			{
				string command = e.getText();
				if(command == null)
				{
					// Gender boxes act as a pair: choosing one unchecks the other, resets looks
					// and abilities for that gender, then rebuilds unlocks, which also resets
					// cloak and title.
					if(e.getSource() == maleSignBox)
					{
						femaleSignBox.setChecked(false);
						showMaleAbilities();
						clearChallengeRewards();
						gfx.requestFocus(heroNameInput);
					}
					else if(e.getSource() == femaleSignBox)
					{
						maleSignBox.setChecked(false);
						showFemaleAbilities();
						clearChallengeRewards();
						gfx.requestFocus(heroNameInput);
					}
					else if(e.getSource() == logoutButton)
					{
						// Disabled first so repeated clicks can't send a second logout.
						logoutButton.setEnabled(false);
						Singletons.client.handleGUIEvent(GUIEvent.Logout);
					}
					else if(e.getSource() == acceptButton)
					{
						// Repeats the enableAcceptButton rule in case the button was activated
						// while the state no longer qualifies; the button is disabled before
						// CreateHero is sent.
						if(isAllowedHeroname(heroNameInput.getText()) && (countRemaining() == 0 || (casualCheckBox.isChecked() && casualClassField.getIndex() != 0)))
						{
							acceptButton.setEnabled(false);
							Singletons.client.handleGUIEvent(GUIEvent.CreateHero);
						}
					}
					else if(e.getSource() == baseColorField)
					{
						// Appearance changes only affect the preview here; getPlayer reads the
						// indices again.
						creature.setShirtColor((ShirtColor) baseColorField.getIndex());
					}
					else if(e.getSource() == hairStyleField)
					{
						creature.setHairStyle((HairStyle) hairStyleField.getIndex());
					}
					else if(e.getSource() == hairColorField)
					{
						creature.setHairColor((HairColor) hairColorField.getIndex());
					}
					else if(e.getSource() == cloakStyleField)
					{
						// A locked field has exactly one entry and a null list, so requiring more
						// than one entry keeps the list lookup away from null.
						if(cloakStyleField.getData().Count > 1)
							setCloakStyle(cloakStyles[cloakStyleField.getIndex()]);
					}
					else if(e.getSource() == cloakColorField)
					{
						if(cloakColorField.getData().Count > 1)
							creature.setCloakColor(cloakColors[cloakColorField.getIndex()]);
					}
					else if(e.getSource() == strengthRange
					        || e.getSource() == agilityRange
					        || e.getSource() == staminaRange
					        || e.getSource() == charismaRange)
					{
						// Any ability change recomputes the caps and the remaining count for the
						// current gender.
						if(femaleSignBox.isChecked())
							setFemaleAbilityRanges();
						else
							setMaleAbilityRanges();
					}
					else if(e.getSource() == casualClassField)
					{
						// Shows the chosen class's text, or the casual summary for "Select Class",
						// and re-checks Accept.
						casualTextArea.setText(getClassDesc(casualClassField.getIndex()));
						enableAcceptButton();
					}
				}
				else if(command.CompareTo(FOCUS_TRAVERSE_FORWARD) == 0)
				{
					// Forward order: name, base colour, hair style, hair colour, then cloak style,
					// cloak colour and title when enabled, then the casual class or the first
					// adjustable ability, then Accept if enabled or the casual box, then logout,
					// then back to name.
					if(e.getSource() == heroNameInput)
						gfx.requestFocus(baseColorField);
					else if(e.getSource() == baseColorField)
						gfx.requestFocus(hairStyleField);
					else if(e.getSource() == hairStyleField)
						gfx.requestFocus(hairColorField);
					else if(e.getSource() == hairColorField)
					{
						// Each step skips controls that are disabled or not adjustable, trying the
						// later candidates in order.
						if(cloakStyleField.isEnabled())
							gfx.requestFocus(cloakStyleField);
						else if(heroTitleField.isEnabled())
							gfx.requestFocus(heroTitleField);
						else if(casualCheckBox.isChecked())
							gfx.requestFocus(casualClassField);
						else if(strengthRange.isAdjustable())
							gfx.requestFocus(strengthRange);
						else if(agilityRange.isAdjustable())
							gfx.requestFocus(agilityRange);
						else if(staminaRange.isAdjustable())
							gfx.requestFocus(staminaRange);
						else if(charismaRange.isAdjustable())
							gfx.requestFocus(charismaRange);
					}
					else if(e.getSource() == cloakStyleField)
					{
						if(cloakColorField.isEnabled())
							gfx.requestFocus(cloakColorField);
						else if(heroTitleField.isEnabled())
							gfx.requestFocus(heroTitleField);
						else if(casualCheckBox.isChecked())
							gfx.requestFocus(casualClassField);
						else if(strengthRange.isAdjustable())
							gfx.requestFocus(strengthRange);
						else if(agilityRange.isAdjustable())
							gfx.requestFocus(agilityRange);
						else if(staminaRange.isAdjustable())
							gfx.requestFocus(staminaRange);
						else if(charismaRange.isAdjustable())
							gfx.requestFocus(charismaRange);
					}
					else if(e.getSource() == cloakColorField)
					{
						if(heroTitleField.isEnabled())
							gfx.requestFocus(heroTitleField);
						else if(casualCheckBox.isChecked())
							gfx.requestFocus(casualClassField);
						else if(strengthRange.isAdjustable())
							gfx.requestFocus(strengthRange);
						else if(agilityRange.isAdjustable())
							gfx.requestFocus(agilityRange);
						else if(staminaRange.isAdjustable())
							gfx.requestFocus(staminaRange);
						else if(charismaRange.isAdjustable())
							gfx.requestFocus(charismaRange);
					}
					else if(e.getSource() == heroTitleField)
					{
						if(casualCheckBox.isChecked())
							gfx.requestFocus(casualClassField);
						else if(strengthRange.isAdjustable())
							gfx.requestFocus(strengthRange);
						else if(agilityRange.isAdjustable())
							gfx.requestFocus(agilityRange);
						else if(staminaRange.isAdjustable())
							gfx.requestFocus(staminaRange);
						else if(charismaRange.isAdjustable())
							gfx.requestFocus(charismaRange);
					}
					else if(e.getSource() == strengthRange)
					{
						// After the last adjustable ability, focus goes to Accept when enabled,
						// otherwise to the casual checkbox.
						if(agilityRange.isAdjustable())
							gfx.requestFocus(agilityRange);
						else if(staminaRange.isAdjustable())
							gfx.requestFocus(staminaRange);
						else if(charismaRange.isAdjustable())
							gfx.requestFocus(charismaRange);
						else if(acceptButton.isEnabled())
							gfx.requestFocus(acceptButton);
						else
							gfx.requestFocus(casualCheckBox);
					}
					else if(e.getSource() == agilityRange)
					{
						if(staminaRange.isAdjustable())
							gfx.requestFocus(staminaRange);
						else if(charismaRange.isAdjustable())
							gfx.requestFocus(charismaRange);
						else if(acceptButton.isEnabled())
							gfx.requestFocus(acceptButton);
						else
							gfx.requestFocus(casualCheckBox);
					}
					else if(e.getSource() == staminaRange)
					{
						if(charismaRange.isAdjustable())
							gfx.requestFocus(charismaRange);
						else if(acceptButton.isEnabled())
							gfx.requestFocus(acceptButton);
						else
							gfx.requestFocus(casualCheckBox);
					}
					else if(e.getSource() == charismaRange)
					{
						if(acceptButton.isEnabled())
							gfx.requestFocus(acceptButton);
						else
							gfx.requestFocus(casualCheckBox);
					}
					else if(e.getSource() == casualClassField)
					{
						if(acceptButton.isEnabled())
							gfx.requestFocus(acceptButton);
						else
							gfx.requestFocus(casualCheckBox);
					}
					else if(e.getSource() == acceptButton)
					{
						gfx.requestFocus(casualCheckBox);
					}
					else if(e.getSource() == casualCheckBox)
					{
						gfx.requestFocus(logoutButton);
					}
					else if(e.getSource() == logoutButton)
					{
						gfx.requestFocus(heroNameInput);
					}
					else if(casualCheckBox.isChecked() == false)
					{
						// Reward checkboxes are navigated only in manual mode: focus moves to the
						// next enabled box below, or after the last to Accept or, if that is
						// disabled, the name box.
						int index = -1;
						for(int i = 0; i < itemRewards.Length; i++)
						{
							if(e.getSource() == itemRewards[i])
							{
								index = i;
								break;
							}
						}
						if(index >= 0)
						{
							for(int i = index+1; i < itemRewards.Length; i++)
							{
								if(itemRewards[i].isEnabled())
								{
									gfx.requestFocus(itemRewards[i]);
									return;
								}
							}
							if(acceptButton.isEnabled())
								gfx.requestFocus(acceptButton);
							else
								gfx.requestFocus(heroNameInput);
						}
					}
				}
				else if(command.CompareTo(FOCUS_TRAVERSE_BACKWARD) == 0)
				{
					// Backward order mirrors the forward chain, skipping disabled cloak and title
					// fields and non-adjustable abilities; backing out of the name box wraps to
					// logout.
					if(e.getSource() == heroNameInput)
						gfx.requestFocus(logoutButton);
					else if(e.getSource() == baseColorField)
						gfx.requestFocus(heroNameInput);
					else if(e.getSource() == hairStyleField)
						gfx.requestFocus(baseColorField);
					else if(e.getSource() == hairColorField)
						gfx.requestFocus(hairStyleField);
					else if(e.getSource() == cloakStyleField)
						gfx.requestFocus(hairColorField);
					else if(e.getSource() == cloakColorField)
						gfx.requestFocus(cloakStyleField);
					else if(e.getSource() == heroTitleField)
					{
						// Falls back through cloak colour and cloak style to hair colour, the last
						// control that is always present.
						if(cloakColorField.isEnabled())
							gfx.requestFocus(cloakColorField);
						else if(cloakStyleField.isEnabled())
							gfx.requestFocus(cloakStyleField);
						else
							gfx.requestFocus(hairColorField);
					}
					else if(e.getSource() == strengthRange)
					{
						if(heroTitleField.isEnabled())
							gfx.requestFocus(heroTitleField);
						else if(cloakColorField.isEnabled())
							gfx.requestFocus(cloakColorField);
						else if(cloakStyleField.isEnabled())
							gfx.requestFocus(cloakStyleField);
						else
							gfx.requestFocus(hairColorField);
					}
					else if(e.getSource() == agilityRange)
					{
						if(strengthRange.isAdjustable())
							gfx.requestFocus(strengthRange);
						else if(heroTitleField.isEnabled())
							gfx.requestFocus(heroTitleField);
						else if(cloakColorField.isEnabled())
							gfx.requestFocus(cloakColorField);
						else if(cloakStyleField.isEnabled())
							gfx.requestFocus(cloakStyleField);
						else
							gfx.requestFocus(hairColorField);
					}
					else if(e.getSource() == staminaRange)
					{
						if(agilityRange.isAdjustable())
							gfx.requestFocus(agilityRange);
						else if(strengthRange.isAdjustable())
							gfx.requestFocus(strengthRange);
						else if(heroTitleField.isEnabled())
							gfx.requestFocus(heroTitleField);
						else if(cloakColorField.isEnabled())
							gfx.requestFocus(cloakColorField);
						else if(cloakStyleField.isEnabled())
							gfx.requestFocus(cloakStyleField);
						else
							gfx.requestFocus(hairColorField);
					}
					else if(e.getSource() == charismaRange)
					{
						if(staminaRange.isAdjustable())
							gfx.requestFocus(staminaRange);
						else if(agilityRange.isAdjustable())
							gfx.requestFocus(agilityRange);
						else if(strengthRange.isAdjustable())
							gfx.requestFocus(strengthRange);
						else if(heroTitleField.isEnabled())
							gfx.requestFocus(heroTitleField);
						else if(cloakColorField.isEnabled())
							gfx.requestFocus(cloakColorField);
						else if(cloakStyleField.isEnabled())
							gfx.requestFocus(cloakStyleField);
						else
							gfx.requestFocus(hairColorField);
					}
					else if(e.getSource() == casualClassField)
					{
						if(heroTitleField.isEnabled())
							gfx.requestFocus(heroTitleField);
						else if(cloakColorField.isEnabled())
							gfx.requestFocus(cloakColorField);
						else if(cloakStyleField.isEnabled())
							gfx.requestFocus(cloakStyleField);
						else
							gfx.requestFocus(hairColorField);
					}
					else if(e.getSource() == acceptButton)
					{
						// From Accept, backward goes to the class field in casual mode, otherwise
						// to the last adjustable ability, then the unlock fields.
						if(casualCheckBox.isChecked())
							gfx.requestFocus(casualClassField);
						else if(charismaRange.isAdjustable())
							gfx.requestFocus(charismaRange);
						else if(staminaRange.isAdjustable())
							gfx.requestFocus(staminaRange);
						else if(agilityRange.isAdjustable())
							gfx.requestFocus(agilityRange);
						else if(strengthRange.isAdjustable())
							gfx.requestFocus(strengthRange);
						else if(heroTitleField.isEnabled())
							gfx.requestFocus(heroTitleField);
						else if(cloakColorField.isEnabled())
							gfx.requestFocus(cloakColorField);
						else if(cloakStyleField.isEnabled())
							gfx.requestFocus(cloakStyleField);
						else
							gfx.requestFocus(hairColorField);
					}
					else if(e.getSource() == casualCheckBox)
					{
						if(acceptButton.isEnabled())
							gfx.requestFocus(acceptButton);
						else if(casualCheckBox.isChecked())
							gfx.requestFocus(casualClassField);
						else if(charismaRange.isAdjustable())
							gfx.requestFocus(charismaRange);
						else if(staminaRange.isAdjustable())
							gfx.requestFocus(staminaRange);
						else if(agilityRange.isAdjustable())
							gfx.requestFocus(agilityRange);
						else if(strengthRange.isAdjustable())
							gfx.requestFocus(strengthRange);
						else if(heroTitleField.isEnabled())
							gfx.requestFocus(heroTitleField);
						else if(cloakColorField.isEnabled())
							gfx.requestFocus(cloakColorField);
						else if(cloakStyleField.isEnabled())
							gfx.requestFocus(cloakStyleField);
						else
							gfx.requestFocus(hairColorField);
					}
					else if(e.getSource() == logoutButton)
					{
						gfx.requestFocus(casualCheckBox);
					}
					else if(casualCheckBox.isChecked() == false)
					{
						// Searches from the end; index stays at Length when the source is not a
						// reward box, which skips the move.
						int index = itemRewards.Length;
						for(int i = itemRewards.Length-1; i >= 0; i--)
						{
							if(e.getSource() == itemRewards[i])
							{
								index = i;
								break;
							}
						}
						if(index < itemRewards.Length)
						{
							// Moves to the nearest enabled box above, or else to Accept or the
							// name box.
							for(int i = index-1; i >= 0; i--)
							{
								if(itemRewards[i].isEnabled())
								{
									gfx.requestFocus(itemRewards[i]);
									return;
								}
							}
							if(acceptButton.isEnabled())
								gfx.requestFocus(acceptButton);
							else
								gfx.requestFocus(heroNameInput);
						}
					}
				}
				else if(command.CompareTo(FOCUS_TRAVERSE_ESCAPE) == 0)
				{
					// Escape flips gender, which also resets looks, abilities and unlocks, then
					// returns focus to the name box.
					if(maleSignBox.isChecked())
					{
						showFemaleAbilities();
						clearChallengeRewards();
					}
					else
					{
						showMaleAbilities();
						clearChallengeRewards();
					}
					gfx.requestFocus(heroNameInput);
				}
				else if(command.CompareTo(FOCUS_TRAVERSE_CHECK) == 0)
				{
					// The casual checkbox reports toggles through this command, and the mode
					// follows its new checked state.
					if(e.getSource() == casualCheckBox)
					{
						setCasualMode(casualCheckBox.isChecked());
					}
				}
			}
			else if(e.getID() == InputEvent.MOUSE_MOVED)
			{
				// Tooltips appear only over locked (disabled) rewards, to show what unlocks them.
				for(int i = 0; i < itemRewards.Length; i++)
				{
					if(e.getSource() == itemRewards[i] && !itemRewards[i].isEnabled())
					{
						string desc = Achievements.getHeritageDesc(ITEM_REWARDS[i].heritage);
						// Shows only the part of the heritage description from the localized "This
						// heritage" phrase onward; if the phrase is absent, no tooltip appears.
						int index = desc.IndexOf(Localization.getString(StrCat.HeroScreen, "This heritage"));
						if(index >= 0)
						{
							ToolTipAnim.defaultToolTip.setText(desc.Substring(index), 0);
							ToolTipAnim.defaultToolTip.setVisible(true);
							// Placed 40 px left of the checkbox with its bottom edge at the
							// checkbox's top.
							ToolTipAnim.defaultToolTip.setPosition(itemRewards[i].getScreenX()-40, itemRewards[i].getScreenY()-ToolTipAnim.defaultToolTip.getHeight());
						}
					}
				}
			}
			else if(e.getID() == InputEvent.MOUSE_EXITED)
			{
				// Leaving any reward box hides the shared tooltip, whether or not it was shown for
				// that box.
				for(int i = 0; i < itemRewards.Length; i++)
				{
					if(e.getSource() == itemRewards[i])
					{
						ToolTipAnim.defaultToolTip.setVisible(false);
					}
				}
			}
			else if(e.getID() == InputEvent.TEXT_TYPED)
			{
				// Every typed character reformats the whole name, then re-checks Accept.
				if(e.getSource() == heroNameInput)
				{
					capitalizeName();
					enableAcceptButton();
				}
			}
			else if(e.getID() == InputEvent.KEY_PRESSED)
			{
				// Maps the raw key to the configured game action before checking it.
				KeyCode keyCode = e.getKey().keyCode;
				KeyConfig.Key key = KeyConfig.getKey(keyCode);
				// On a custom gamepad, START jumps straight to the first enabled reward in manual
				// mode and returns; otherwise the key falls through to the movement handling
				// below.
				if(gfx.getGamepadType() == GamepadType.Custom && keyCode == Gamepad.getKeyCode(Gamepad.START))
				{
					if(casualCheckBox.isChecked() == false)
					{
						for(int i = 0; i < itemRewards.Length; i++)
						{
							if(itemRewards[i].isEnabled())
							{
								gfx.requestFocus(itemRewards[i]);
								return;
							}
						}
					}
				}
				// North and south movement are re-sent as focus events from the same source, so
				// keyboard and gamepad follow the same focus chain as tabbing.
				switch(key)
				{
				case KeyConfig.Key.Move_N:
					handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), FOCUS_TRAVERSE_BACKWARD));
					break;
				case KeyConfig.Key.Move_S:
					handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), FOCUS_TRAVERSE_FORWARD));
					break;
				}
			}
			else if(e.getID() == InputEvent.FOCUS_LOST)
			{
				// Losing focus cancels the focus request only when no requester is registered.
				if(gfx.getFocusRequester() == null)
					gfx.cancelFocusRequest();
			}
		}

		/// <summary>
		/// Pairs a reward's label and lookup key with the heritage it grants; used only through the
		/// static ITEM_REWARDS table.
		/// </summary>
		private struct ItemReward
		{
			public string name;
			public Heritage heritage;
			public ItemReward(string name, Heritage heritage)
			{
				this.name = name;
				this.heritage = heritage;
			}
		}
	}
}

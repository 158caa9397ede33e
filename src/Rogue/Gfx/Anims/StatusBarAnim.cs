/*
 * Builds the bottom status bar that shows the player's ten attribute and resistance values, plus
 * hunger, thirst and experience text, and the tooltips for those values. The bar registers as a
 * creature listener on the player while visible, and player events trigger updateValues or
 * updateStatus to redraw the texts. Mouse movement over the bar is hit-tested against AREA_BOUNDS
 * to pick a tooltip. The chosen index is stored in toolTip, and updateValues reads it to switch
 * the first four values between "current/base" and a signed offset from 7. Fading the bar while
 * the cursor animation is visible also blocks tooltips and the menu icon.
 */
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Knowledge;
using UnityEngine;
namespace Rogue.Gfx.Anims
{
	public class StatusBarAnim : ImageAnim, InputListener, CreatureListener
	{
		/// <summary>
		/// Right-aligned x positions for the ten value texts, one per index used by updateValues (0
		/// to 9), so its length sets the size of valueTexts.
		/// </summary>
		private static int[] TEXT_OFFSETS = new int[] { 1543, 1340, 1137, 934, 781, 628, 475, 322, 169, 16 };
		/// <summary>
		/// Each row is {start x, width} of a hover area, in the same index order as valueTexts. An
		/// x counts as inside when start &lt;= x &lt; start + width; for example, x = 300 falls in
		/// row 1 (267 to 466).
		/// </summary>
		private static int[,] AREA_BOUNDS = new int[,] { { 64, 200 }, { 267, 200 }, { 470, 200 }, { 673, 200 }, { 876, 915 }, { 1029, 150 }, { 1182, 150 }, { 1335, 150 }, { 1488, 150 }, { 1641, 150 } };
		private IconAnim menuIcon;
		private TextAnim[] valueTexts;
		private LayerAnim statusLayer;
		private TextAnim[] statusTexts;
		private Mutator mutator;
		/// <summary>
		/// Index of the area whose tooltip is showing, or -1 for none; setValue reads it to choose
		/// the display format for indices 0 to 3.
		/// </summary>
		private int toolTip = -1;
		public StatusBarAnim() : base("StatusBar", "rogue/images/interface/statusBar", 0, 5, 1, 2, AnimObject.Align.Bottom)
		{
			this.setClickable(true);
			this.setZOffset(0.6f);
			// Chinese localization uses the second frame of the bar image.
			if (Localization.isChinese())
			{
				this.setImageIndex(1, 0, 0);
			}
			this.menuIcon = new IconAnim("MenuIcon", "rogue/images/interface/menuIcon", 3, 0, AnimObject.Align.Left);
			this.menuIcon.addInputListener(this);
			this.addChild(this.menuIcon);
			this.valueTexts = new TextAnim[StatusBarAnim.TEXT_OFFSETS.Length];
			for (int i = 0; i < this.valueTexts.Length; i++)
			{
				this.valueTexts[i] = new TextAnim("ValueText" + i, StatusBarAnim.TEXT_OFFSETS[i], 0, null, FontDefines.DEFAULT_FONT, 32, AnimObject.Align.Right);
				this.addChild(this.valueTexts[i]);
			}
			this.statusLayer = new LayerAnim("StatusLayer", 5, 65, 0, 0, AnimObject.Align.BottomRight);
			this.addChild(this.statusLayer);
			this.statusTexts = new TextAnim[3];
			for (int j = 0; j < this.statusTexts.Length; j++)
			{
				// Text 0 sits at x 0, and the rest are shifted 40 to the right; each text is
				// stacked 36 higher than the one before.
				this.statusTexts[j] = new TextAnim("StatusText" + j, (j > 0) ? 40 : 0, j * 36, null, FontDefines.DEFAULT_FONT, 30, AnimObject.Align.BottomRight);
				this.statusTexts[j].setTintColor(ColorDefines.SILVER);
				this.statusLayer.addChild(this.statusTexts[j]);
			}
			ImageAnim child = new ImageAnim("StatusIcons", ImageDefines.STATUS_ICONS, 0, 33, 4, 1, AnimObject.Align.BottomRight);
			this.statusLayer.addChild(child);
			// The mutator animates only statusLayer, so moveStatusTexts slides the status texts
			// and icons without moving the value texts.
			this.mutator = new Mutator(this.statusLayer);
			// The bar listens to its own input so that hover, enter/exit and press events on it
			// reach handleInputEvent.
			this.addInputListener(this);
		}
		/// <summary>
		/// Applies the opacity to the bar and then walks the direct child list through
		/// getChild/getNext, setting the same opacity on each child.
		/// </summary>
		public override void setOpacity(float opacity)
		{
			base.setOpacity(opacity);
			AnimObject child = this.getChild();
			int childCount = this.countChildren();
			for (int i = 0; i < childCount; i++)
			{
				child.setOpacity(opacity);
				child = child.getNext();
			}
		}
		/// <summary>
		/// The player listener is added only while the bar is visible and removed when it is
		/// hidden, so hidden bars get no creature events. The refresh after subscribing catches any
		/// changes made while the bar was hidden.
		/// </summary>
		public override void setVisible(bool visible)
		{
			base.setVisible(visible);
			if (visible)
			{
				if (Singletons.player != null)
				{
					Singletons.player.addCreatureListener(this);
				}
				// When no player exists, no listener is added, but the refresh still fills in
				// placeholder values.
				this.updateValues();
				this.updateStatus();
			}
			else
			{
				if (Singletons.player != null)
				{
					Singletons.player.removeCreatureListener(this);
				}
			}
			this.menuIcon.setEnabled(visible);
		}
		public void moveStatusTexts(bool inventoryVisible)
		{
			// Only screens shorter than 1200 slide the status layer; taller screens leave it where
			// it is.
			if (AnimObject.screenHeight < 1200)
			{
				if (inventoryVisible)
				{
					// Stopping and clearing first lets a reversal start from the layer's current
					// position, so a toggle in mid-slide does not jump. Only x changes, to 458,
					// and y is kept.
					this.mutator.stop();
					this.mutator.clearMutations();
					this.mutator.addMutation(new Mutation(150L, this.statusLayer.getPosition(), new Position(458, this.statusLayer.getY()), Mutation.Movement.Linear));
					this.mutator.start();
					return;
				}
				this.mutator.stop();
				this.mutator.clearMutations();
				this.mutator.addMutation(new Mutation(150L, this.statusLayer.getPosition(), new Position(5, this.statusLayer.getY()), Mutation.Movement.Linear));
				this.mutator.start();
			}
		}
		/// <summary>
		/// left is the modified value and right is the base. Only indices 0 to 3 get tooltip
		/// formatting and a tint; indices 4 and up show "left/right" and keep their tint; an index
		/// past the array is ignored.
		/// </summary>
		private void setValue(int index, int left, int right)
		{
			if (index >= 0 && index < 4)
			{
				if (this.toolTip == index)
				{
					// While this value's tooltip is showing, the text is the signed offset of left
					// from 7: left 9 gives "+2", left 5 gives "-2", left 7 gives "+0".
					this.valueTexts[index].setText((left < 7) ? ("-" + (7 - left)) : ((left > 7) ? ("+" + (left - 7)) : "+0"), 0);
				}
				else
				{
					this.valueTexts[index].setText(left + "/" + right, 0);
				}
				// The tint compares modified with base: higher is green, lower is red, equal is
				// white.
				if (left > right)
				{
					this.valueTexts[index].setTintColor(ColorDefines.GREEN);
					return;
				}
				if (left < right)
				{
					this.valueTexts[index].setTintColor(ColorDefines.RED);
					return;
				}
				this.valueTexts[index].setTintColor(ColorDefines.WHITE);
				return;
			}
			else
			{
				if (index < this.valueTexts.Length)
				{
					this.valueTexts[index].setText(left + "/" + right, 0);
				}
				return;
			}
		}
		/// <summary>
		/// Called on every relevant creature event and whenever toolTip changes, since the first
		/// four texts depend on toolTip.
		/// </summary>
		private void updateValues()
		{
			if (Singletons.player != null)
			{
				this.setValue(0, Singletons.player.getModifiedStrength(), Singletons.player.getStrength());
				this.setValue(1, Singletons.player.getModifiedAgility(), Singletons.player.getAgility());
				this.setValue(2, Singletons.player.getModifiedStamina(), Singletons.player.getStamina());
				this.setValue(3, Singletons.player.getModifiedCharisma(), Singletons.player.getCharisma());
				// For resistances, the first number comes from the getter with true and the second
				// from the getter with false.
				this.setValue(4, Singletons.player.getModifiedPhysicalResistance(true), Singletons.player.getModifiedPhysicalResistance(false));
				int fireCritical = Singletons.player.getModifiedFireResistance(true);
				int fireNormal = Singletons.player.getModifiedFireResistance(false);
				// Crossing 20 on either figure completes the fire achievement once. The values are
				// read again after setCompleted, so the displayed pair comes from after that call.
				if ((fireCritical >= 20 || fireNormal >= 20) && !Achievements.isCompleted(Heritage.FIRE_RESISTANT, false))
				{
					Achievements.setCompleted(Heritage.FIRE_RESISTANT, true, true);
					fireCritical = Singletons.player.getModifiedFireResistance(true);
					fireNormal = Singletons.player.getModifiedFireResistance(false);
				}
				this.setValue(5, fireCritical, fireNormal);
				int frostCritical = Singletons.player.getModifiedFrostResistance(true);
				int frostNormal = Singletons.player.getModifiedFrostResistance(false);
				if ((frostCritical >= 20 || frostNormal >= 20) && !Achievements.isCompleted(Heritage.FROST_RESISTANT, false))
				{
					Achievements.setCompleted(Heritage.FROST_RESISTANT, true, true);
					frostCritical = Singletons.player.getModifiedFrostResistance(true);
					frostNormal = Singletons.player.getModifiedFrostResistance(false);
				}
				this.setValue(6, frostCritical, frostNormal);
				int shockCritical = Singletons.player.getModifiedShockResistance(true);
				int shockNormal = Singletons.player.getModifiedShockResistance(false);
				if ((shockCritical >= 20 || shockNormal >= 20) && !Achievements.isCompleted(Heritage.SHOCK_RESISTANT, false))
				{
					Achievements.setCompleted(Heritage.SHOCK_RESISTANT, true, true);
					shockCritical = Singletons.player.getModifiedShockResistance(true);
					shockNormal = Singletons.player.getModifiedShockResistance(false);
				}
				this.setValue(7, shockCritical, shockNormal);
				int poisonCritical = Singletons.player.getModifiedPoisonResistance(true);
				int poisonNormal = Singletons.player.getModifiedPoisonResistance(false);
				// Poison and disease use a threshold of 15 instead of 20.
				if ((poisonCritical >= 15 || poisonNormal >= 15) && !Achievements.isCompleted(Heritage.POISON_RESISTANT, false))
				{
					Achievements.setCompleted(Heritage.POISON_RESISTANT, true, true);
					poisonCritical = Singletons.player.getModifiedPoisonResistance(true);
					poisonNormal = Singletons.player.getModifiedPoisonResistance(false);
				}
				this.setValue(8, poisonCritical, poisonNormal);
				int diseaseCritical = Singletons.player.getModifiedDiseaseResistance(true);
				int diseaseNormal = Singletons.player.getModifiedDiseaseResistance(false);
				if ((diseaseCritical >= 15 || diseaseNormal >= 15) && !Achievements.isCompleted(Heritage.DISEASE_RESISTANT, false))
				{
					Achievements.setCompleted(Heritage.DISEASE_RESISTANT, true, true);
					diseaseCritical = Singletons.player.getModifiedDiseaseResistance(true);
					diseaseNormal = Singletons.player.getModifiedDiseaseResistance(false);
				}
				this.setValue(9, diseaseCritical, diseaseNormal);
				return;
			}
			// Without a player, attributes show 7/7 in white and resistances show 0/0.
			for (int i = 0; i < this.valueTexts.Length; i++)
			{
				this.setValue(i, (i < 4) ? 7 : 0, (i < 4) ? 7 : 0);
			}
		}
		/// <summary>
		/// Hunger text sits in statusTexts[2], thirst in [1] and experience in [0].
		/// </summary>
		private void updateStatus()
		{
			if (Singletons.player != null)
			{
				int hungerLevel = Singletons.player.getHungerLevel();
				this.statusTexts[2].setText(Hunger.getLocalizedName(hungerLevel), 0);
				// Levels 0, 6 and 7 are red, 1 and 5 are orange, and all other levels are silver;
				// thirst uses the same mapping.
				if (hungerLevel == 0 || hungerLevel == 6 || hungerLevel == 7)
				{
					this.statusTexts[2].setTintColor(ColorDefines.RED);
				}
				else
				{
					if (hungerLevel == 1 || hungerLevel == 5)
					{
						this.statusTexts[2].setTintColor(ColorDefines.ORANGE);
					}
					else
					{
						this.statusTexts[2].setTintColor(ColorDefines.SILVER);
					}
				}
				int thirstLevel = Singletons.player.getThirstLevel();
				this.statusTexts[1].setText(Thirst.getLocalizedName(thirstLevel), 0);
				if (thirstLevel == 0 || thirstLevel == 6 || thirstLevel == 7)
				{
					this.statusTexts[1].setTintColor(ColorDefines.RED);
				}
				else
				{
					if (thirstLevel == 1 || thirstLevel == 5)
					{
						this.statusTexts[1].setTintColor(ColorDefines.ORANGE);
					}
					else
					{
						this.statusTexts[1].setTintColor(ColorDefines.SILVER);
					}
				}
				this.statusTexts[0].setText(Singletons.player.getExperience().ToString(), 0);
				return;
			}
			this.statusTexts[0].setText("(" + Localization.getString(StrCat.StatusBarAnim, "Level") + " 1) 0/0", 0);
			this.statusTexts[1].setText(Localization.getString(StrCat.StatusBarAnim, "Hungry"), 0);
			this.statusTexts[2].setText(Localization.getString(StrCat.StatusBarAnim, "Thirsty"), 0);
			this.statusTexts[1].setTintColor(ColorDefines.SILVER);
			this.statusTexts[2].setTintColor(ColorDefines.SILVER);
		}
		/// <summary>
		/// Needs a non-null player, which both callers check first. Each hit modifier is shown as
		/// computed, but damage and duration use it clamped to zero, so a modifier of -3 prints as
		/// -3 while the damage string is built from 0.
		/// </summary>
		private string getStats(long celestialSpell, long draconicSpell, long infernalSpell)
		{
			int celestialHit = Actions.getSpellHitModifier(Singletons.player, celestialSpell);
			int celestialHitClamped = celestialHit;
			if (celestialHitClamped < 0)
			{
				celestialHitClamped = 0;
			}
			int draconicHit = Actions.getSpellHitModifier(Singletons.player, draconicSpell);
			int draconicHitClamped = draconicHit;
			if (draconicHitClamped < 0)
			{
				draconicHitClamped = 0;
			}
			int infernalHit = Actions.getSpellHitModifier(Singletons.player, infernalSpell);
			int infernalHitClamped = infernalHit;
			if (infernalHitClamped < 0)
			{
				infernalHitClamped = 0;
			}
			return string.Concat(new string[]
			{
				"- ",
				Localization.getString(StrCat.StatusBarAnim, "Celestial Spell Hit Modifier: %d (Max: %d)", new object[]
				{
					celestialHit,
					Singletons.player.getMaxCelestialCastModifier()
				}),
				"\n- ",
				Localization.getString(StrCat.StatusBarAnim, "Draconic Spell Hit Modifier: %d (Max: %d)", new object[]
				{
					draconicHit,
					Singletons.player.getMaxDraconicCastModifier()
				}),
				"\n- ",
				Localization.getString(StrCat.StatusBarAnim, "Infernal Spell Hit Modifier: %d (Max: %d)", new object[]
				{
					infernalHit,
					Singletons.player.getMaxInfernalCastModifier()
				}),
				"\n\n- ",
				Localization.getString(StrCat.StatusBarAnim, "Celestial Orb Spell Damage:"),
				" ",
				Spells.getOrbDamageString(Singletons.player, celestialHitClamped, true),
				"\n- ",
				Localization.getString(StrCat.StatusBarAnim, "Draconic Orb Spell Damage:"),
				" ",
				Spells.getOrbDamageString(Singletons.player, draconicHitClamped, true),
				"\n- ",
				Localization.getString(StrCat.StatusBarAnim, "Infernal Orb Spell Damage:"),
				" ",
				Spells.getOrbDamageString(Singletons.player, infernalHitClamped, true),
				"\n\n- ",
				Localization.getString(StrCat.StatusBarAnim, "Celestial Buff Duration:"),
				" ",
				Spells.getDurationString("D6", celestialHitClamped, 10),
				"\n- ",
				Localization.getString(StrCat.StatusBarAnim, "Draconic Buff Duration:"),
				" ",
				Spells.getDurationString("D6", draconicHitClamped, 10),
				"\n- ",
				Localization.getString(StrCat.StatusBarAnim, "Infernal Buff Duration:"),
				" ",
				Spells.getDurationString("D6", infernalHitClamped, 10)
			});
		}
		/// <summary>
		/// Returns the tooltip text for an area index from AREA_BOUNDS, or null outside 0 to 9.
		/// Indices 4 to 9 share one resistance description.
		/// </summary>
		private string getToolTip(int index)
		{
			string stats = "";
			switch (index)
			{
			case 0:
				return Localization.getString(StrCat.StatusBarAnim, Localization.STRENGTH_MODIFIER_DESC);
			case 1:
				return Localization.getString(StrCat.StatusBarAnim, Localization.AGILITY_MODIFIER_DESC);
			// The spell figures are appended only when a player exists, because getStats reads the
			// player.
			case 2:
				if (Singletons.player != null)
				{
					// Stamina and charisma each build their figures from their own three spell
					// masks.
					stats = "\n\n" + Localization.getString(StrCat.StatusBarAnim, "Stamina based hit modifiers, damage and duration:") + "\n" + this.getStats(Spells.DIVINE_MIGHT, Spells.AMPLIFY_MAGIC, Spells.BLINK);
				}
				return Localization.getString(StrCat.StatusBarAnim, Localization.STAMINA_MODIFIER_DESC) + stats;
			case 3:
				if (Singletons.player != null)
				{
					Actions.getSpellHitModifier(Singletons.player, Spells.CURE_DISEASE);
					Actions.getSpellHitModifier(Singletons.player, Spells.MIRROR_IMAGE);
					Actions.getSpellHitModifier(Singletons.player, Spells.BANISH_DAEMON);
					stats = "\n\n" + Localization.getString(StrCat.StatusBarAnim, "Charisma based hit modifiers, damage and duration:") + "\n" + this.getStats(Spells.CURE_DISEASE, Spells.MIRROR_IMAGE, Spells.BANISH_DAEMON);
				}
				return Localization.getString(StrCat.StatusBarAnim, Localization.CHARISMA_MODIFIER_DESC) + stats;
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
				return Localization.getString(StrCat.StatusBarAnim, Localization.RESISTANCE_DESC);
			default:
				return null;
			}
		}
		public void handleInputEvent(InputEvent e)
		{
			// All bar input is ignored while the default dialog is visible.
			if (!Jaldalin.Gfx.Anims.DialogAnim.defaultDialog.isVisible())
			{
				switch (e.getID())
				{
				case InputEvent.MOUSE_PRESSED:
					// Pressing the bar completes any pending cursor action and then returns focus
					// to the game screen if it is showing.
					if (Singletons.cursorAnim.isVisible())
					{
						Singletons.cursorAnim.finishCursorAction();
					}
					if (Singletons.gameScreen.isVisible())
					{
						AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
					}
					return;
				case InputEvent.MOUSE_ENTERED:
					// While the cursor animation is visible, the bar fades to 0.1 when entered;
					// the opacity checks below then stop both tooltips and the menu action until
					// the mouse exits.
					if (Singletons.cursorAnim.isVisible())
					{
						this.setOpacity(0.1f);
					}
					return;
				case InputEvent.MOUSE_EXITED:
					// Exiting restores full opacity and hides the tooltip. The values are
					// refreshed so that the first four texts return to "current/base".
					this.setOpacity(1f);
					if (this.toolTip != -1)
					{
						ToolTipAnim.defaultToolTip.setVisible(false);
						this.toolTip = -1;
						this.updateValues();
					}
					return;
				case InputEvent.MOUSE_MOVED:
					// Mouse moves leave the switch and fall through to the hover test below; every
					// other case returns.
					break;
				case InputEvent.ACTION_EVENT:
					// The main menu opens only when the bar is fully opaque, so a click on the
					// faded bar does nothing.
					if (e.getSource() == this.menuIcon && this.getOpacity() == 1f)
					{
						Singletons.townWindow.hideCurrentWindow();
						Singletons.client.handleGUIEvent(GUIEvent.MainMenu);
					}
					return;
				default:
					return;
				}
				if (!Singletons.cursorAnim.isVisible() && this.getOpacity() == 1f)
				{
					int x = e.getX();
					bool outsideAreas = true;
					for (int i = 0; i < StatusBarAnim.AREA_BOUNDS.GetLength(0); i++)
					{
						if (x >= StatusBarAnim.AREA_BOUNDS[i, 0] && x < StatusBarAnim.AREA_BOUNDS[i, 0] + StatusBarAnim.AREA_BOUNDS[i, 1])
						{
							outsideAreas = false;
							if (this.toolTip >= 4 && this.toolTip < 10)
							{
								this.toolTip = 4;
							}
							// Moving within the area whose tooltip is already showing does not
							// rebuild or reposition it.
							if (i == this.toolTip)
							{
								return;
							}
							ToolTipAnim.defaultToolTip.setText(this.getToolTip(i), 0);
							ToolTipAnim.defaultToolTip.setVisible(true);
							// The tooltip is placed at the left edge of the hovered area, 3 pixels
							// above its own height over the bar.
							ToolTipAnim.defaultToolTip.setPosition(this.getScreenX() + StatusBarAnim.AREA_BOUNDS[i, 0], this.getScreenY() - ToolTipAnim.defaultToolTip.getHeight() - 3);
							this.toolTip = i;
							this.updateValues();
							return;
						}
					}
					// An x outside every area hides the tooltip and restores the normal value
					// format.
					if (this.toolTip != -1 && outsideAreas)
					{
						ToolTipAnim.defaultToolTip.setVisible(false);
						this.toolTip = -1;
						this.updateValues();
					}
				}
			}
		}
		/// <summary>
		/// Stat, equipment, effect and shape events redraw the value texts, while hunger, thirst
		/// and experience events redraw the status texts; other events are ignored.
		/// </summary>
		public void handleCreatureEvent(CreatureEvent e)
		{
			switch (e.getID())
			{
			case CreatureEvent.HEALTH_MODIFIED:
			case CreatureEvent.STRENGTH_MODIFIED:
			case CreatureEvent.AGILITY_MODIFIED:
			case CreatureEvent.STAMINA_MODIFIED:
			case CreatureEvent.CHARISMA_MODIFIED:
			case CreatureEvent.PHYSICAL_MODIFIED:
			case CreatureEvent.FIRE_MODIFIED:
			case CreatureEvent.FROST_MODIFIED:
			case CreatureEvent.SHOCK_MODIFIED:
			case CreatureEvent.POISON_MODIFIED:
			case CreatureEvent.DISEASE_MODIFIED:
			case CreatureEvent.EQUIPMENT_CHANGED:
			case CreatureEvent.EFFECTS_CHANGED:
			case CreatureEvent.STATUS_CHANGED:
			case CreatureEvent.SHAPE_CHANGED:
				this.updateValues();
				return;
			case CreatureEvent.HUNGER_MODIFIED:
			case CreatureEvent.THIRST_MODIFIED:
			case CreatureEvent.EXPERIENCE_GAINED:
				this.updateStatus();
				return;
			default:
				return;
			}
		}
	}
}

/*
 * Models a hidden tripwire tile whose subtype selects an alarm, crush or gate behaviour, and which
 * can point at another map location as its target. The subtype drives the image, log text, disarm
 * difficulty and the bit set of trigger actions reported to callers. The target coordinates live
 * in two private fields, are written to and read from XML attributes, and use -1 to mean no
 * target. Disarming goes through the use callbacks, which play a sound and return log text. The
 * static alarm handler makes hearing creatures hostile to whoever set it off and may start a
 * random encounter for the player.
 */
using Jaldalin.XML;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;

namespace Rogue.Logic.Dungeons
{
	public class Trigger : Tile, Usable, Triggerable, Crushable
	{
		/// <summary>
		/// Count of subtypes; toggleSubType wraps around when it reaches this value, so it must
		/// equal the highest subtype plus one.
		/// </summary>
		public const int TRIGGER_TYPES = 3;

		public const int  ALARM_TRIGGER = 0;
		public const int  CRUSH_TRIGGER = 1;
		public const int   GATE_TRIGGER = 2;

		/// <summary>
		/// Single bits, combined with OR into the value getTriggerAction returns.
		/// </summary>
		public const int    SET_CLOSED   = (1 << 0);
		public const int    SET_LOCKED   = (1 << 1);
		public const int   SET_TRAPPED   = (1 << 2);
		public const int    SET_HIDDEN   = (1 << 3);
		public const int  UNSET_CLOSED   = (1 << 4);
		public const int  UNSET_LOCKED   = (1 << 5);
		public const int UNSET_TRAPPED   = (1 << 6);
		public const int  UNSET_HIDDEN   = (1 << 7);
		public const int TOGGLE_CLOSED   = (1 <<  8);
		public const int TOGGLE_LOCKED   = (1 <<  9);
		public const int TOGGLE_TRAPPED  = (1 << 10);
		public const int TOGGLE_HIDDEN   = (1 << 11);
		public const int REMOVE_ON_BREAK = (1 << 12);
		public const int REMOVE_ON_ENTRY = (1 << 13);
		public const int   REMOVE_ON_USE = (1 << 14);
		public const int CRUSH_ON_BREAK  = (1 << 15);
		public const int CRUSH_ON_ENTRY  = (1 << 16);
		public const int   CRUSH_ON_USE  = (1 << 17);
		public const int ALARM_ON_BREAK  = (1 << 18);
		public const int ALARM_ON_ENTRY  = (1 << 19);
		public const int   ALARM_ON_USE  = (1 << 20);

		/// <summary>
		/// Target coordinates; a negative value in either one means the trigger has no target.
		/// </summary>
		private int tx;
		private int ty;

		public Trigger() : this(ALARM_TRIGGER)
		{
		}

		public Trigger(int subtype) : base(TileType.Trigger)
		{
			setName("tripwire");
			setTriggerable(true);
			setHidable(true);
			setHidden(true);
			setSubType(subtype);
			// Stores -1 in both coordinates, so a new trigger starts with no target.
			setTriggerTarget(null);
		}

		public Trigger(Trigger trigger) : base(trigger)
		{
			// The base copy constructor copies the shared tile state, and the target is copied
			// here.
			tx = trigger.tx;
			ty = trigger.ty;
		}

		public Trigger(XMLNode node) : base(TileType.Trigger)
		{
			fromXMLNode(node);
		}

		public override XMLTree toXMLTree()
		{
			XMLTree tree = base.toXMLTree();

			tree.getRoot().addAttribute("tx", tx + "");
			tree.getRoot().addAttribute("ty", ty + "");

			return tree;
		}

		public override void fromXMLNode(XMLNode node)
		{
			base.fromXMLNode(node);

			if (node != null)
			{
				// A missing attribute becomes -1, so a tile saved without a target loads with
				// none.
				if (node.getAttribute("tx") != null)
				{
					tx = node.getIntAttribute("tx");
				}
				else
				{
					tx = -1;
				}
				if (node.getAttribute("ty") != null)
				{
					ty = node.getIntAttribute("ty");
				}
				else
				{
					ty = -1;
				}
			}
		}

		// Toggle between ALARM_TRIGGER, CRUSH_TRIGGER, and GATE_TRIGGER.
		public override void toggleSubType()
		{
			// Worked example: GATE_TRIGGER is 2, so 2 + 1 = 3 equals TRIGGER_TYPES and the subtype
			// wraps back to ALARM_TRIGGER.
			int subType = getSubType() + 1;
			if (subType == TRIGGER_TYPES)
			{
				subType = ALARM_TRIGGER;
			}
			setSubType(subType);
		}

		public override Tile duplicate()
		{
			return new Trigger(this);
		}

		public override int getImageIndex()
		{
			// Stays -1 when the trigger cannot be seen outside the editor, or when the subtype is
			// not one of the three known ones.
			int imageIndex = -1;
			if (isVisible() || Singletons.areaAnim.isEditable())
			{
				switch (getSubType())
				{
				case ALARM_TRIGGER:
					imageIndex = 42;
					break;
				case CRUSH_TRIGGER:
					imageIndex = 40;
					break;
				case GATE_TRIGGER:
					imageIndex = 41;
					break;
				}
			}

			return imageIndex;
		}

		public override string onEntry()
		{
			// A levitating player never gets a trigger message; they are told about the float only
			// when the tile is not hidden and they can see.
			if (Singletons.player.isLevitated())
			{
				if (!isHidden() && !Singletons.player.isBlinded())
				{
					return Localization.getString(StrCat.TileLogs, "You gently float over %s.", getPrefixedName(false));
				}
				return null;
			}

			if (Singletons.player.isBlinded())
			{
				// A blind player who can still hear gets a subtype message only while the trigger
				// has not fired yet; otherwise they just feel the object.
				if (!isTriggered() && !Singletons.player.isDeafened())
				{
					switch (getSubType())
					{
					case ALARM_TRIGGER:
						return Localization.getString(StrCat.TileLogs, Localization.BLIND_STEP_ALARM_TRIGGER);
					case CRUSH_TRIGGER:
						return Localization.getString(StrCat.TileLogs, Localization.BLIND_STEP_CRUSH_TRIGGER);
					case GATE_TRIGGER:
						return Localization.getString(StrCat.TileLogs, Localization.BLIND_STEP_GATE_TRIGGER);
					}
				}
				return Localization.getString(StrCat.TileLogs, "You step on something that feels like %s.", getPrefixedName(false));
			}

			// The subtype message needs the trigger to be unfired and the player to be able to
			// hear; in every other case the step reads as harmless.
			if (!isTriggered() && !Singletons.player.isDeafened())
			{
				switch (getSubType())
				{
				case ALARM_TRIGGER:
					return Localization.getString(StrCat.TileLogs, Localization.STEP_ON_ALARM_TRIGGER, getPrefixedName(false));
				case CRUSH_TRIGGER:
					return Localization.getString(StrCat.TileLogs, Localization.STEP_ON_CRUSH_TRIGGER, getPrefixedName(false));
				case GATE_TRIGGER:
					return Localization.getString(StrCat.TileLogs, Localization.STEP_ON_GATE_TRIGGER, getPrefixedName(false));
				}
			}
			return Localization.getString(StrCat.TileLogs, "You step on %s but nothing seems to happen.", getPrefixedName(false));
		}

		public override string onLook()
		{
			switch (getSubType())
			{
			case ALARM_TRIGGER:
				return Localization.getString(StrCat.TileLogs, Localization.YOU_SEE_ALARM_TRIGGER, getPrefixedName(false));
			case CRUSH_TRIGGER:
				return Localization.getString(StrCat.TileLogs, Localization.YOU_SEE_CRUSH_TRIGGER, getPrefixedName(false));
			case GATE_TRIGGER:
				return Localization.getString(StrCat.TileLogs, Localization.YOU_SEE_GATE_TRIGGER, getPrefixedName(false));
			}
			return Localization.getString(StrCat.TileLogs, "You see %s.", getPrefixedName(false));
		}

		public int getUseDifficulty(Creature creature)
		{
			switch (getSubType())
			{
			case ALARM_TRIGGER:
				// A triggered alarm or gate trigger drops to difficulty 6; an unknown subtype gets
				// 16.
				if (isTriggered())
				{
					return 6;
				}
				return 10;
			case CRUSH_TRIGGER:
				return 6;
			case GATE_TRIGGER:
				if (isTriggered())
				{
					return 6;
				}
				return 7;
			}
			return 16;
		}

		public void setUseDifficulty(int difficulty)
		{
		}

		public Damage getUseDamage()
		{
			return null;
		}

		public string onUseCriticalSuccess()
		{
			// Drops one scrap item at the tile only when that achievement is done, then returns
			// the same message as a plain success.
			if (Achievements.isCompleted(Heritage.CRAFTALICIOUS, false))
			{
				Items.Item scrap = Item.createItem("Scrap", true);
				Actions.checkWaterAndAddItem(scrap, getX(), getY(), null);
			}
			return onUseSuccess();
		}

		public string onUseSuccess()
		{
			playDisarmSound(true);
			return Localization.getString(StrCat.TileLogs, "You disarm %s.", getTheName(false));
		}

		public string onUseFailure()
		{
			playDisarmSound(false);
			return Localization.getString(StrCat.TileLogs, "You fail to disarm %s.", getTheName(false));
		}

		public string onUseCriticalFailure()
		{
			playDisarmSound(false);
			return Localization.getString(StrCat.TileLogs, "You attempt to disarm %s but you stumble on it.", getTheName(false));
		}

		public string onUseCauseOfDeath()
		{
			return null;
		}

		private void playDisarmSound(bool success)
		{
			// A failed attempt also shows a melee effect at the tile; the sound plays for success
			// and failure alike.
			if (!success)
			{
				ParticleEffects.showMeleeAttack(getX(), getY());
			}
			SoundDefines.playSound(Sound.MeleeMiss, Singletons.player, null);
		}

		public int getTriggerAction()
		{
			if (getSubType() == ALARM_TRIGGER)
			{
				// The result depends only on the subtype. Worked example: a crush trigger returns
				// bits 17, 16, 14 and 13 set, so it crushes and disappears on both use and entry.
				return ALARM_ON_ENTRY |
					   REMOVE_ON_USE;
			}
			if (getSubType() == CRUSH_TRIGGER)
			{
				return CRUSH_ON_USE |
					   CRUSH_ON_ENTRY |
					   REMOVE_ON_USE |
					   REMOVE_ON_ENTRY;
			}
			if (getSubType() == GATE_TRIGGER)
			{
				return REMOVE_ON_USE |
					   REMOVE_ON_BREAK |
					   SET_CLOSED;
			}
			return 0;
		}

		public Location getTriggerTarget()
		{
			// Both coordinates must be non-negative, so (-1, -1) or a half-set target gives null.
			if (tx >= 0 && ty >= 0)
			{
				return new Location(tx, ty);
			}
			return null;
		}

		public void setTriggerAction(int action)
		{
		}

		public void setTriggerTarget(Location location)
		{
			if (location != null)
			{
				tx = location.x;
				ty = location.y;
			}
			else
			{
				tx = ty = -1;
			}
		}

		public string onCrush(bool thePrefix)
		{
			if (thePrefix)
			{
				return Localization.getString(StrCat.TileLogs, Localization.THE_BOULDER_BREAKS_TILE, getPrefixedName(false));
			}
			return Localization.getString(StrCat.TileLogs, Localization.A_BOULDER_BREAKS_TILE, getPrefixedName(false));
		}

		/// <summary>
		/// A boulder breaks and removes this tile without firing it.
		/// </summary>
		public bool breakOnCrush()
		{
			return true;
		}

		public bool removeOnCrush()
		{
			return true;
		}

		public bool triggerOnCrush()
		{
			return false;
		}

		public static void handleAlarmTrigger(Creature creature)
		{
			if (creature != null)
			{
				// Deafened creatures, including a deafened player, are skipped entirely.
				for (int i = 0, n = Singletons.area.getCreatureCount(); i < n; ++i)
				{
					Creature other = Singletons.area.getCreature(i);
					if (!other.isDeafened())
					{
						// When a creature other than the player sets off the alarm, the player
						// only gets a log line and gains no enemy from it.
						if (creature != Singletons.player && other == Singletons.player)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.TileLogs, "You hear alarm bells in the distance."), false);
						}
						else
						{
							if (creature != other)
							{
								// Living, non-friendly creatures that are hostile to the one who
								// set off the alarm add it as an enemy; the creature that set it
								// off is never added to its own list.
								if (!other.isDead() && !other.isFriend(creature) && other.isHostileTowards(creature))
								{
									other.addEnemy(creature);
								}
							}
						}
					}
				}
				// Only the player can cause an encounter, and only at level 10 or above or in
				// heroic mode, with no encounter already running and with travel unavailable.
				// Worked example: a 2D6 roll of 3 minus a critical failure modifier of 1 gives 2,
				// which starts an encounter; with a modifier of 0, only a roll of 2 does.
				if (creature == Singletons.player && (creature.getLevel() >= 10 || Singletons.isHeroic()) && !Singletons.player.isEncounterInProgress() && !Singletons.area.isTravelPossible(true) && Dice.roll("2D6") - creature.getCriticalFailureModifier() <= 2)
				{
					Actions.handleRandomEncounter();
				}
			}
		}
	}
}

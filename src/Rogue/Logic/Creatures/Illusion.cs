/*
 * An Illusion is a creature that copies its parent's properties, spells, talents and light radius,
 * but has one health point and no resistances. The parent is held both as a reference and as an
 * ID. Only the ID is saved to XML, under a "parent" attribute, and getParent resolves the
 * reference from the current area when it is needed. Friendliness and hostility extend the base
 * creature rules with cases for illusions. A shared Evil Genie instance carries side-quest
 * dialogue.
 */
using System;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Creatures
{
	public class Illusion : Creature
	{
		/// <summary>
		/// Shared named instance built by the private constructor, which attaches side-quest
		/// dialogue for this name.
		/// </summary>
		public static Illusion EVIL_GENIE = new Illusion("Evil Genie");


		private Creature parent;
		/// <summary>
		/// Kept alongside the reference so the link survives saving; the reference itself is not
		/// written out.
		/// </summary>
		private string parentID;
		
		private Illusion(string name) : base(CreatureType.Illusion)
		{
			setName(name);
			if (name.CompareTo("Evil Genie") == 0)
			{
				setDialogue(new Dialogue("sideQuestEvilGenie"));
			}
		}

		public Illusion(Creature parent) : base(CreatureType.Illusion)
		{
			setName("Illusion");
			this.parent = parent;
			this.parentID = parent.getID();
			// Energy and health are filled before the properties are copied; health is 1
			// regardless, because getMaxHealth is fixed.
			setEnergy(getMaxEnergy());
			setHealth(getMaxHealth(), null);
			
			setProperties(parent.getProperties());
			setKnownSpells(parent.getKnownSpells().getValue());
			setKnownTalents(parent.getKnownTalents().getValue());
			setLightRadius(parent.getLightRadius());
			
			// The talents were just copied from the parent, so this asks whether the player knows
			// Focused Cast; only then does the player's copy act as a ranged caster.
			if (parent == Singletons.player && isTalentKnown(Talents.FOCUSED_CAST))
			{
				setCaster(true);
				setRanged(true);
			}
			
			// Set after the parent's properties are copied, so these are the values left in place.
			setDeadened(false);
			setIllusion(true);
		}

		public Illusion(Illusion illusion) : base(illusion)
		{
			this.parent = illusion.parent;
			this.parentID = illusion.parentID;
		}

		/// <summary>
		/// Only parentID is restored here; the parent reference is looked up later by getParent.
		/// </summary>
		public Illusion(XMLNode node) : base(CreatureType.Illusion)
		{
			fromXMLNode(node);
		}
		
		public override XMLTree toXMLTree()
		{
			XMLTree tree = base.toXMLTree();
			if (this.parentID != null)
			{
				tree.getRoot().addAttribute("parent", this.parentID);
			}
			
			return tree;
		}

		public override void fromXMLNode(XMLNode node)
		{
			base.fromXMLNode(node);
			if (node != null && node.getAttribute("parent") != null)
			{
				this.parentID = node.getAttribute("parent");
			}
		}

		public override Creature duplicate()
		{
			return new Illusion(this);
		}
		
		public override int getKillExp()
		{
			return 1;
		}
		
		public override bool isFriendlyTowards(Creature creature)
		{
			if (base.isFriendlyTowards(creature))
			{
				return true;
			}
			
			// Two allies of the player count as friendly even when the base rule says otherwise.
			if (creature != null &&
				isFriend(Singletons.player) && creature.isFriend(Singletons.player))
			{
				return true;
			}
							
			return false;
		}
		
		public override bool isHostileTowards(Creature creature)
		{
			if (base.isHostileTowards(creature))
			{
				return true;
			}
			
			// Checked in order: dogs and loot hoarders are never targets; the player is one only
			// if this illusion is hostile; fellow allies of the player never are; any non-human,
			// or a human whose face cover differs from the illusion's, is a target. A human with
			// matching face cover is not.
			if (creature != null)
			{
				if (creature.isInstanceOf("dog") || creature.isInstanceOf("loot hoarder"))
				{
					// Dogs can tell the difference beteen illusions and the real thing
					return false;
				}
				else if (creature is Player && !isHostile())
				{
					return false;
				}
				else if (isFriend(Singletons.player) && creature.isFriend(Singletons.player))
				{
					return false;
				}
				else if (!(creature is Human) || hasFaceCover() != creature.hasFaceCover())
				{
					return true;
				}
			}
			
			return false;
		}
		
		public override bool isImmuneToPolymorph()
		{
			return true;
		}
		
		public override bool isSpellKnown(long spell)
		{
			// An illusion never reports knowing Mirror Image, even when its parent does.
			if (Spells.MIRROR_IMAGE == spell)
			{
				return false;
			}
			else
			{
				return base.isSpellKnown(spell);
			}
		}

		public Creature getParent()
		{
			// Looks up the parent in the current area by ID on first use, e.g. after loading from
			// XML; the result stays null if no area is set or no creature matches.
			if (this.parent == null && Singletons.area != null)
			{
				this.parent = Singletons.area.getCreature(this.parentID);
			}
			return this.parent;
		}
	
		/* PROPERTY OVERRIDES ************************************************************************/

		public override int getMaxHealth()
		{
			// Fixed at one, just as each resistance below is fixed at zero, whatever the parent's
			// stats.
			return 1;
		}

		public override int getPhysicalResistance()
		{
			return 0;
		}
	
		public override int getModifiedPhysicalResistance(bool critical)
		{
			return 0;
		}

		public override int getFireResistance()
		{
			return 0;
		}
	
		public override int getModifiedFireResistance(bool critical)
		{
			return 0;
		}

		public override int getFrostResistance()
		{
			return 0;
		}
	
		public override int getModifiedFrostResistance(bool critical)
		{
			return 0;
		}

		public override int getShockResistance()
		{
			return 0;
		}
	
		public override int getModifiedShockResistance(bool critical)
		{
			return 0;
		}

		public override int getPoisonResistance()
		{
			return 0;
		}
	
		public override int getModifiedPoisonResistance(bool critical)
		{
			return 0;
		}
   
		public override int getDiseaseResistance()
		{
			return 0;
		}
	
		public override int getModifiedDiseaseResistance(bool critical)
		{
			return 0;
		}
	
	}
}

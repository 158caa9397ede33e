/*
 * Turns string ids into display text from a loaded XML string tree, and writes game events to the
 * combat log through that lookup. `getString` finds an entry by id under the root child whose
 * index is the category. It prefers a "local" attribute over "value" and appends any child
 * paragraphs. The params overload then fills in placeholders, either positionally with "%1".."%9"
 * or with a printf-like scan. `addString` builds entries carrying the space and break flags that
 * `getString` reads back. The print helpers pass English sentences as ids and mostly log only when
 * the player is the source or the target.
 */
using System;
using System.Text;

namespace Rogue
{
	public static partial class Localization
	{
		/// <summary>
		/// Tree searched by every `getString` call; both overloads dereference it without a null
		/// check, so it must be loaded before any lookup.
		/// </summary>
		private static Jaldalin.XML.XMLTree strings = null;
		/// <summary>
		/// Null means the default English text; any non-null value counts as a custom locale and is
		/// also searched for "Chinese".
		/// </summary>
		private static string localeFile = null;
		
		/// <summary>
		/// Logs, then runs the static initializer of each listed class in the order written.
		/// </summary>
		private static void initStaticData()
		{
			Jaldalin.Utils.Debugger.debug("Localization.initStaticData();");
			Logic.Knowledge.Talents.initStaticData();
			Logic.Knowledge.Spells.initStaticData();
			Logic.Knowledge.Curses.initStaticData();
			Logic.Knowledge.Poisons.initStaticData();
			Logic.Knowledge.Diseases.initStaticData();
			Logic.Creatures.Effects.initStaticData();
			Logic.Knowledge.Enchants.initStaticData();
			Logic.Knowledge.Amulets.initStaticData();
			Logic.Knowledge.Rings.initStaticData();
			Logic.Knowledge.Scrolls.initStaticData();
			Logic.Knowledge.Potions.initStaticData();
			Logic.Knowledge.Wands.initStaticData();
			Logic.Items.Rune.initStaticData();
			Gfx.Anims.EffectAnim.initStaticData();
		}
		
		/// <summary>
		/// Exact complement of `isEnglish`; both depend only on whether `localeFile` is null.
		/// </summary>
		public static bool isCustomLocale()
		{
			return localeFile != null;
		}
		
		public static bool isEnglish()
		{
			return localeFile == null;
		}
		
		/// <summary>
		/// Null-safe, case-sensitive substring test, so a file named "Chinese.xml" matches while
		/// "chinese.xml" does not.
		/// </summary>
		public static bool isChinese()
		{
			return localeFile != null && localeFile.IndexOf("Chinese") >= 0;
		}
		
		/// <summary>
		/// Hands out a new `XMLTree` built from the loaded strings instead of returning the field
		/// itself.
		/// </summary>
		public static Jaldalin.XML.XMLTree getStrings()
		{
			return new Jaldalin.XML.XMLTree(strings);
		}
		
		/// <summary>
		/// Persists the choice as a one-element locale.xml, or deletes that file for null, then
		/// restarts the game; this method never assigns `localeFile` or `strings` itself.
		/// </summary>
		public static void setLocale(string file)
		{
			if (file != null)
			{
				Jaldalin.Utils.FileManager.writeFile("locale.xml", "<locale file=\"" + file + "\"/>\n");
			}
			else
			{
				Jaldalin.Utils.FileManager.deleteFile("locale.xml");
			}
			Singletons.client.restartGame();
		}
		
		/// <summary>
		/// Appends a "str" entry to `node` and returns it, so callers can attach paragraph children
		/// to it. The value defaults to the id. Paragraph sets neither flag, LineBreak sets "break"
		/// and Space sets "space"; `getString` reads these flags to choose the joiner between
		/// paragraphs.
		/// </summary>
		private static Jaldalin.XML.XMLNode addString(Jaldalin.XML.XMLNode node, string id, string? value = null, Concatenator cat = Concatenator.Paragraph)
		{
			Jaldalin.XML.XMLNode entry = new Jaldalin.XML.XMLNode("str");
			entry.addAttribute("id", id);
			if (value == null)
			{
				entry.addAttribute("value", id);
			}
			else
			{
				entry.addAttribute("value", value);
			}
			if (cat == Concatenator.LineBreak)
			{
				entry.addAttribute("break", "True");
			}
			else if (cat == Concatenator.Space)
			{
				entry.addAttribute("space", "True");
			}
			node.addChild(entry);
			return entry;
		}
		
		/// <summary>
		/// Lookup without substitution. A call passing only a category and an id binds here rather
		/// than to the params overload, so "%" sequences in such text are returned untouched. The
		/// cast means each `StrCat` value must equal the position of its category node under the
		/// root. A missing entry returns null without logging.
		/// </summary>
		public static string? getString(StrCat category, string id)
		{
			Jaldalin.XML.XMLNode? node = strings.getRoot().getChild((int)category).findChildByAttribute("id", id);
			if (node != null)
			{
				// A translated "local" attribute wins, and the English "value" is the fallback;
				// each paragraph child is resolved the same way.
				string? text = node.getAttribute("local") ?? node.getAttribute("value");
				if (node.getChild() != null)
				{
					Jaldalin.XML.XMLNode? child = node.getChild();
					// Walks exactly `countChildren()` siblings through `getNext`, starting from
					// the first child.
					int count = node.countChildren();
					for (int i = 0; i < count; i++)
					{
						string? paragraph = child.getAttribute("local") ?? child.getAttribute("value");
						// The flags are read from the parent entry, not from each child, so one
						// joiner applies to every paragraph. With value "A", children "B" and "C"
						// and no flags, the result is "A\n\nB\n\nC".
						if (node.getBooleanAttribute("space"))
						{
							text += " " + paragraph;
						}
						else if (node.getBooleanAttribute("break"))
						{
							text += "\n" + paragraph;
						}
						else
						{
							text += "\n\n" + paragraph;
						}
						child = child.getNext();
					}
				}
				return text;
			}
			return null;
		}
		
		/// <summary>
		/// Same lookup and paragraph joining as the two-argument overload, followed by placeholder
		/// substitution over `args`.
		/// </summary>
		public static string? getString(StrCat category, string id, params object?[] args)
		{
			Jaldalin.XML.XMLNode? node = strings.getRoot().getChild((int)category).findChildByAttribute("id", id);
			if (node != null)
			{
				string? text = node.getAttribute("local") ?? node.getAttribute("value");
				if (node.getChild() != null)
				{
					Jaldalin.XML.XMLNode? child = node.getChild();
					int count = node.countChildren();
					for (int i = 0; i < count; i++)
					{
						string? paragraph = child.getAttribute("local") ?? child.getAttribute("value");
						if (node.getBooleanAttribute("space"))
						{
							text += " " + paragraph;
						}
						else if (node.getBooleanAttribute("break"))
						{
							text += "\n" + paragraph;
						}
						else
						{
							text += "\n\n" + paragraph;
						}
						child = child.getNext();
					}
				}
				// Positional mode applies whenever "%1" occurs anywhere in the text. Each "%n" is
				// replaced by `args[n-1]`, for at most nine arguments. Null arguments become
				// empty, extra arguments are ignored, and placeholders without an argument stay
				// literal. For example, "%2 hits %1" with ("X", "Y") gives "Y hits X".
				if (text!.IndexOf("%1") >= 0)
				{
					for (int i = 0; i < args.Length && i < 9; i++)
					{
						text = text.Replace("%" + (i+1), "" + args[i]);
					}
				}
				else
				{
					// Sequential mode: a '%' arms `mod`, and the next character picks a conversion
					// for the next argument. The index advances after every such character,
					// including "%%" and unrecognized letters that print nothing, so each one uses
					// up an argument slot.
					StringBuilder sb = new StringBuilder();
					bool mod = false;
					int index = 0;
					for (int i = 0; i < text.Length; i++)
					{
						char c = text[i];
						if (mod)
						{
							// Once arguments run out, a zero-based marker is written instead; "%s
							// and %s" with one argument gives "X and arg[1]".
							if (index >= args.Length)
							{
								sb.Append("arg[");
								sb.Append(index);
								sb.Append("]");
							}
							else if (c == 'c')
							{
								// These casts unbox, so the argument must be exactly a boxed char,
								// int or float; an int passed for "%f", or a long for "%d", throws
								// `InvalidCastException`.
								char code = (char)args[index]!;
								sb.Append(code);
							}
							else if (c == 'd' || c == 'i')
							{
								int val = (int)args[index]!;
								sb.Append(val);
							}
							else if (c == 'f')
							{
								float val = (float)args[index]!;
								// A digit 1–9 right after "%f" sets the number of decimals. For
								// example, "%f2" with 3.14159f prints "3.14". Any other following
								// character leaves the default float formatting and is handled on
								// the next pass.
								if (i + 1 < text.Length)
								{
									c = text[i+1];
									if (c == '1')
									{
										// `ToString` with a custom pattern uses the current
										// culture, so the decimal separator follows the running
										// system.
										sb.Append(val.ToString("0.0"));
									}
									else if (c == '2')
									{
										sb.Append(val.ToString("0.00"));
									}
									else if (c == '3')
									{
										sb.Append(val.ToString("0.000"));
									}
									else if (c == '4')
									{
										sb.Append(val.ToString("0.0000"));
									}
									else if (c == '5')
									{
										sb.Append(val.ToString("0.00000"));
									}
									else if (c == '6')
									{
										sb.Append(val.ToString("0.000000"));
									}
									else if (c == '7')
									{
										sb.Append(val.ToString("0.0000000"));
									}
									else if (c == '8')
									{
										sb.Append(val.ToString("0.00000000"));
									}
									else if (c == '9')
									{
										sb.Append(val.ToString("0.000000000"));
									}
									else
									{
										sb.Append(val);
									}
									// The digit is skipped only when it served as the precision,
									// so it isn't echoed as text.
									if (c >= '1' && c <= '9')
									{
										i++;
									}
								}
								else
								{
									// A "%f" at the very end of the text has no precision digit to
									// read.
									sb.Append(val);
								}
							}
							else if (c == 's')
							{
								// A non-string argument makes this cast throw; a null argument
								// appends nothing.
								string? val = (string?)args[index];
								sb.Append(val);
							}
							else if (c == '%')
							{
								sb.Append('%');
							}
							mod = false;
							index++;
						}
						else if (c == '%')
						{
							mod = true;
						}
						else
						{
							sb.Append(c);
						}
					}
					return sb.ToString();
				}
				return text;
			}
			// Missing ids are reported through Unity's error log. The null return then reaches
			// callers that suppress nullability with "!".
			UnityEngine.Debug.LogError("Localization.getString(" + category + ", " + id + ");");
			return null;
		}

		/// <summary>
		/// Reports only a player's spell landing on another creature, choosing the failure,
		/// critical or normal sentence from the Dice checks on `result`. Separately, and whatever
		/// the source, a hostile spell hitting the player resets the UNTOUCHABLE_KILLS statistic to
		/// 0. The English sentences are the lookup ids, so rewording one without a matching entry
		/// in the tree makes the lookup log an error and return null.
		/// </summary>
		public static void printSpellHits(Logic.Creatures.Creature src, Logic.Creatures.Creature dst, long spell, int result)
		{
			if (src == Singletons.player && src != dst)
			{
				if (Logic.Dice.isFailure(result))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s misses its target and hits %s instead.", Logic.Knowledge.Spells.getUpperCaseName(spell), dst.getPrefixedName(false))!);
				}
				else if (Logic.Dice.isCriticalSuccess(result))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s critically hits %s.", Logic.Knowledge.Spells.getUpperCaseName(spell), dst.getTheName(false))!);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s hits %s.", Logic.Knowledge.Spells.getUpperCaseName(spell), dst.getTheName(false))!);
				}
			}
			if (dst == Singletons.player && Logic.Knowledge.Spells.isHostileAgainst(spell, dst))
			{
				Statistics.set(Statistic.UNTOUCHABLE_KILLS, 0);
			}
		}

		/// <summary>
		/// Tile-targeted counterpart: the area describes what sits at (x, y), and self-targeting
		/// and the statistic reset do not apply.
		/// </summary>
		public static void printSpellHits(Logic.Creatures.Creature src, long spell, int result, int x, int y)
		{
			if (src == Singletons.player)
			{
				if (Logic.Dice.isFailure(result))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s misses its target and hits %s instead.", Logic.Knowledge.Spells.getUpperCaseName(spell), Singletons.area.onHit(x, y))!);
				}
				else if (Logic.Dice.isCriticalSuccess(result))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s critically hits %s.", Logic.Knowledge.Spells.getUpperCaseName(spell), Singletons.area.onTheHit(x, y))!);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s hits %s.", Logic.Knowledge.Spells.getUpperCaseName(spell), Singletons.area.onTheHit(x, y))!);
				}
			}
		}
		
		/// <summary>
		/// Maps the amulet's effect to its imbued spell and reports it with a fixed result of 1.
		/// </summary>
		public static void printSpellHits(Logic.Creatures.Creature src, Logic.Creatures.Creature dst, Logic.Items.Amulet amulet)
		{
			printSpellHits(src, dst, Logic.Knowledge.Amulets.getImbuedSpell(amulet.getEffect()), 1);
		}
		
		public static void printSpellHits(Logic.Creatures.Creature src, Logic.Items.Amulet amulet, int x, int y)
		{
			printSpellHits(src, Logic.Knowledge.Amulets.getImbuedSpell(amulet.getEffect()), 1, x, y);
		}
		
		/// <summary>
		/// This sentence lives in ItemLogs while the targeted "has no effect on" sentences live in
		/// SpellLogs; each id must exist under the category it is requested from.
		/// </summary>
		public static void printSpellHasNoEffect(Logic.Creatures.Creature src, long spell)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s didn't seem to have any effect.", Logic.Knowledge.Spells.getUpperCaseName(spell))!);
			}
		}
		
		public static void printSpellHasNoEffect(Logic.Creatures.Creature src, Logic.Creatures.Creature dst, long spell)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s has no effect on %s.", Logic.Knowledge.Spells.getUpperCaseName(spell), dst.getTheName(false))!);
			}
		}
		
		public static void printSpellHasNoEffect(Logic.Creatures.Creature src, long spell, int x, int y)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s has no effect on %s.", Logic.Knowledge.Spells.getUpperCaseName(spell), Singletons.area.onTheHit(x, y))!);
			}
		}
		
		public static void printSpellHasNoEffect(Logic.Creatures.Creature src, Logic.Items.Item item, long spell)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s has no effect on %s.", Logic.Knowledge.Spells.getUpperCaseName(spell), item.getTheName(false))!);
			}
		}
		
		/// <summary>
		/// The item's name is the capitalized subject and the spell name is lower case, e.g. "%s is
		/// destroyed by %s." takes the item's name first.
		/// </summary>
		public static void printItemIsDestroyedBy(Logic.Creatures.Creature? src, Logic.Items.Item item, long spell)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s is destroyed by %s.", item.getTheName(true), Logic.Knowledge.Spells.getLowerCaseName(spell))!);
			}
		}
		
		/// <summary>
		/// Forwards the amulet itself as the destroyed item, with its imbued spell as the cause.
		/// </summary>
		public static void printItemIsDestroyedBy(Logic.Creatures.Creature src, Logic.Dungeons.Tile? tile, Logic.Items.Amulet amulet)
		{
			printItemIsDestroyedBy(src, amulet, Logic.Knowledge.Amulets.getImbuedSpell(amulet.getEffect()));
		}
		
		public static void printTileIsDestroyedBy(Logic.Creatures.Creature? src, Logic.Dungeons.Tile tile, long spell)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s is destroyed by %s.", tile.getTheName(true), Logic.Knowledge.Spells.getLowerCaseName(spell))!);
			}
		}
		
		public static void printTileIsDestroyedBy(Logic.Creatures.Creature src, Logic.Dungeons.Tile tile, Logic.Items.Amulet amulet)
		{
			printTileIsDestroyedBy(src, tile, Logic.Knowledge.Amulets.getImbuedSpell(amulet.getEffect()));
		}
		
		/// <summary>
		/// A player target takes precedence over a player source, so a player buffing themselves
		/// reads "You have gained ...". Another creature's gain is shown only when the player
		/// caused it.
		/// </summary>
		public static void printCreatureHasGainedEffect(Logic.Creatures.Creature? src, Logic.Creatures.Creature dst, long spell)
		{
			if (dst == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "You have gained %s.", Logic.Knowledge.Spells.getLowerCaseName(spell))!);
			}
			else if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s has gained %s.", dst.getTheName(true), Logic.Knowledge.Spells.getLowerCaseName(spell))!);
			}
		}
		
		/// <summary>
		/// The removal text comes from `Effects.getRemoveString` for the effect type rather than
		/// from a `getString` id.
		/// </summary>
		public static void printCreatureHasLostEffect(Logic.Creatures.Creature? src, Logic.Creatures.Creature dst, Logic.Creatures.Effect effect)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Logic.Creatures.Effects.getRemoveString(dst, effect.getType())!);
			}
		}
		
		/// <summary>
		/// Same precedence as `printCreatureHasGainedEffect`: first the player as target, then the
		/// player as source.
		/// </summary>
		public static void printEffectHasRefreshed(Logic.Creatures.Creature? src, Logic.Creatures.Creature dst, long spell)
		{
			if (dst == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "Your %s is refreshed.", Logic.Knowledge.Spells.getLowerCaseName(spell))!);
			}
			else if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s's %s has been refreshed.", dst.getTheName(true), Logic.Knowledge.Spells.getLowerCaseName(spell))!);
			}
		}
		
		/// <summary>
		/// Unlike the gained and refreshed messages, nothing is logged unless the player is the
		/// source, even when the player is the one affected.
		/// </summary>
		public static void printCreatureIsAffectedBy(Logic.Creatures.Creature? src, Logic.Creatures.Creature dst, long spell)
		{
			if (src == Singletons.player)
			{
				if (dst == Singletons.player)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Logic.Knowledge.Spells.getLowerCaseName(spell))!);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s is affected by %s.", dst.getTheName(true), Logic.Knowledge.Spells.getLowerCaseName(spell))!);
				}
			}
		}
		
		/// <summary>
		/// Shown when the player conjured the creature, or when the creature's cell can be seen
		/// from the player's position; `src` may be null, in which case only the visibility test
		/// counts.
		/// </summary>
		public static void printConjureCreature(Logic.Creatures.Creature? src, Logic.Creatures.Creature dst)
		{
			if (src == Singletons.player || Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(), dst.getX(), dst.getY()))
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s appears out of thin air.", dst.getPrefixedName(true))!);
			}
		}
		
		/// <summary>
		/// Visibility is tested at the original creature's position; the sentence names it with its
		/// definite name and the new form with its prefixed name.
		/// </summary>
		public static void printAnimateCreature(Logic.Creatures.Creature? src, Logic.Creatures.Creature dst, Logic.Creatures.Creature dstTo)
		{
			if (src == Singletons.player || Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(), dst.getX(), dst.getY()))
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s is reanimated as %s.", dst.getTheName(true), dstTo.getPrefixedName(false))!);
			}
		}
		
		/// <summary>
		/// Like `printSpellHits`, a scroll the player uses on themselves is not reported.
		/// </summary>
		public static void printScrollHits(Logic.Creatures.Creature? src, Logic.Items.Scroll scroll, Logic.Creatures.Creature dst)
		{
			if (src == Singletons.player && src != dst)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s hits %s.", scroll.getTheName(true), dst.getTheName(false))!);
			}
		}
		
		public static void printScrollHits(Logic.Creatures.Creature? src, Logic.Items.Scroll scroll, int x, int y)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s hits %s.", scroll.getTheName(true), Singletons.area.onTheHit(x, y))!);
			}
		}
		
		public static void printScrollHasNoEffect(Logic.Creatures.Creature? src, Logic.Items.Scroll scroll)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s didn't seem to have any effect.", scroll.getTheName(true))!);
			}
		}
		
		public static void printScrollHasNoEffect(Logic.Creatures.Creature? src, Logic.Items.Scroll scroll, Logic.Creatures.Creature dst)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s has no effect on %s.", scroll.getTheName(true), dst.getTheName(false))!);
			}
		}
		
		public static void printScrollHasNoEffect(Logic.Creatures.Creature? src, Logic.Items.Scroll scroll, int x, int y)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s has no effect on %s.", scroll.getTheName(true), Singletons.area.onTheHit(x, y))!);
			}
		}
		
		public static void printScrollHasNoEffect(Logic.Creatures.Creature? src, Logic.Items.Scroll scroll, Logic.Items.Item item)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s has no effect on %s.", scroll.getTheName(true), item.getTheName(false))!);
			}
		}
		
		public static void printItemIsDestroyedBy(Logic.Creatures.Creature? src, Logic.Items.Scroll scroll, Logic.Items.Item item)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s is destroyed by %s.", item.getTheName(true), scroll.getTheName(false))!);
			}
		}
		
		public static void printTileIsDestroyedBy(Logic.Creatures.Creature? src, Logic.Items.Scroll scroll, Logic.Dungeons.Tile tile)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s is destroyed by %s.", tile.getTheName(true), scroll.getTheName(false))!);
			}
		}
		
		public static void printShinesAndRepairsItself(Logic.Creatures.Creature? src, Logic.Items.Item item)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s shines and repairs itself.", item.getTheName(true))!);
			}
		}
		
		public static void printRadiatesDivineLight(Logic.Creatures.Creature? src, Logic.Items.Item item)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s radiates a divine light for a moment.", item.getTheName(true))!);
			}
		}
		
		public static void printResurrectCreature(Logic.Creatures.Creature? src, Logic.Creatures.Creature dst)
		{
			if (src == Singletons.player || Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(), dst.getX(), dst.getY()))
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s is resurrected.", dst.getTheName(true))!);
			}
		}
		
		/// <summary>
		/// The potion is named when it is identified or its effect is already known to the player;
		/// otherwise a generic sentence is used, and that call binds to the two-argument overload.
		/// </summary>
		public static void printPotionHasNoEffect(Logic.Creatures.Creature? target, Logic.Items.Potion potion)
		{
			if (target == Singletons.player)
			{
				if (potion.isIdentified() || Singletons.player.isPotionKnown(potion.getEffect()))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "The %s has no effect on you.", Logic.Knowledge.Potions.getLowerCaseName(potion.getEffect()))!);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "The potion has no effect on you.")!);
				}
			}
		}
		
		/// <summary>
		/// Being affected marks the potion's effect as known to the player before logging; the
		/// check only avoids setting a flag that is already true.
		/// </summary>
		public static void printAffectedByPotion(Logic.Creatures.Creature? target, Logic.Items.Potion potion, string effectName)
		{
			if (target == Singletons.player)
			{
				if (!Singletons.player.isPotionKnown(potion.getEffect()))
				{
					Singletons.player.setPotionKnown(potion.getEffect(), true);
				}
				Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You are affected by %s.", effectName)!);
			}
		}
		
		/// <summary>
		/// Unlike `printPotionHasNoEffect`, only the player's known-effects list decides whether
		/// the potion is named, and nothing is marked known here.
		/// </summary>
		public static void printRefreshedByPotion(Logic.Creatures.Creature? target, Logic.Items.Potion potion, string effectName)
		{
			if (target == Singletons.player)
			{
				if (Singletons.player.isPotionKnown(potion.getEffect()))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s is refreshed by %s.", effectName, Logic.Knowledge.Potions.getLowerCaseName(potion.getEffect()))!);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s is refreshed by the potion.", effectName)!);
				}
			}
		}
		
		/// <summary>
		/// Wand sentences reuse the same "%s hits %s." entry as spells and scrolls, with the wand's
		/// capitalized name as the subject.
		/// </summary>
		public static void printWandHits(Logic.Creatures.Creature? src, Logic.Items.Wand wand, Logic.Creatures.Creature dst)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s hits %s.", wand.getTheName(true), dst.getTheName(false))!);
			}
		}
		
		public static void printWandHits(Logic.Creatures.Creature? src, Logic.Items.Wand wand, int x, int y)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s hits %s.", wand.getTheName(true), Singletons.area.onTheHit(x, y))!);
			}
		}
		
		public static void printWandHits(Logic.Creatures.Creature? src, Logic.Items.Wand wand, Logic.Items.Item item)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s hits %s.", wand.getTheName(true), item.getTheName(false))!);
			}
		}
		
		public static void printWandHasNoEffect(Logic.Creatures.Creature? src, Logic.Items.Wand wand)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s didn't seem to have any effect.", wand.getTheName(true))!);
			}
		}
		
		public static void printWandHasNoEffect(Logic.Creatures.Creature? src, Logic.Items.Wand wand, Logic.Creatures.Creature dst)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s has no effect on %s.", wand.getTheName(true), dst.getTheName(false))!);
			}
		}
		
		public static void printWandHasNoEffect(Logic.Creatures.Creature? src, Logic.Items.Wand wand, int x, int y)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s has no effect on %s.", wand.getTheName(true), Singletons.area.onTheHit(x, y))!);
			}
		}
		
		public static void printWandHasNoEffect(Logic.Creatures.Creature? src, Logic.Items.Wand wand, Logic.Items.Item item)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s has no effect on %s.", wand.getTheName(true), item.getTheName(false))!);
			}
		}
		
		public static void printTileIsDestroyedBy(Logic.Creatures.Creature? src, Logic.Items.Wand wand, Logic.Dungeons.Tile tile)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s is destroyed by %s.", tile.getTheName(true), wand.getTheName(false))!);
			}
		}

		/// <summary>
		/// For stacks of more than one, the lower-case name replaces the definite name. A cost of
		/// exactly 1 has its own singular sentence. Any other cost fills "%d", which works because
		/// `cost` is boxed as an int. A null item logs nothing.
		/// </summary>
		public static void printYouBuyString(Logic.Items.Item? item, int cost)
		{
			if (item != null)
			{
				string name = item.getTheName(false);
				if (item is Logic.Items.Stackable stackable && stackable.getItemCount() > 1)
				{
					name = item.getLowerCaseName();
				}
				if (cost == 1)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You buy %s for a gold coin.", name)!);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You buy %s for %d gold coins.", name, cost)!);
				}
			}
		}

		/// <summary>
		/// After the message the CantUse sound plays; a null item produces neither the message nor
		/// the sound.
		/// </summary>
		public static void printYouCantAffordString(Logic.Items.Item? item)
		{
			if (item != null)
			{
				if (item is Logic.Items.Stackable stackable && stackable.getItemCount() > 1)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You can't afford to buy those %s.", item.getLowerCaseName())!);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You can't afford to buy %s.", item.getTheName(false))!);
				}
				SoundDefines.playSound(Sound.CantUse);
			}
		}
		
		/// <summary>
		/// No stack-count variant here: the definite name is used for any item, followed by the
		/// CantUse sound.
		/// </summary>
		public static void printDontHaveMaterialsString(Logic.Items.Item? item)
		{
			if (item != null)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You don't have enough materials to craft %s.", item.getTheName(false))!);
				SoundDefines.playSound(Sound.CantUse);
			}
		}
		
		/// <summary>
		/// Stacks of more than one switch to the "those %s" sentence with the lower-case name; a
		/// CantUse sound follows either way.
		/// </summary>
		public static void printDontHaveSpaceString(Logic.Items.Item? item)
		{
			if (item != null)
			{
				if (item is Logic.Items.Stackable stackable && stackable.getItemCount() > 1)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You don't have enough free space for those %s.", item.getLowerCaseName())!);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You don't have enough free space for %s.", item.getTheName(false))!);
				}
				SoundDefines.playSound(Sound.CantUse);
			}
		}
		
		/// <summary>
		/// The stacked id repeats "those", and the lookup key must match it exactly as written.
		/// </summary>
		public static void printCantPlaceThereString(Logic.Items.Item? item)
		{
			if (item != null)
			{
				if (item is Logic.Items.Stackable stackable && stackable.getItemCount() > 1)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You can't place those those %s there.", item.getLowerCaseName())!);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You can't place %s there.", item.getTheName(false))!);
				}
				SoundDefines.playSound(Sound.CantUse);
			}
		}
	}
}

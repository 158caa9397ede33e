/*
 * Maps game sound and music identifiers to Unity audio clips and plays them through the client
 * sequencer, deciding which clip variant to use and whether the player should hear it. Each
 * Rogue.Sound value indexes one SoundData entry in SOUNDS, which loads its clips from Resources
 * when the table is built; Rogue.Music values index MUSICS, whose clips load on first use.
 * playSound is the central path: it filters out Undefined and player-only sounds, picks a clip
 * variant, applies a distance test against the player, and hands the clip to
 * Singletons.client.sequencer. The other helpers choose a Sound from game state such as item type,
 * creature form, trap kind or kill counters, then call playSound. currentMusic is the one piece of
 * shared music state, so playMusic and stopMusic are meant to be used together.
 */
using UnityEngine;

namespace Rogue {
	public static class SoundDefines {
		/// <summary>
		/// Half-width, in tiles, of the square around the player inside which range-checked sounds
		/// are heard; 8 gives a 17 by 17 tile area.
		/// </summary>
		public const int NOTICE_RADIUS = 8;

		/// <summary>
		/// One table row per Rogue.Sound, holding every loaded clip variant plus the rules
		/// playSound uses to filter and pick among them.
		/// </summary>
		private struct SoundData {
			public Rogue.Sound id;
			/// <summary>
			/// Number of variants per gender, not the length of clips: a gendered sound with
			/// clipCount 2 stores 4 clips.
			/// </summary>
			public int clipCount;
			private AudioClip[] clips;
			/// <summary>
			/// playerOnly drops the sound unless the source is the player, genderCheck marks
			/// interleaved male and female clips, rangeCheck enables the distance test, and
			/// sequential cycles through variants in order instead of picking at random.
			/// </summary>
			public bool playerOnly, genderCheck, rangeCheck, sequential;
			/// <summary>
			/// Index of the variant chosen last time; playSound updates it on the array element
			/// itself, so the value carries over between calls.
			/// </summary>
			public int lastPlayed;

			/// <summary>
			/// Single-voice constructor. With more than one clip the resource names get a numeric
			/// suffix starting at 0, so KickFail with 3 clips loads actions/kickFail0, kickFail1
			/// and kickFail2; with one clip the name is used without a suffix.
			/// </summary>
			public SoundData(Rogue.Sound id, string file, int clips, bool playerOnly, bool rangeCheck, bool sequential) {
				this.id = id;
				this.clipCount = clips;
				this.clips = new AudioClip[clips];
				if(clips > 1)
					for(int i = 0; i < clips; i++)
						this.clips[i] = (AudioClip)Resources.Load("rogue/sounds/" + file + i);
				else
					this.clips[0] = (AudioClip)Resources.Load("rogue/sounds/" + file);
				this.playerOnly = playerOnly;
				this.genderCheck = false;
				this.rangeCheck = rangeCheck;
				this.sequential = sequential;
				this.lastPlayed = 0;
			}

			/// <summary>
			/// Gendered constructor: the array is twice clipCount long and interleaves voices, male
			/// at even slots and female at odd ones. Cough with 2 clips becomes [maleCough0,
			/// femaleCough0, maleCough1, femaleCough1].
			/// </summary>
			public SoundData(Rogue.Sound id, string male, string female, int clips, bool playerOnly, bool rangeCheck, bool sequential) {
				this.id = id;
				this.clipCount = clips;
				this.clips = new AudioClip[clips*2];
				if(clips > 1) {
					for(int i = 0; i < clips; i++) {
						this.clips[i*2] = (AudioClip)Resources.Load("rogue/sounds/" + male + i);
						this.clips[i*2+1] = (AudioClip)Resources.Load("rogue/sounds/" + female + i);
					}
				} else {
					this.clips[0] = (AudioClip)Resources.Load("rogue/sounds/" + male);
					this.clips[1] = (AudioClip)Resources.Load("rogue/sounds/" + female);
				}
				this.playerOnly = playerOnly;
				this.genderCheck = true;
				this.rangeCheck = rangeCheck;
				this.sequential = sequential;
				this.lastPlayed = 0;
			}

			/// <summary>
			/// For gendered rows, variant index and voice map to index*2 plus 1 for female, so
			/// Cough variant 1 female reads slot 3. For other rows the female flag is ignored and
			/// index is used directly.
			/// </summary>
			public AudioClip getAudioClip(int index, bool female = false) {
				if(this.genderCheck)
					return this.clips[index*2+(female ? 1 : 0)];
				else
					return this.clips[index];
			}
		}

		/// <summary>
		/// Music entry that stores only the resource name and loads the clip on first request.
		/// </summary>
		private struct MusicData {
			public Rogue.Music id;
			public string file;
			private AudioClip clip;
			public MusicData(Rogue.Music id, string file) {
				this.id = id;
				this.file = file;
				this.clip = null;
			}

			/// <summary>
			/// The clip is cached inside the struct, so the cache persists only because callers
			/// invoke this directly on the MUSICS array element; a copied struct would reload on
			/// every call.
			/// </summary>
			public AudioClip getAudioClip() {
				if(this.clip == null)
					this.clip = (AudioClip)Resources.Load("rogue/sounds/" + this.file);
				return this.clip;
			}
		}

		/// <summary>
		/// Looked up by (int)sound, so entry order must match the numbering of Rogue.Sound, with
		/// the Undefined row at position 0. The constructor arguments after the file names are clip
		/// count, playerOnly, rangeCheck and sequential.
		/// </summary>
		private static SoundData[] SOUNDS = {
			new SoundData(Rogue.Sound.Undefined, null, 1, false, false, false),

			new SoundData(Rogue.Sound.CantUse,     "actions/cantUse",       1, false, false, false),
			new SoundData(Rogue.Sound.BreakGlass,  "actions/breakGlass",    1, false, true,  false),
			new SoundData(Rogue.Sound.BreakSolid,  "actions/breakSolid",    1, false, true,  false),
			new SoundData(Rogue.Sound.BreakWood,   "actions/breakWood",     1, false, true,  false),
			new SoundData(Rogue.Sound.KickFail,    "actions/kickFail",      3, false, false, false),
			new SoundData(Rogue.Sound.StepOnWood,  "actions/stepOnWood",    1, false, true,  false),
			new SoundData(Rogue.Sound.KickFail,    "actions/loseHealth",    4, false, true,  false),
			new SoundData(Rogue.Sound.Search,      "actions/search",        7, true,  false, true),
			new SoundData(Rogue.Sound.SwapWeapons, "actions/swapWeapons",   1, false, false, false),
			new SoundData(Rogue.Sound.LightTorch,  "actions/lightTorch",    1, false, false, false),
			new SoundData(Rogue.Sound.DouseTorch,  "actions/douseTorch",    1, false, false, false),
			new SoundData(Rogue.Sound.TryOpen,     "actions/tryOpen",       1, false, false, false),
			new SoundData(Rogue.Sound.OpenDoor,    "actions/openDoor",      1, false, false, false),
			new SoundData(Rogue.Sound.CloseDoor,   "actions/closeDoor",     1, false, false, false),
			new SoundData(Rogue.Sound.OpenGate,    "actions/openGate",      1, false, false, false),
			new SoundData(Rogue.Sound.CloseGate,   "actions/closeGate",     1, false, false, false),
			new SoundData(Rogue.Sound.DigWall,     "actions/digWall",       1, false, true,  false),
			new SoundData(Rogue.Sound.DropBoulder, "actions/dropBoulder",   1, false, false, false),
			new SoundData(Rogue.Sound.PushBoulder, "actions/malePush",      "actions/femalePush", 1, true, false, false),
			new SoundData(Rogue.Sound.MoveBoulder, "actions/moveBoulder",   1, false, false, false),
			new SoundData(Rogue.Sound.AlarmTrigger,"actions/alarmTrigger",  1, false, false, false),
			new SoundData(Rogue.Sound.OrderFriends,"actions/maleOrder",     "actions/femaleOrder", 1, true, false, false),
			new SoundData(Rogue.Sound.ChargeAt,    "actions/maleCharge",    "actions/femaleCharge", 1, true, false, false),
			new SoundData(Rogue.Sound.PickLockFailure, "actions/pickLockFailure", 1, false, false, false),
			new SoundData(Rogue.Sound.PickLockSuccess, "actions/pickLockSuccess", 1, false, false, false),
			new SoundData(Rogue.Sound.EnterBearTrap,   "actions/bearTrap",    1, false, true,  false),
			new SoundData(Rogue.Sound.EnterSpikeTrap,  "actions/spikeTrap",   1, false, true,  false),
			new SoundData(Rogue.Sound.EnterSpikedPit,  "actions/spikedPit",   1, false, true,  false),
			new SoundData(Rogue.Sound.EnterWaterPit,   "actions/waterPit",    3, false, true,  false),
			new SoundData(Rogue.Sound.DisarmBearTrap,  "actions/disarmBearTrap0", 1, false, false, false),
			new SoundData(Rogue.Sound.DisarmSpikeTrap, "actions/disarmSpikeTrap0", 1, false, false, false),
			new SoundData(Rogue.Sound.DisarmMagicTrap, "actions/disarmMagicTrap0", 1, false, false, false),
			new SoundData(Rogue.Sound.BearTrapDisarmed,"actions/disarmBearTrap1", 1, false, true,  false),
			new SoundData(Rogue.Sound.SpikeTrapDisarmed,"actions/disarmSpikeTrap1",1, false, true,  false),
			new SoundData(Rogue.Sound.MagicTrapDisarmed,"actions/disarmMagicTrap1",1, false, true,  false),
			new SoundData(Rogue.Sound.RestFailure,    "actions/restFailure",    1, false, false, false),
			new SoundData(Rogue.Sound.RestSuccess,    "actions/restSuccess",    1, false, false, false),
			new SoundData(Rogue.Sound.UseStairs,      "actions/useStairs",      1, false, false, false),
			new SoundData(Rogue.Sound.SpawnSpider,    "actions/spawnSpider",    1, false, false, false),
			new SoundData(Rogue.Sound.SpawnUndead,    "actions/spawnUndead",    1, false, false, false),
			new SoundData(Rogue.Sound.SpawnTreeman,   "actions/spawnTreeman",   1, false, false, false),
			new SoundData(Rogue.Sound.TriggerDemonrat,"actions/triggerDemonrat",1, false, false, false),
			new SoundData(Rogue.Sound.InstantKill,    "actions/instantKill",    1, false, false, false),
			new SoundData(Rogue.Sound.UseShrooms,     "actions/useShrooms",     1, false, false, false),
			new SoundData(Rogue.Sound.FailShrooms,    "actions/failShrooms",    1, false, false, false),
			new SoundData(Rogue.Sound.DropItem,       "actions/dropItem",       1, false, true,  false),
			new SoundData(Rogue.Sound.BreakItem,      "actions/breakItem",      1, true, true,  false),
			new SoundData(Rogue.Sound.EquipItem,      "actions/equipItem",      8, false, true,  false),
			new SoundData(Rogue.Sound.DisarmItem,     "actions/disarmItem",     1, true, false, false),
			new SoundData(Rogue.Sound.LootArrow,      "actions/lootArrow",      1, false, false, false),
			new SoundData(Rogue.Sound.LootRing,       "actions/lootRing",       1, false, false, false),
			new SoundData(Rogue.Sound.LootAmulet,     "actions/lootAmulet",     1, false, false, false),
			new SoundData(Rogue.Sound.LootPotion,     "actions/lootPotion",     1, false, false, false),
			new SoundData(Rogue.Sound.LootScroll,     "actions/lootScroll",     1, false, false, false),
			new SoundData(Rogue.Sound.LootTome,       "actions/lootTome",       1, false, false, false),
			new SoundData(Rogue.Sound.LootWand,       "actions/lootWand",       1, false, false, false),
			new SoundData(Rogue.Sound.LootTrap,       "actions/lootTrap",       1, false, false, false),
			new SoundData(Rogue.Sound.LootItem,       "actions/lootItem",       1, false, false, false),
			new SoundData(Rogue.Sound.LootCoins,      "actions/lootCoins",      1, false, false, false),
			new SoundData(Rogue.Sound.UseCoins,       "actions/useCoins",       1, false, false, false),
			new SoundData(Rogue.Sound.FlipCoin,       "actions/flipCoin",       1, false, false, false),
			new SoundData(Rogue.Sound.RearmWeapon,    "actions/rearmWeapon",    1, false, false, false),

			new SoundData(Rogue.Sound.MeleeHit,    "actions/meleeHit",      5, false, true,  false),
			new SoundData(Rogue.Sound.MeleeMiss,   "actions/meleeMiss",     7, false, true,  false),
			new SoundData(Rogue.Sound.MeleeBlock,  "actions/meleeBlock",    2, false, true,  false),
			new SoundData(Rogue.Sound.MeleeParry,  "actions/meleeParry",    4, false, true,  false),
			new SoundData(Rogue.Sound.RangedHit,   "actions/rangedHit",     2, false, true,  false),
			new SoundData(Rogue.Sound.RangedMiss,  "actions/rangedMiss",    3, false, true,  false),
			new SoundData(Rogue.Sound.ArrowLands,  "actions/arrowLands",    1, false, true,  false),
			new SoundData(Rogue.Sound.ThrownHit,   "actions/thrownHit",     2, false, true,  false),
			new SoundData(Rogue.Sound.ThrownMiss,  "actions/thrownMiss",    2, false, true,  false),
			new SoundData(Rogue.Sound.ThrownBreak, "actions/thrownBreak",   2, false, true,  false),
			new SoundData(Rogue.Sound.GunTrigger,  "actions/gunTrigger",    1, false, true,  false),
			new SoundData(Rogue.Sound.Equalizer,   "actions/equalizer",     1, false, true,  false),

			new SoundData(Rogue.Sound.BatMove,       "actions/batMove",       1, false, true,  false),
			new SoundData(Rogue.Sound.DogMove,       "actions/dogMove",       1, false, true,  false),
			new SoundData(Rogue.Sound.RatMove,       "actions/ratMove",       1, false, true,  false),
			new SoundData(Rogue.Sound.SnailMove,     "actions/snailMove",     1, false, true,  false),
			new SoundData(Rogue.Sound.SnakeMove,     "actions/snakeMove",     1, false, true,  false),
			new SoundData(Rogue.Sound.SpiderMove,    "actions/spiderMove",    1, false, true,  false),
			new SoundData(Rogue.Sound.WhelpMove,     "actions/whelpMove",     1, false, true,  false),
			new SoundData(Rogue.Sound.WolfMove,      "actions/wolfMove",      1, false, true,  false),
			new SoundData(Rogue.Sound.FireWurmMove,  "actions/fireWurmMove",  1, false, true,  false),
			new SoundData(Rogue.Sound.BearlingMove,  "actions/bearlingMove",  1, false, true,  false),
			new SoundData(Rogue.Sound.CaveCrabMove,  "actions/CaveCrabMove",  1, false, true,  false),
			new SoundData(Rogue.Sound.BigMouthMove,  "actions/BigMouthMove",  1, false, true,  false),
			new SoundData(Rogue.Sound.ShroomlingMove,"actions/ShroomlingMove",1, false, true,  false),
			new SoundData(Rogue.Sound.ChriMove,      "actions/chriMove",      2, false, true,  true),
			new SoundData(Rogue.Sound.BaltharMove,   "actions/baltharMove",   2, false, true,  true),
			new SoundData(Rogue.Sound.HumanMove,     "actions/humanMove",     3, false, true,  false),
			new SoundData(Rogue.Sound.LivingAirMove, "actions/livingAirMove", 1, false, true,  false),
			new SoundData(Rogue.Sound.LivingEarthMove, "actions/livingEarthMove", 1, false, true,  false),
			new SoundData(Rogue.Sound.LivingFireMove,  "actions/livingFireMove",  1, false, true,  false),
			new SoundData(Rogue.Sound.LivingWaterMove, "actions/livingWaterMove", 1, false, true,  false),
			new SoundData(Rogue.Sound.AirMove,         "actions/airMove",         2, false, true,  true),
			new SoundData(Rogue.Sound.BearMove,        "actions/bearMove",        2, false, true,  true),
			new SoundData(Rogue.Sound.DemonratMove,    "actions/demonratMove",    2, false, true,  true),
			new SoundData(Rogue.Sound.DrakeMove,       "actions/drakeMove",       2, false, true,  true),
			new SoundData(Rogue.Sound.EarthMove,       "actions/earthMove",       2, false, true,  true),
			new SoundData(Rogue.Sound.FireMove,        "actions/fireMove",        2, false, true,  true),
			new SoundData(Rogue.Sound.FloaterMove,     "actions/floaterMove",     2, false, true,  true),
			new SoundData(Rogue.Sound.GlutopodMove,    "actions/glutopodMove",    2, false, true,  true),
			new SoundData(Rogue.Sound.InfernalMove,    "actions/infernalMove",    2, false, true,  true),
			new SoundData(Rogue.Sound.LasherMove,      "actions/lasherMove",      2, false, true,  true),
			new SoundData(Rogue.Sound.MamalobMove,     "actions/mamalobMove",     2, false, true,  true),
			new SoundData(Rogue.Sound.TreemanMove,     "actions/treemanMove",     2, false, true,  true),
			new SoundData(Rogue.Sound.TrollMove,       "actions/trollMove",       2, false, true,  true),
			new SoundData(Rogue.Sound.WaterMove,       "actions/waterMove",       2, false, true,  true),
			new SoundData(Rogue.Sound.WraithMove,      "actions/wraithMove",      2, false, true,  true),
			new SoundData(Rogue.Sound.AbyssalClawMove, "actions/abyssalClawMove", 2, false, true,  true),
			new SoundData(Rogue.Sound.DancingWeaponMove, "actions/dancingWeaponMove", 2, false, true,  true),
			new SoundData(Rogue.Sound.SkaldirMove,       "actions/skaldirMove",       2, false, true,  true),
			new SoundData(Rogue.Sound.GurmurMove,        "actions/gurmurMove",        1, false, true,  false),

			new SoundData(Rogue.Sound.Gulp,     "actions/maleGulp",     "actions/femaleGulp", 1, true, false, false),
			new SoundData(Rogue.Sound.Drink,    "actions/maleDrink",    "actions/femaleDrink", 1, true, false, false),

			new SoundData(Rogue.Sound.SniffSnort, "effects/sniffSnort", 5, true, false, false),
			new SoundData(Rogue.Sound.Sneeze,     "effects/maleSneeze",     "effects/femaleSneeze", 1, true, false, false),
			new SoundData(Rogue.Sound.Cough,      "effects/maleCough",      "effects/femaleCough", 2, true, false, false),
			new SoundData(Rogue.Sound.Groan,      "effects/maleGroan",      "effects/femaleGroan", 3, true, false, false),
			new SoundData(Rogue.Sound.Gasp,       "effects/maleGasp",       "effects/femaleGasp", 4, true, false, false),
			new SoundData(Rogue.Sound.Laugh,      "effects/maleLaugh",      "effects/femaleLaugh", 5, true, false, false),
			new SoundData(Rogue.Sound.Sigh,       "actions/maleSigh",       "actions/femaleSigh", 1, true, false, false),

			new SoundData(Rogue.Sound.GainCurse,  "effects/gainCurse",      2, true, false, true),
			new SoundData(Rogue.Sound.Identify,   "effects/maleIdentify",   "effects/femaleIdentify", 2, true, false, true),
			new SoundData(Rogue.Sound.Horror,     "effects/maleHorror",     "effects/femaleHorror", 2, true, false, false),
			new SoundData(Rogue.Sound.Afraid,     "effects/maleFear",       "effects/femaleFear", 4, true, false, false),
			new SoundData(Rogue.Sound.Asleep,     "effects/asleep",         1, true, false, false),
			new SoundData(Rogue.Sound.Blinded,    "effects/blinded",        1, true, false, false),
			new SoundData(Rogue.Sound.Charmed,    "effects/charmed",        1, true, false, false),
			new SoundData(Rogue.Sound.Chilled,    "effects/chilled",        1, true, false, false),
			new SoundData(Rogue.Sound.Deafened,   "effects/deafened",       1, true, false, false),
			new SoundData(Rogue.Sound.Clearcast,  "effects/clearcast",      1, true, false, false),
			new SoundData(Rogue.Sound.Energised,  "effects/energised", 1, true, false, false),
			new SoundData(Rogue.Sound.Envious,    "effects/envious",      1, true, false, false),
			new SoundData(Rogue.Sound.Frenzied,   "effects/frenzied",     1, true, false, false),
			new SoundData(Rogue.Sound.Greedy,     "effects/greedy",       1, true, false, false),
			new SoundData(Rogue.Sound.Hastened,   "effects/hastened",     1, true, false, false),
			new SoundData(Rogue.Sound.Insightful, "effects/insightful",   1, true, false, false),
			new SoundData(Rogue.Sound.Invisible,  "effects/invisible",    1, true, false, false),
			new SoundData(Rogue.Sound.Levitated,  "effects/levitated",    1, true, false, false),
			new SoundData(Rogue.Sound.Lustful,    "effects/lustful",      1, true, false, false),
			new SoundData(Rogue.Sound.OnFire,     "effects/onFire",       1, true, false, false),
			new SoundData(Rogue.Sound.Paralysed,  "effects/maleScream",      "effects/femaleScream", 1, true, false, false),
			new SoundData(Rogue.Sound.Polymorphed,"effects/polymorphed",  1, true, false, false),
			new SoundData(Rogue.Sound.Reckless,   "effects/reckless",     1, true, false, false),
			new SoundData(Rogue.Sound.Shocked,    "effects/shocked",      1, true, false, false),
			new SoundData(Rogue.Sound.Silenced,   "effects/silenced",     1, true, false, false),
			new SoundData(Rogue.Sound.Slowed,     "effects/maleYawn",     "effects/femaleYawn", 1, true, false, false),
			new SoundData(Rogue.Sound.Stunned,    "effects/stunned",      1, true, false, false),
			new SoundData(Rogue.Sound.Vitalised,  "effects/vitalised",    1, true, false, false),
			new SoundData(Rogue.Sound.Revitalised,"effects/revitalised",  1, true, false, false),
			new SoundData(Rogue.Sound.Wounded,    "effects/wounded",      1, true, false, false),

			new SoundData(Rogue.Sound.SpellCastBlast,  "spells/spellCastBlast",  1, false, true, false),
			new SoundData(Rogue.Sound.SpellCastBuff1,  "spells/spellCastBuff1",  1, false, true, false),
			new SoundData(Rogue.Sound.SpellCastBuff2,  "spells/spellCastBuff2",  1, false, true, false),
			new SoundData(Rogue.Sound.SpellCastDispel, "spells/spellCastDispel", 1, false, true, false),
			new SoundData(Rogue.Sound.SpellCastEffect, "spells/spellCastEffect", 1, false, true, false),
			new SoundData(Rogue.Sound.SpellHitBlast1,  "spells/spellHitBlast1",  1, false, true, false),
			new SoundData(Rogue.Sound.SpellHitBlast2,  "spells/spellHitBlast2",  1, false, true, false),
			new SoundData(Rogue.Sound.SpellHitBlast3,  "spells/spellHitBlast3",  1, false, true, false),
			new SoundData(Rogue.Sound.SpellHitBuff1,   "spells/spellHitBuff1",   1, false, true, false),
			new SoundData(Rogue.Sound.SpellHitBuff2,   "spells/spellHitBuff2",   1, false, true, false),
			new SoundData(Rogue.Sound.SpellHitBurst,   "spells/spellHitBurst",   1, false, true, false),
			new SoundData(Rogue.Sound.SpellHitDispel,  "spells/spellHitDispel",  1, false, true, false),
			new SoundData(Rogue.Sound.SpellHitEffect,  "spells/spellHitEffect",  1, false, true, false),
			new SoundData(Rogue.Sound.SpellHitSwirl,   "spells/spellHitSwirl",   1, false, true, false),
			new SoundData(Rogue.Sound.SpellMiscast,    "spells/spellMiscast",    1, false, true, false),

			new SoundData(Rogue.Sound.ShowWindow, "interface/showWindow", 1, false, false, false),
			new SoundData(Rogue.Sound.HideWindow, "interface/hideWindow", 1, false, false, false),

			new SoundData(Rogue.Sound.LevelUpDing, "interface/levelUpDing", 1, false, false, false),
			new SoundData(Rogue.Sound.HeritageGained, "interface/heritageGained", 1, false, false, false),
			new SoundData(Rogue.Sound.StartGainAbility, "interface/startGainAbility", 1, false, false, false),
			new SoundData(Rogue.Sound.StopGainAbility, "interface/stopGainAbility", 1, false, false, false),
			new SoundData(Rogue.Sound.StartGainTalent, "interface/startGainTalent", 1, false, false, false),
			new SoundData(Rogue.Sound.StopGainTalent, "interface/stopGainTalent", 1, false, false, false),
			new SoundData(Rogue.Sound.TalentGained, "interface/talentGained", 1, false, false, false),

			new SoundData(Rogue.Sound.FpsVoiceCrazy, "voices/fpsVoiceCrazy", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceDefeat, "voices/fpsVoiceDefeat", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceDominating, "voices/fpsVoiceDominating", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceDoublekill, "voices/fpsVoiceDoublekill", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceFight, "voices/fpsVoiceFight", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceFrenzy, "voices/fpsVoiceFrenzy", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceFury, "voices/fpsVoiceFury", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceGameOver, "voices/fpsVoiceGameOver", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceHeadShot, "voices/fpsVoiceHeadShot", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceHumiliation, "voices/fpsVoiceHumiliation", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceKillingSpree, "voices/fpsVoiceKillingSpree", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceManiac, "voices/fpsVoiceManiac", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceRampage, "voices/fpsVoiceRampage", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceTriplekill, "voices/fpsVoiceTriplekill", 1, false, false, false),
			new SoundData(Rogue.Sound.FpsVoiceVictory, "voices/fpsVoiceVictory", 1, false, false, false),
		};

		/// <summary>
		/// Looked up by (int)music with no placeholder row, so entry order must match Rogue.Music
		/// numbering exactly.
		/// </summary>
		private static MusicData[] MUSICS = {
			new MusicData(Rogue.Music.LoginScreen, "loginScreen"),
			new MusicData(Rogue.Music.HeroScreen, "heroScreen"),
			new MusicData(Rogue.Music.GameScreen, "gameScreen"),
			new MusicData(Rogue.Music.MenuScreen, "menuScreen"),
			new MusicData(Rogue.Music.DeathScreen, "deathScreen"),
			new MusicData(Rogue.Music.CreditsScreen, "creditsScreen"),
			new MusicData(Rogue.Music.ActionMusic, "actionMusic"),
			new MusicData(Rogue.Music.AxBalthar, "actionMusicBalthar"),
			new MusicData(Rogue.Music.AxStealer, "actionMusicStealer"),
			new MusicData(Rogue.Music.AxSkaldir, "actionMusicSkaldir"),
			new MusicData(Rogue.Music.AxMarksman, "actionMusicMarksman"),
		};

		/// <summary>
		/// The track currently started through playMusic; Undefined means nothing is playing, and
		/// it keeps playMusic from restarting the same track.
		/// </summary>
		private static Music currentMusic = Music.Undefined;

		/// <summary>
		/// src supplies the voice gender and the position for the range test, and dst adds a second
		/// position that can also make the sound audible. With no src, a range-checked sound plays
		/// regardless of distance, and a gendered sound always uses the male clip.
		/// </summary>
		public static void playSound(Sound sound, Rogue.Logic.Creatures.Creature src = null, Rogue.Logic.Dungeons.Location dst = null) {
			if(sound == Sound.Undefined)
				return;
			
			int index = (int)sound;
			// A null src counts as not the player, so player-only sounds such as Search or Groan
			// play only when the player is passed as src.
			if(SOUNDS[index].playerOnly && src != Singletons.player)
				return;
			
			// Single-clip sounds keep lastPlayed at 0, so they always play variant 0.
			int clip = SOUNDS[index].lastPlayed;
			if(SOUNDS[index].clipCount > 1) {
				// Sequential rows advance before playing, so with 2 clips the first call moves 0
				// to 1 and plays clip 1, and the next moves 2 back to 0 and plays clip 0.
				if(SOUNDS[index].sequential) {
					SOUNDS[index].lastPlayed++;
					if(SOUNDS[index].lastPlayed >= SOUNDS[index].clipCount)
						SOUNDS[index].lastPlayed = 0;
				} else
					SOUNDS[index].lastPlayed = Jaldalin.Utils.RNG.random(SOUNDS[index].clipCount);
				// Random picks also go into lastPlayed, so the stored field stays the single
				// record of the chosen variant.
				clip = SOUNDS[index].lastPlayed;
			}

			// Audible when the row skips range checks, when the player is the source, or when
			// either the source or the target lies within NOTICE_RADIUS of the player. A monster
			// hitting the player is therefore heard through dst even if the monster itself is far
			// off.
			if(src != null) {
				if(!SOUNDS[(int)sound].rangeCheck || src == Singletons.player || isWithinHearRange(src) || isWithinHearRange(dst)) {
					Singletons.client.sequencer.playSound(SOUNDS[index].getAudioClip(clip, src.isFemale()));
				}
			} else
				Singletons.client.sequencer.playSound(SOUNDS[index].getAudioClip(clip));
		}

		/// <summary>
		/// Requests for Undefined or for the track already playing do nothing. Otherwise the
		/// running track is stopped before the new one starts, so at most one track is started
		/// through this class at a time.
		/// </summary>
		public static void playMusic(Music music) {
			if(music != Music.Undefined && music != currentMusic) {
				if(currentMusic != Music.Undefined)
					stopMusic();
				// The clip is fetched on the array element so MusicData can cache it for later
				// stopMusic calls.
				Singletons.client.sequencer.playMusic(MUSICS[(int)music].getAudioClip());
				currentMusic = music;
			}
		}

		/// <summary>
		/// The sequencer is given the same cached clip that playMusic started. currentMusic is
		/// reset even when nothing was playing, so calling this twice is harmless.
		/// </summary>
		public static void stopMusic() {
			if(currentMusic != Music.Undefined)
				Singletons.client.sequencer.stopMusic(MUSICS[(int)currentMusic].getAudioClip());

			currentMusic = Music.Undefined;
		}

		/// <summary>
		/// Picks a pickup sound from the item's runtime type, testing the types in the order
		/// listed. A null or unmatched item gives the generic LootItem. No source is passed, so
		/// these sounds are never range-checked.
		/// </summary>
		public static void playLootSound(Rogue.Logic.Items.Item item) {
			if(item != null) {
				if(item is Rogue.Logic.Items.Coin)
					playSound(Sound.LootCoins);
				else if (item is Rogue.Logic.Items.Arrow)
					playSound(Sound.LootArrow);
				else if (item is Rogue.Logic.Items.Ring)
					playSound(Sound.LootRing);
				else if (item is Rogue.Logic.Items.Amulet)
					playSound(Sound.LootAmulet);
				else if (item is Rogue.Logic.Items.Potion)
					playSound(Sound.LootPotion);
				else if (item is Rogue.Logic.Items.Scroll)
					playSound(Sound.LootScroll);
				else if (item is Rogue.Logic.Items.Tome)
					playSound(Sound.LootTome);
				else if (item is Rogue.Logic.Items.Wand)
					playSound(Sound.LootWand);
				else if (item is Rogue.Logic.Items.Tool) {
					// Tools whose name contains "Trap", compared case-sensitively, get the trap
					// sound, and all other tools get the generic one.
					if(item.getName().IndexOf("Trap") >= 0)
						playSound(Sound.LootTrap);
					else
						playSound(Sound.LootItem);
				} else
				   playSound(Sound.LootItem);
			} else
				playSound(Sound.LootItem);
		}

		/// <summary>
		/// Creatures for which isFriend(player) is true make no step sound at all. Polymorphed and
		/// shapeshifted forms override a non-player creature's own sound, while the player always
		/// goes to the final branch. Sounds are passed with the creature as source, so range and
		/// gender rules apply.
		/// </summary>
		public static void playMoveSound(Rogue.Logic.Creatures.Creature creature) {
			if(creature != null && !creature.isFriend(Singletons.player)) {
				// Any polymorphed creature other than the player sounds like a rat, whatever it
				// turned into.
				if(creature.isPolymorphed() && creature != Singletons.player)
					playSound(Sound.RatMove, creature);
				else if(creature.isShapeshifted() && creature != Singletons.player) {
					if(creature.isWolfForm())
						playSound(Sound.WolfMove, creature);
					else if(creature.isBearForm())
						playSound(Sound.BearMove, creature);
				} else {
					// Uses the creature's own move sound when it has one. Otherwise humanoids, and
					// a shapeshifted player, fall back to HumanMove, and anything else stays
					// silent.
					Sound sound = creature.getMoveSound();
					if(sound != Sound.Undefined)
						playSound(sound, creature);
					else if(creature.isHumanoid() || ((creature == Singletons.player) && creature.isShapeshifted()))
						playSound(Sound.HumanMove, creature);
				}
			}
		}

		/// <summary>
		/// Runs when a creature steps onto a tile and plays the matching trap, trigger or bridge
		/// effect. Nothing happens for a null creature. Each trap case first requires
		/// Actions.canSnare, so a trap that would not catch this creature stays silent.
		/// </summary>
		public static void playEntrySound(Rogue.Logic.Dungeons.Tile tile, Rogue.Logic.Creatures.Creature creature) {
			if(creature != null) {
				if(tile is Rogue.Logic.Dungeons.Trap) {
					switch(((Rogue.Logic.Dungeons.Trap)tile).getSubType()) {
						// Creatures that know the TRAP_MASTER talent do not set off the bear-trap
						// sound.
						case Rogue.Logic.Dungeons.Trap.BEAR_TRAP:
							if(Rogue.Logic.Actions.canSnare((Rogue.Logic.Dungeons.Trap)tile, creature) && !creature.isTalentKnown(Rogue.Logic.Knowledge.Talents.TRAP_MASTER))
								playSound(Sound.EnterBearTrap, creature);
							break;
						case Rogue.Logic.Dungeons.Trap.SPIKE_TRAP:
							if(Rogue.Logic.Actions.canSnare((Rogue.Logic.Dungeons.Trap)tile, creature))
								playSound(Sound.EnterSpikeTrap, creature);
							break;
						// Spider webs reuse the Groan row, which is player-only and gendered, so
						// only the player's own capture is heard, in the player's voice.
						case Rogue.Logic.Dungeons.Trap.SPIDER_WEB:
							if(Rogue.Logic.Actions.canSnare((Rogue.Logic.Dungeons.Trap)tile, creature))
								playSound(Sound.Groan, creature);
							break;
						case Rogue.Logic.Dungeons.Trap.SPIKED_PIT:
							if(Rogue.Logic.Actions.canSnare((Rogue.Logic.Dungeons.Trap)tile, creature))
								playSound(Sound.EnterSpikedPit, creature);
							break;
						case Rogue.Logic.Dungeons.Trap.WATER_PIT:
							if(Rogue.Logic.Actions.canSnare((Rogue.Logic.Dungeons.Trap)tile, creature))
								playSound(Sound.EnterWaterPit, creature);
							break;
						// Magic traps show a particle effect instead of a sound. It is hidden only
						// when the player enters with both TRAP_MASTER and a completed
						// ARCANE_GIMMICKRY heritage. The first matching damage kind, tested in the
						// order listed, picks the orb, with teleporting and generic magic checked
						// last.
						case Rogue.Logic.Dungeons.Trap.MAGIC_TRAP:
							if(Rogue.Logic.Actions.canSnare((Rogue.Logic.Dungeons.Trap)tile, creature) && (!((creature == Singletons.player) && creature.isTalentKnown(Rogue.Logic.Knowledge.Talents.TRAP_MASTER) && Achievements.isCompleted(Heritage.ARCANE_GIMMICKRY, false)))) {
								if(((Rogue.Logic.Dungeons.Trap)tile).getSnareDamage().isDisease())
									ParticleEffects.showSpellEffect(Rogue.Logic.Knowledge.Spells.VIRULENT_ORB, tile.getX(), tile.getY(), false);
								else if(((Rogue.Logic.Dungeons.Trap)tile).getSnareDamage().isPoison())
									ParticleEffects.showSpellEffect(Rogue.Logic.Knowledge.Spells.VENOMOUS_ORB, tile.getX(), tile.getY(), false);
								else if(((Rogue.Logic.Dungeons.Trap)tile).getSnareDamage().isFire())
									ParticleEffects.showSpellEffect(Rogue.Logic.Knowledge.Spells.FLAMING_ORB, tile.getX(), tile.getY(), false);
								else if(((Rogue.Logic.Dungeons.Trap)tile).getSnareDamage().isFrost())
									ParticleEffects.showSpellEffect(Rogue.Logic.Knowledge.Spells.FROZEN_ORB, tile.getX(), tile.getY(), false);
								else if(((Rogue.Logic.Dungeons.Trap)tile).getSnareDamage().isShock())
									ParticleEffects.showSpellEffect(Rogue.Logic.Knowledge.Spells.ELECTRIC_ORB, tile.getX(), tile.getY(), false);
								else if(((Rogue.Logic.Dungeons.Trap)tile).getSnareDamage().teleports())
									ParticleEffects.showSpellEffect(Rogue.Logic.Knowledge.Spells.PLANE_SHIFT, tile.getX(), tile.getY(), false);
								else if(((Rogue.Logic.Dungeons.Trap)tile).getSnareDamage().isMagical())
									ParticleEffects.showSpellEffect(Rogue.Logic.Knowledge.Spells.RELEASE_SOUL, tile.getX(), tile.getY(), false);
							}
							break;
						default:
							break;
					}
				} else if(tile is Rogue.Logic.Dungeons.Trigger) {
					if((!creature.isLevitated()) && tile.getSubType() == Rogue.Logic.Dungeons.Trigger.ALARM_TRIGGER)
						playSound(Sound.AlarmTrigger);
				} else if(tile is Rogue.Logic.Dungeons.Bridge) {
					if(!creature.isLevitated())
						playSound(Sound.StepOnWood, creature);
				}
			}
		}

		/// <summary>
		/// True while the player has the BLOODY_CLUB legendary effect, or after the STEALER_SPAWNED
		/// event has fired and before STEALER_KILLED has. It switches the victory, defeat and kill
		/// sounds to the announcer voices.
		/// </summary>
		public static bool isBloodyClub() {
			if(Singletons.player.hasLegendaryEffect(Rogue.Logic.Items.Weapon.BLOODY_CLUB) ||
			   (Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.STEALER_SPAWNED) &&
				!Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.STEALER_KILLED)))
				return true;
			return false;
		}

		/// <summary>
		/// The announcer line replaces the usual stairs sound only while isBloodyClub holds;
		/// playDefeatSound below follows the same rule.
		/// </summary>
		public static void playVictorySound() {
			if(isBloodyClub())
				playSound(Sound.FpsVoiceVictory);
			else
				playSound(Sound.UseStairs);
		}

		public static void playDefeatSound() {
			if(isBloodyClub())
				playSound(Sound.FpsVoiceDefeat);
			else
				playSound(Sound.UseStairs);
		}

		/// <summary>
		/// Plays nothing unless isBloodyClub holds and killCount is above 0. The checks run in
		/// priority order: multi-kill count, then spree length, then head shot, then a random
		/// taunt. For example, killCount 2 gives Doublekill whatever the spree, and killCount 1
		/// with killSpree 2 gives Frenzy.
		/// </summary>
		public static void playKillCountSound() {
			if(isBloodyClub()) {
				if(Rogue.Logic.GameLogic.killCount > 0) {
					if(Rogue.Logic.GameLogic.killCount >= 4)
						playSound(Sound.FpsVoiceRampage);
					else if(Rogue.Logic.GameLogic.killCount == 3)
						playSound(Sound.FpsVoiceTriplekill);
					else if(Rogue.Logic.GameLogic.killCount == 2)
						playSound(Sound.FpsVoiceDoublekill);
					else if(Rogue.Logic.GameLogic.killSpree >= 3)
						playSound(Sound.FpsVoiceKillingSpree);
					else if(Rogue.Logic.GameLogic.killSpree == 2)
						playSound(Sound.FpsVoiceFrenzy);
					else if(Rogue.Logic.GameLogic.killSpree == 1)
						playSound(Sound.FpsVoiceFury);
					else if(Rogue.Logic.GameLogic.headShot)
						playSound(Sound.FpsVoiceHeadShot);
					else {
						// Reached only with killCount 1, killSpree 0 and no head shot. A D6 gives
						// Crazy on 1, Maniac on 2, Dominating on 3 or 4, and Humiliation on 5 or
						// 6, and any other result plays nothing.
						switch(Rogue.Logic.Dice.roll("D6")) {
							case 1:
								playSound(Sound.FpsVoiceCrazy);
								break;
							case 2:
								playSound(Sound.FpsVoiceManiac);
								break;
							case 3:
							case 4:
								playSound(Sound.FpsVoiceDominating);
								break;
							case 5:
							case 6:
								playSound(Sound.FpsVoiceHumiliation);
								break;
							default:
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// The four default interface sounds bypass the SOUNDS table, so no player-only, gender or
		/// range rule applies to them.
		/// </summary>
		public static void playDefaultClickSound() {
			Singletons.client.sequencer.playSound(Jaldalin.Gfx.AnimObject.CLICK_SOUND);
		}

		public static void playDefaultCheckSound() {
			Singletons.client.sequencer.playSound(Jaldalin.Gfx.AnimObject.CHECK_SOUND);
		}

		public static void playDefaultFocusSound() {
			Singletons.client.sequencer.playSound(Jaldalin.Gfx.AnimObject.FOCUS_SOUND);
		}

		public static void playDefaultTypeSound() {
			Singletons.client.sequencer.playSound(Jaldalin.Gfx.AnimObject.TYPE_SOUND);
		}

		/// <summary>
		/// Uses a square test instead of a circle: both the X and Y distances must be at most
		/// NOTICE_RADIUS. A creature 8 tiles east and 8 tiles north is heard, while one 9 tiles
		/// east is not. A null creature or missing player returns false.
		/// </summary>
		public static bool isWithinHearRange(Rogue.Logic.Creatures.Creature creature) {
			if(creature != null && Singletons.player != null) {
				int distX = System.Math.Abs(creature.getX() - Singletons.player.getX());
				int distY = System.Math.Abs(creature.getY() - Singletons.player.getY());
				if(distX <= NOTICE_RADIUS && distY <= NOTICE_RADIUS)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Same square test for a bare map position, used for a sound's target; a null location or
		/// missing player returns false.
		/// </summary>
		public static bool isWithinHearRange(Rogue.Logic.Dungeons.Location location) {
			if(location != null && Singletons.player != null) {
				int distX = System.Math.Abs(location.x - Singletons.player.getX());
				int distY = System.Math.Abs(location.y - Singletons.player.getY());
				if(distX <= NOTICE_RADIUS && distY <= NOTICE_RADIUS)
					return true;
			}
			return false;
		}

	}
}

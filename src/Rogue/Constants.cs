namespace Rogue {
	//=================
	// Constants
	//=================
	// Spell ids as ParticleEffects.showSpellEffect matches them. Each spell is one bit of a long,
	// and the bit index is the spell's place in the spell list, as the literal ids in
	// showSpellEffect show (for example 2199023255552L is bit 41).
	//
	public static class Constants {
		public const long SPELL_AMNESIA         = 1L << 0;
		public const long SPELL_POISON          = 1L << 1;
		public const long SPELL_CURE            = 1L << 2;
		public const long SPELL_BLESS           = 1L << 3;
		public const long SPELL_EMPOWER         = 1L << 4;
		public const long SPELL_NATURE_HEALING  = 1L << 5;
		public const long SPELL_DEATH_TOUCH     = 1L << 6;
		public const long SPELL_CLEAVE          = 1L << 7;
		public const long SPELL_TT_LIST_MARK    = 1L << 8;
		public const long SPELL_SMITE_UNDEAD    = 1L << 9;
		public const long SPELL_BLIZZARD        = 1L << 10;
		public const long SPELL_SPARK           = 1L << 11;
		public const long SPELL_AQUA_BLAST      = 1L << 12;
		public const long SPELL_FIREBALL        = 1L << 13;
		public const long SPELL_FROST_RAY       = 1L << 14;
		public const long SPELL_OPPRESSION      = 1L << 15;
		public const long SPELL_HELLFROST       = 1L << 16;
		public const long SPELL_RAGE            = 1L << 17;
		public const long SPELL_BANISHMENT      = 1L << 18;
		public const long SPELL_OOZE_TOUCH      = 1L << 19;
		public const long SPELL_BLOOD_RAY       = 1L << 20;
		public const long SPELL_BLOOD_CURSE     = 1L << 21;
		public const long SPELL_MIND_FOCUS      = 1L << 22;
		public const long SPELL_VAMPIRIC_BLAST  = 1L << 23;
		public const long SPELL_REVITALIZE      = 1L << 24;
		public const long SPELL_ARCANE_RUNE     = 1L << 25;
		public const long SPELL_FORCE_BLAST     = 1L << 26;
		public const long SPELL_BEAM_OF_PAIN    = 1L << 27;
		public const long SPELL_POISON_RAY      = 1L << 28;
		public const long SPELL_RAGING_DISEASE  = 1L << 29;
		public const long SPELL_RESURRECT       = 1L << 30;
		public const long SPELL_SEEPING_RAGE    = 1L << 31;
		public const long SPELL_SMITE_DEMON     = 1L << 32;
		public const long SPELL_LEECH_BLAST     = 1L << 33;
		public const long SPELL_BLAST_OF_PURITY = 1L << 34;
		public const long SPELL_WEAK_VIEW       = 1L << 35;
		public const long SPELL_CALL_TO_ARMS    = 1L << 36;
		public const long SPELL_FLAME_RAY       = 1L << 37;
		public const long SPELL_SERPENTS_TONGUE = 1L << 38;
		public const long SPELL_SUCTION         = 1L << 39;
		public const long SPELL_FUMES           = 1L << 40;
		public const long SPELL_DARK_ORB        = 1L << 45;
		public const long SPELL_NIGHTFIRE       = 1L << 52;
		public const long SPELL_DARKNESS        = 1L << 53;
		public const long SPELL_HELLFIRE        = 1L << 54;
		public const long SPELL_HOLY_ORB        = 1L << 55;
		public const long SPELL_CALL_LIGHTNING  = 1L << 56;
		public const long SPELL_MASS_CONFUSION  = 1L << 57;
		public const long SPELL_PURGE           = 1L << 58;
		public const long SPELL_MAGIC_PURGE     = 1L << 59;
	}
}

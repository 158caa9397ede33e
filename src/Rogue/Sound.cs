/*
 * Enumerates every sound effect as consecutive integers from Undefined (0), so a
 * default-initialised Sound is Undefined and inserting a member renumbers all later ones.
 */
namespace Rogue {

	//=================
	// Sounds
	//=================
	// Lists all sound effects used in the game.

	public enum Sound
	{
		Undefined,
		CantUse,
		BreakGlass,BreakSolid,BreakWood,
		KickFail,StepOnWood,
		LoseHealth,
		Search,
		SwapWeapons,
		LightTorch,DouseTorch,

		/// <summary>
		/// Blank lines only group related sounds; numbering runs on unbroken, so TryOpen is 12.
		/// </summary>
		TryOpen,
		OpenDoor,CloseDoor,
		OpenGate,CloseGate,
		DigWall,
		DropBoulder,PushBoulder,MoveBoulder,

		AlarmTrigger,OrderFriends,ChargeAt,
		PickLockFailure,PickLockSuccess,
		EnterBearTrap,EnterSpikeTrap,EnterSpikedPit,EnterWaterPit,
		DisarmBearTrap,DisarmSpikeTrap,DisarmMagicTrap,
		BearTrapDisarmed,SpikeTrapDisarmed,MagicTrapDisarmed,
		RestFailure,RestSuccess,
		UseStairs,
		SpawnSpider,SpawnUndead,SpawnTreeman,
		TriggerDemonrat,
		InstantKill,
		UseShrooms, FailShrooms,

		/// <summary>
		/// DropItem is 46, directly after FailShrooms (45).
		/// </summary>
		DropItem,BreakItem,EquipItem,DisarmItem,

		LootArrow,LootRing,LootAmulet,LootPotion,LootScroll,LootTome,LootWand,
		LootTrap,LootItem,LootCoins,

		UseCoins,FlipCoin,

		RearmWeapon,
		MeleeHit,MeleeMiss,MeleeBlock,MeleeParry,
		RangedHit,RangedMiss,ArrowLands,
		ThrownHit,ThrownMiss,ThrownBreak,
		GunTrigger,

		Equalizer,

		/// <summary>
		/// The 39 creature movement sounds run from BatMove (75) to GurmurMove (113).
		/// </summary>
		BatMove,DogMove,RatMove,SnailMove,SnakeMove,SpiderMove,WhelpMove,
		WolfMove,FireWurmMove,BearlingMove,CaveCrabMove,BigMouthMove,
		ShroomlingMove,ChriMove,BaltharMove,HumanMove,LivingAirMove,
		LivingEarthMove,LivingFireMove,LivingWaterMove,AirMove,BearMove,
		DemonratMove,DrakeMove,EarthMove,FireMove,FloaterMove,
		GlutopodMove,InfernalMove,LasherMove,MamalobMove,TreemanMove,
		TrollMove,WaterMove,WraithMove,AbyssalClawMove, DancingWeaponMove,
		SkaldirMove,GurmurMove,

		Gulp,Drink,SniffSnort,Sneeze,Cough,Groan,Gasp,Laugh,Sigh,
		GainCurse,Identify,Horror,
		/// <summary>
		/// These status sounds run from Afraid (126) to Wounded (152).
		/// </summary>
		Afraid,Asleep,Blinded,Charmed,Chilled,Deafened,Clearcast,Energised,
		Envious,Frenzied,Greedy,Hastened,Insightful,Invisible,Levitated,Lustful,
		OnFire,Paralysed,Polymorphed,Reckless,Shocked,Silenced,Slowed,Stunned,
		Vitalised,Revitalised,Wounded,

		SpellCastBlast,SpellCastBuff1,SpellCastBuff2,SpellCastDispel,
		SpellCastEffect,

		/// <summary>
		/// The nine spell hit sounds span SpellHitBlast1 (158) to SpellHitSwirl (166).
		/// </summary>
		SpellHitBlast1,SpellHitBlast2,SpellHitBlast3,SpellHitBuff1,
		SpellHitBuff2,SpellHitBurst,SpellHitDispel,SpellHitEffect,
		SpellHitSwirl,
		SpellMiscast,

		ShowWindow, HideWindow,
		LevelUpDing,HeritageGained,
		StartGainAbility,StopGainAbility, StartGainTalent,StopGainTalent,
		TalentGained,


		/// <summary>
		/// The fifteen FpsVoice sounds take the last values, 177 to 191.
		/// </summary>
		FpsVoiceCrazy,
		FpsVoiceDefeat,
		FpsVoiceDominating,
		FpsVoiceDoublekill,
		FpsVoiceFight,
		FpsVoiceFrenzy,
		FpsVoiceFury,
		FpsVoiceGameOver,
		FpsVoiceHeadShot,
		FpsVoiceHumiliation,
		FpsVoiceKillingSpree,
		FpsVoiceManiac,
		FpsVoiceRampage,
		FpsVoiceTriplekill,
		/// <summary>
		/// FpsVoiceVictory is last, so the enum holds 192 members.
		/// </summary>
		FpsVoiceVictory
	}

}

namespace Rogue.Logic
{
    using System ;
    using Rogue.Logic.Creatures ;
    using Rogue.Logic.Items ;

    /// <summary>A custom event class to describe an event linked to creatures.<para /></summary>
    public class CreatureEvent
    {
        /// <summary>Used with the id field, stands for "undefined."<para /></summary>
        public const int UNDEFINED = 0 ;

        /// <summary>Used with the id field, stands for "turn finished."<para /></summary>
        public const int TURN_FINISHED = 1 ;

        /// <summary>Used with the id field, stands for "creature health modified."<para /></summary>
        public const int HEALTH_MODIFIED = 2 ;

        /// <summary>Used with the id field, stands for "creature energy modified."<para /></summary>
        public const int ENERGY_MODIFIED = 3 ;

        /// <summary>Used with the id field, stands for "creature hunger modified."<para /></summary>
        public const int HUNGER_MODIFIED = 4 ;

        /// <summary>Used with the id field, stands for "creature thirst modified."<para /></summary>
        public const int THIRST_MODIFIED = 5 ;

        /// <summary>Used with the id field, stands for "creature strength modified."<para /></summary>
        public const int STRENGTH_MODIFIED = 6 ;

        /// <summary>Used with the id field, stands for "creature agility modified."<para /></summary>
        public const int AGILITY_MODIFIED = 7 ;

        /// <summary>Used with the id field, stands for "creature stamina modified."<para /></summary>
        public const int STAMINA_MODIFIED = 8 ;

        /// <summary>Used with the id field, stands for "creature charisma modified."<para /></summary>
        public const int CHARISMA_MODIFIED = 9 ;

        /// <summary>Used with the id field, stands for "creature physical resistance modified."<para /></summary>
        public const int PHYSICAL_MODIFIED = 10 ;

        /// <summary>Used with the id field, stands for "creature fire resistance modified."<para /></summary>
        public const int FIRE_MODIFIED = 11 ;

        /// <summary>Used with the id field, stands for "creature frost resistance modified."<para /></summary>
        public const int FROST_MODIFIED = 12 ;

        /// <summary>Used with the id field, stands for "creature shock resistance modified."<para /></summary>
        public const int SHOCK_MODIFIED = 13 ;

        /// <summary>Used with the id field, stands for "creature poison resistance modified."<para /></summary>
        public const int POISON_MODIFIED = 14 ;

        /// <summary>Used with the id field, stands for "creature disease resistance modified."<para /></summary>
        public const int DISEASE_MODIFIED = 15 ;

        /// <summary>Used with the id field, stands for "creature experience gained."<para /></summary>
        public const int EXPERIENCE_GAINED = 16 ;

        /// <summary>Used with the id field, stands for "creature level gained."<para /></summary>
        public const int LEVEL_GAINED = 17 ;

        /// <summary>Used with the id field, stands for "creature equipment changed."<para /></summary>
        public const int EQUIPMENT_CHANGED = 18 ;

        /// <summary>Used with the id field, stands for "creature effects changed."<para /></summary>
        public const int EFFECTS_CHANGED = 19 ;

        /// <summary>Used with the id field, stands for "creature location changed."<para /></summary>
        public const int LOCATION_CHANGED = 20 ;

        /// <summary>Used with the id field, stands for "creature visibility changed."<para /></summary>
        public const int VISIBILITY_CHANGED = 21 ;

        /// <summary>Used with the id field, stands for "creature ability gained."<para /></summary>
        public const int ABILITY_GAINED = 22 ;

        /// <summary>Used with the id field, stands for "creature talent learned."<para /></summary>
        public const int TALENT_LEARNED = 23 ;

        /// <summary>Used with the id field, stands for "creature talent forgotten."<para /></summary>
        public const int TALENT_FORGOTTEN = 24 ;

        /// <summary>Used with the id field, stands for "creature spell learned."<para /></summary>
        public const int SPELL_LEARNED = 25 ;

        /// <summary>Used with the id field, stands for "creature spell forgotten."<para /></summary>
        public const int SPELL_FORGOTTEN = 26 ;

        /// <summary>Used with the id field, stands for "creature friends gained."<para /></summary>
        public const int FRIEND_GAINED = 27 ;

        /// <summary>Used with the id field, stands for "creature friends lost."<para /></summary>
        public const int FRIEND_LOST = 28 ;

        /// <summary>Used with the id field, stands for "creature status changed."<para /></summary>
        public const int STATUS_CHANGED = 29 ;

        /// <summary>Used with the id field, stands for "creature town entered."<para /></summary>
        public const int TOWN_ENTERED = 30 ;

        /// <summary>Used with the id field, stands for "creature town exited."<para /></summary>
        public const int TOWN_EXITED = 31 ;

        /// <summary>Used with the id field, stands for "creature hotkey changed."<para /></summary>
        public const int HOTKEY_CHANGED = 32 ;

        /// <summary>Used with the id field, stands for "creature shape changed."<para /></summary>
        public const int SHAPE_CHANGED = 33 ;

        /// <summary>The array of creature event names.<para /></summary>
        private static readonly string [] EVENTS =
        {
            "UNDEFINED" ,
            "TURN_FINISHED" ,
            "HEALTH_MODIFIED" ,
            "ENERGY_MODIFIED" ,
            "HUNGER_MODIFIED" ,
            "THIRST_MODIFIED" ,
            "STRENGTH_MODIFIED" ,
            "AGILITY_MODIFIED" ,
            "STAMINA_MODIFIED" ,
            "CHARISMA_MODIFIED" ,
            "PHYSICAL_MODIFIED" ,
            "FIRE_MODIFIED" ,
            "FROST_MODIFIED" ,
            "SHOCK_MODIFIED" ,
            "POISON_MODIFIED" ,
            "DISEASE_MODIFIED" ,
            "EXPERIENCE_GAINED" ,
            "LEVEL_GAINED" ,
            "EQUIPMENT_CHANGED" ,
            "EFFECTS_CHANGED" ,
            "LOCATION_CHANGED" ,
            "VISIBILITY_CHANGED" ,
            "ABILITY_GAINED" ,
            "TALENT_LEARNED" ,
            "TALENT_FORGOTTEN" ,
            "SPELL_LEARNED" ,
            "SPELL_FORGOTTEN" ,
            "FRIEND_GAINED" ,
            "FRIEND_LOST" ,
            "STATUS_CHANGED" ,
            "TOWN_ENTERED" ,
            "TOWN_EXITED" ,
            "HOTKEY_CHANGED" ,
            "SHAPE_CHANGED"
        } ;

        /// <summary>The identifier of the creature event.<para /></summary>
        private int id ;

        /// <summary>The previous value of the aspect on which the event occurred.<para /></summary>
        private long oldValue ;

        /// <summary>The source creature on which this event occurred.<para /></summary>
        private Creature source ;

        /// <summary>The creature event constructor which initializes the required components common to all or most creature events.<para /></summary>
        /// <param name="id">An integer identifier.<para /></param>
        /// <param name="source">The source creature.<para /></param>
        /// <param name="oldValue">The previous value of the aspect that changed.<para /></param>
        public CreatureEvent ( int id , Creature source , long oldValue )
        {
            // The id is stored without a range check. ToString indexes EVENTS with it, so only
            // values from 0 to 33 can be printed.
            this.id = id ;
            this.source = source ;
            this.oldValue = oldValue ;
        }

        /// <summary>Overrides ToString() in the Object class.<para /></summary>
        public override string ToString ()
        {
            // An id outside the bounds of EVENTS makes this indexing throw
            // IndexOutOfRangeException. The trailing newline is part of the returned string.
            return ( "CreatureEvent (id=" + EVENTS [ id ] + ", source=" + source + ", oldValue=" + oldValue + ")\n" ) ;
        }

        /// <summary>Returns the integer identifier of this event.<para /></summary>
        public int getID ()
        {
            // Compare the result with the constants above. The values run from 0 to 33 with no
            // gaps, so each one is also its index into EVENTS.
            return ( id ) ;
        }

        /// <summary>Returns the source creature.<para /></summary>
        public Creature getSource ()
        {
            return ( source ) ;
        }

        /// <summary>Returns the old value of the modified aspect.<para /></summary>
        public long getOldValue ()
        {
            // This is stored as a long, so any narrower stat value fits without loss. How it
            // should be read depends on the id.
            return ( oldValue ) ;
        }
    }

    /// <summary>A custom event class to describe an event linked to equipment.<para /></summary>
    public class EquipmentEvent
    {
        /// <summary>Used with the id field, stands for "undefined."<para /></summary>
        public const int UNDEFINED = 0 ;

        /// <summary>Used with the id field, stands for "item equipped."<para /></summary>
        public const int ITEM_EQUIPPED = 1 ;

        /// <summary>Used with the id field, stands for "item unequipped."<para /></summary>
        public const int ITEM_UNEQUIPPED = 2 ;

        /// <summary>Used with the id field, stands for "item set swapped."<para /></summary>
        public const int ITEM_SET_SWAPPED = 3 ;

        /// <summary>Used with the id field, stands for "weapons swapped."<para /></summary>
        public const int WEAPONS_SWAPPED = 4 ;

        /// <summary>Used with the id field, stands for "rings swapped."<para /></summary>
        public const int RINGS_SWAPPED = 5 ;

        /// <summary>The array of equipment event names.<para /></summary>
        private static readonly string [] EVENTS =
        {
            "UNDEFINED" ,
            "ITEM_EQUIPPED" ,
            "ITEM_UNEQUIPPED" ,
            "ITEM_SET_SWAPPED" ,
            "WEAPONS_SWAPPED" ,
            "RINGS_SWAPPED"
        } ;

        /// <summary>The identifier of the equipment event.<para /></summary>
        private int id ;

        /// <summary>The equipment slot on which the event occurred.<para /></summary>
        private EquipmentSlot slot ;

        /// <summary>The item on which this event occurred.<para /></summary>
        private Item item ;

        /// <summary>The creature responsible for the equipment event.<para /></summary>
        private Creature source ;

        /// <summary>The equipment event constructor which initializes the required components common to all or most equipment events.<para /></summary>
        /// <param name="id">An integer identifier.<para /></param>
        /// <param name="slot">The equipment slot.<para /></param>
        /// <param name="item">The item.<para /></param>
        /// <param name="source">The source creature.<para /></param>
        public EquipmentEvent ( int id , EquipmentSlot slot , Item item , Creature source )
        {
            // The id, slot, item and source are stored as given. A null item or source is printed
            // as an empty string in ToString.
            this.id = id ;
            this.slot = slot ;
            this.item = item ;
            this.source = source ;
        }

        /// <summary>Overrides ToString() in the Object class.<para /></summary>
        public override string ToString ()
        {
            // EVENTS must stay in the same order as the id constants 0 to 5, because ToString
            // looks up the name by position. Any other id throws IndexOutOfRangeException.
            return ( "EquipmentEvent (id=" + EVENTS [ id ] + ", slot=" + slot + ", item=" + item + ", source=" + source + ")\n" ) ;
        }

        /// <summary>Returns the integer identifier of this event.<para /></summary>
        public int getID ()
        {
            // Compare the result with the constants ITEM_EQUIPPED to RINGS_SWAPPED, which run from
            // 1 to 5.
            return ( id ) ;
        }

        /// <summary>Returns the equipment slot.<para /></summary>
        public EquipmentSlot getSlot ()
        {
            return ( slot ) ;
        }

        /// <summary>Returns the item.<para /></summary>
        public Item getItem ()
        {
            return ( item ) ;
        }

        /// <summary>Returns the source creature.<para /></summary>
        public Creature getSource ()
        {
            return ( source ) ;
        }
    }
}

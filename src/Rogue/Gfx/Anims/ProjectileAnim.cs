using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Gfx.Anims
{
    /// <summary>
    /// Flies an arrow, a thrown item or a spell from its source to the target tile and resolves
    /// the hit when it lands. Arrows and items fly as their item image, spells, amulets, scrolls
    /// and wands as a missile prefab. Like MovementAnim, it returns WaitForAnim while flying and
    /// hands the turn back when it lands; unseen shots resolve at once with FinishAction.
    /// </summary>
    public class ProjectileAnim : AnimObject, AnimListener
    {
        /// <summary>
        /// The event ID that the mutator sends when its last mutation finishes.
        /// </summary>
        private const int ANIM_ENDED = 4;

        private ProjectileType type;
        private Creature source;
        private Item item;
        private long spell;
        private long talent;
        private int result;
        private int toHit;
        private bool enlarged;
        private int targetX;
        private int targetY;
        private ItemAnim itemAnim;
        private PrefabAnim missileAnim;
        private Mutator mover;

        public ProjectileAnim(string name, int x, int y, AnimObject.Align align)
            : base(name)
        {
            setBounds(x, y, 0, 0, align);

            itemAnim = new ItemAnim("ItemAnim", 0, 0, AnimObject.Align.Center);
            itemAnim.setVisible(false);
            addChild(itemAnim);

            missileAnim = new PrefabAnim("MissileAnim", null, 0, 0, AnimObject.Align.Center);
            addChild(missileAnim);

            mover = new Mutator(this);
            addAnimListener(this);
            setVisible(false);
        }

        public ActionState shootArrowAt(Creature source, Arrow arrow, int x, int y, int result, long talent)
        {
            this.item = arrow;
            this.talent = talent;
            return fly(ProjectileType.Arrow, source, x, y, result);
        }

        public ActionState throwItemAt(Creature source, Item item, int x, int y, int result, long talent)
        {
            this.item = item;
            this.talent = talent;
            return fly(ProjectileType.Item, source, x, y, result);
        }

        /// <summary>
        /// enlarged tells whether the caster is under the enlarge-orb effect; it picks the large
        /// missile and is handed to the spell handlers through Spells.enlarged.
        /// </summary>
        public ActionState castSpellAt(Creature source, long spell, int x, int y, int result, int toHit, bool enlarged)
        {
            this.item = null;
            this.spell = spell;
            this.toHit = toHit;
            this.enlarged = enlarged;
            return fly(ProjectileType.Spell, source, x, y, result);
        }

        public ActionState castSpellAt(Creature source, Amulet amulet, int x, int y, int result)
        {
            this.item = amulet;
            this.enlarged = false;
            return fly(ProjectileType.Amulet, source, x, y, result);
        }

        public ActionState castSpellAt(Creature source, Scroll scroll, int x, int y, int result)
        {
            this.item = scroll;
            this.enlarged = false;
            return fly(ProjectileType.Scroll, source, x, y, result);
        }

        public ActionState castSpellAt(Creature source, Wand wand, int x, int y, int result)
        {
            this.item = wand;
            this.enlarged = false;
            return fly(ProjectileType.Wand, source, x, y, result);
        }

        /// <summary>
        /// Starts the flight when the player can see the source or the target; otherwise, or with
        /// anims skipped, the hit is resolved at once and the caller ends the action.
        /// </summary>
        private ActionState fly(ProjectileType type, Creature source, int x, int y, int result)
        {
            this.type = type;
            this.source = source;
            this.result = result;
            targetX = x;
            targetY = y;

            if (!GameLogic.skipAnim &&
                (AI.canSee(Singletons.player, source, false) || AI.canSee(Singletons.player, x, y, false)))
            {
                if (type == ProjectileType.Arrow || type == ProjectileType.Item)
                {
                    itemAnim.setItem(item);
                    itemAnim.setVisible(true);
                }
                else
                {
                    missileAnim.setPrefab(Singletons.client.instantiate(ParticleEffects.getPrefab(PrefabColor.Magic, PrefabEffect.Missile,
                        enlarged ? Variation.Enlarged : Variation.Default)), 0, 0);
                }

                // 40 ms per tile along the longer axis, halved with faster anims; e.g. a shot
                // over 5 tiles takes 200 ms, or 100 ms.
                int dist = System.Math.Max(System.Math.Abs(x - source.getX()), System.Math.Abs(y - source.getY()));
                int time = 40 * System.Math.Max(dist, 1);
                if (KeyConfig.isFasterAnims())
                {
                    time /= 2;
                }

                int sourceX = Singletons.areaAnim.getPixelPositionX(source.getX());
                int sourceY = Singletons.areaAnim.getPixelPositionY(source.getY());
                int stopX = Singletons.areaAnim.getPixelPositionX(x);
                int stopY = Singletons.areaAnim.getPixelPositionY(y);
                mover.stop();
                mover.clearMutations();
                mover.addMutation(new Mutation(time, new Position(sourceX, sourceY), new Position(stopX, stopY), Mutation.Movement.Linear));
                setPosition(sourceX, sourceY);

                mover.start();
                setVisible(true);

                return ActionState.WaitForAnim;
            }
            else
            {
                handleHit();
                return ActionState.FinishAction;
            }
        }

        /// <summary>
        /// Applies the landed projectile through the game's own hit handlers, which also print
        /// the logs and show the hit effects.
        /// </summary>
        private void handleHit()
        {
            switch (type)
            {
                case ProjectileType.Arrow:
                    Actions.handleRangedHit(source, (Arrow)item, result, targetX, targetY, talent, true);
                    break;

                case ProjectileType.Item:
                    Actions.handleThrownHit(source, item, result, targetX, targetY, talent);
                    break;

                case ProjectileType.Spell:
                    Spells.enlarged = enlarged;
                    Spells.handleSpellHit(source, spell, result, toHit, targetX, targetY, true);
                    Spells.enlarged = false;
                    break;

                case ProjectileType.Amulet:
                    Amulets.handleAmuletHit(source, (Amulet)item, targetX, targetY);
                    break;

                case ProjectileType.Scroll:
                    Scrolls.handleScrollHit(source, (Scroll)item, targetX, targetY);
                    break;

                case ProjectileType.Wand:
                    Wands.handleWandHit(source, (Wand)item, targetX, targetY);
                    break;
            }
        }

        /// <summary>
        /// True while another projectile of the same pool is still in the air, as in a multi shot
        /// volley; the turn then waits for the last one to land.
        /// </summary>
        private bool isOtherProjectileFlying()
        {
            if (getParent() != null)
            {
                System.Collections.Generic.List<AnimObject> anims = getParent().listChildren();
                for (int i = 0; i < anims.Count; i++)
                {
                    if (anims[i] != this && anims[i] is ProjectileAnim && anims[i].isVisible())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void handleAnimEvent(AnimEvent e)
        {
            // Only the end event of this component's own mutator counts.
            if (e.getID() == ANIM_ENDED && e.getMutator() == mover)
            {
                itemAnim.setVisible(false);
                missileAnim.setPrefab(null, 0, 0);
                setVisible(false);

                handleHit();

                if (!isOtherProjectileFlying())
                {
                    if (source == Singletons.player)
                    {
                        GameLogic.skipTurn();
                    }
                    else
                    {
                        GameLogic.handleAnimEnded(source);
                    }
                }
            }
        }
    }
}

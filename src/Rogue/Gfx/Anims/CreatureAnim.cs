/*
 * Paints a creature's sprite by layering textures on its canvas, driven by a dirty flag.
 * setCreature, setAnimScale, repaint and some creature events only set redraw. The next update()
 * then rebuilds the image once: it picks the creature to depict, blits layers by kind, adds a
 * health bar, and sets scale, opacity and position. Humanoids are built from body, head, equipment
 * and extra textures. Per-race helper methods supply the base indices, and hair and cloak tints go
 * through a shared color material. Location and visibility events are applied directly without a
 * redraw.
 */
using System;

using UnityEngine;

using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;

using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;

namespace Rogue.Gfx.Anims
{
    public class CreatureAnim : SpriteAnim, CreatureListener
    {
        // CLASS DATA MEMBERS

        public const int WIDTH = 204;
        public const int HEIGHT = 256;

        /// <summary>
        /// Texture tables are loaded once, when the class is initialised, with the given number of
        /// images from each path prefix.
        /// </summary>
        public static Texture2D[] ARMOURS = AnimObject.loadTextures("rogue/images/creatures/armours/a", 40);
        public static Texture2D[] WEAPONS = AnimObject.loadTextures("rogue/images/creatures/weapons/w", 80);
        /// <summary>
        /// Lazily filled cache of mirrored weapon textures, indexed like WEAPONS by main-hand
        /// image; entries stay null until first needed.
        /// </summary>
        public static Texture2D[] MIRRORS = new Texture2D[WEAPONS.Length];
        public static Texture2D[] BODIES = AnimObject.loadTextures("rogue/images/creatures/bodies/b", 60);
        public static Texture2D[] HEADS = AnimObject.loadTextures("rogue/images/creatures/heads/h", 34);
        public static Texture2D[] EXTRAS = AnimObject.loadTextures("rogue/images/creatures/extras/x", 34);
        public static Texture2D[] CREATURES = AnimObject.loadTextures("rogue/images/creatures/c", 48);
        public static Texture2D[] MONSTERS = AnimObject.loadTextures("rogue/images/creatures/m", 52);
        public static Texture2D[] SWARMS = AnimObject.loadTextures("rogue/images/creatures/s", 20);
        /// <summary>
        /// Each boss uses five consecutive images starting at its image index, one per health band;
        /// update() uses entries 5 and 6 for the boss health bar frame and fill.
        /// </summary>
        public static Texture2D[] BOSSES = AnimObject.loadTextures("rogue/images/creatures/b", 7);

        /// <summary>
        /// ARMOURS index of the face cover drawn over the head, tinted with the cloak color.
        /// </summary>
        public const int FACE_COVER_IMAGE = 39;

        /// <summary>
        /// Canvas scale for each category, used when animScale is 0; beasts and small creatures
        /// share the smallest scale.
        /// </summary>
        private const float BEAST_SCALE = 0.32f;
        private const float CREATURE_SCALE = 0.4f;
        private const float MONSTER_SCALE = 0.5f;
        private const float SWARM_SCALE = 0.5f;
        private const float ELITE_SCALE = 0.6f;
        private const float BOSS_SCALE = 1f;

        /// <summary>
        /// Pixels the sprite is raised above its tile position, paired with the matching scale
        /// above.
        /// </summary>
        private const int BEAST_OFFSET = 9;
        private const int CREATURE_OFFSET = 19;
        private const int MONSTER_OFFSET = 32;
        private const int SWARM_OFFSET = 32;
        private const int ELITE_OFFSET = 45;
        private const int BOSS_OFFSET = 0;

        //CLASS:
        private static Color32[] HAIR_COLORS = {new Color32(85, 85, 85, 255), new Color32(170, 170, 170, 255),
            new Color32(255, 255, 255, 255), new Color32(255, 170, 85, 255), new Color32(170, 85, 0, 255),
            new Color32(255, 127, 85, 255), new Color32(255, 85, 0, 255), new Color32(255, 255, 127, 255)};

        /// <summary>
        /// Cloak tints. Humans, players and kings index this by their cloak color; orcs use 0,
        /// undead and verman 5, and every other race 6.
        /// </summary>
        private static Color32[] CLOAK_COLORS = {new Color32(170, 85, 42, 255), new Color32(127, 31, 31, 255),
            new Color32(85, 127, 31, 255), new Color32(31, 85, 127, 255), new Color32(127, 63, 127, 255),
            new Color32(85, 85, 85, 255), new Color32(255, 255, 255, 255)};

        // INSTANCE DATA MEMBERS

        private Creature creature;
        /// <summary>
        /// Zero means the sprite is placed on the area map at its creature's tile and may show a
        /// health bar. A positive value replaces the category scale, hides the health bar, and
        /// leaves positioning to the caller unless the parent is a MovementAnim.
        /// </summary>
        private float animScale;
        /// <summary>
        /// Dirty flag checked by update(); cleared only after a full repaint.
        /// </summary>
        private bool redraw;
        /// <summary>
        /// Vertical offset from the last repaint, reused by handleCreatureEvent to reposition the
        /// sprite without redrawing.
        /// </summary>
        private int offset;
        /// <summary>
        /// Materials owned by this instance. The color of colorMaterial is set right before each
        /// tinted blit, so consecutive tinted layers can differ.
        /// </summary>
        private Material colorMaterial, healthMaterial;

        // CONSTRUCTORS

        //CTOR:
        public CreatureAnim(String name, int x, int y, Align align)
            : this(name, x, y, CreatureAnim.WIDTH, CreatureAnim.HEIGHT, align)
        { }


        //CTOR:
        public CreatureAnim(String name, int x, int y, int w, int h, Align align)
            : base(name, x, y, w, h, align)
        {
            // Premultiplied-alpha transparent blending without depth writes, in the transparent
            // render queue; healthMaterial below is set up the same way.
            colorMaterial = new Material(Resources.Load<Shader>("rogue/shaders/ColorShader"));
            colorMaterial.SetOverrideTag("RenderType", "Transparent");
            colorMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
            colorMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            colorMaterial.SetInt("_ZWrite", 0);
            colorMaterial.DisableKeyword("_ALPHATEST_ON");
            colorMaterial.DisableKeyword("_ALPHABLEND_ON");
            colorMaterial.EnableKeyword("_ALPHAPREMULTIPLY_ON");
            colorMaterial.renderQueue = 3000;
            // The health shader takes a _Cutoff value that update() sets from the health fraction
            // before drawing the bar fill.
            healthMaterial = new Material(Resources.Load<Shader>("rogue/shaders/HealthShader"));
            healthMaterial.SetOverrideTag("RenderType", "Transparent");
            healthMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
            healthMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            healthMaterial.SetInt("_ZWrite", 0);
            healthMaterial.DisableKeyword("_ALPHATEST_ON");
            healthMaterial.DisableKeyword("_ALPHABLEND_ON");
            healthMaterial.EnableKeyword("_ALPHAPREMULTIPLY_ON");
            healthMaterial.renderQueue = 3000;
        }

        // INHERITED METHODS

        //METHOD:
        public Creature getCreature()
        {
            return creature;
        }

        //METHOD:
        public float getAnimScale()
        {
            return animScale;
        }

        //METHOD:
        public void setCreature(Creature creature)
        {
            // Unsubscribing from the previous creature stops its events from reaching this anim
            // once it is replaced.
            if (this.creature != null)
            {
                this.creature.removeCreatureListener(this);
            }
            if (creature != null)
            {
                creature.addCreatureListener(this);
            }
            this.creature = creature;
            // A player is always visible, other creatures only while not invisible, and a null
            // creature hides the anim.
            setVisible(this.creature is Player || (creature != null && !creature.isInvisible()));
            redraw = true;
        }

        //METHOD:
        public void setAnimScale(float animScale)
        {
            this.animScale = animScale;
            redraw = true;
        }

        //METHOD:
        public void repaint()
        {
            redraw = true;
        }

        //METHOD:
        public override void update()
        {
            // Nothing is drawn unless redraw is set, so repeated update calls cost nothing between
            // changes.
            if (redraw)
            {
                if (creature != null)
                {
                    // CHECK FOR ILLUSION
                    Creature shown = creature;
                    // An illusion is drawn as its parent if it has one. The opacity checks further
                    // down still look at the illusion itself.
                    if (shown is Illusion)
                    {
                        Creature parent = ((Illusion)shown).getParent();
                        if (parent != null)
                        {
                            shown = parent;
                        }
                    }
                    // UPDATE
                    setScale(1f);
                    setOpacity(1f);
                    clearAll(Color.clear);
                    // IS THE CREATURE SMALL?
                    offset = (shown is Beast || shown.isSmall()) ? BEAST_OFFSET : CREATURE_OFFSET;
                    float s = (shown is Beast || shown.isSmall()) ? BEAST_SCALE : CREATURE_SCALE;
                    // CHECK HEALTH
                    int health = shown.getHealth();
                    int max = shown.getMaxHealth();
                    // BOSS IMAGE?
                    if (shown is Boss)
                    {
                        // Health quarters pick the boss image, using integer division. With max
                        // 100: 80 gives +0, 60 gives +1, 30 gives +2, 10 gives +3, and 0 or less
                        // gives +4.
                        if (health > 3 * max / 4)
                        {
                            blit(BOSSES[shown.getImageIndex()], null);
                        }
                        else if (health > max / 2)
                        {
                            blit(BOSSES[shown.getImageIndex() + 1], null);
                        }
                        else if (health > max / 4)
                        {
                            blit(BOSSES[shown.getImageIndex() + 2], null);
                        }
                        else if (health > 0)
                        {
                            blit(BOSSES[shown.getImageIndex() + 3], null);
                        }
                        else
                        {
                            blit(BOSSES[shown.getImageIndex() + 4], null);
                        }
                        s = BOSS_SCALE;
                        offset = BOSS_OFFSET;
                    }
                    // POLYMORPHED/SHAPESHIFTED?
                    else if ((shown.isPolymorphed() || shown.isShapeshifted()) && health > 0)
                    {
                        if (shown.isPolymorphed())
                        {
                            blit(CREATURES[8], null);
                        }
                        else if (shown.isWolfForm())
                        {
                            blit(CREATURES[2], null);
                        }
                        else if (shown.isBearForm())
                        {
                            blit(MONSTERS[0], null);
                            s = MONSTER_SCALE;
                            offset = MONSTER_OFFSET;
                        }
                    }
                    // IS THE CREATURE HUMANOID?
                    else if (shown.isHumanoid())
                    {
                        if (health > 0)
                        {
                            // BODY & SHIRT IMAGE
                            int index = getBodyImageIndex(shown);
                            Item mh = shown.getMainHandItem();
                            Item oh = shown.getOffhandItem();
                            // CLOAK IMAGE?
                            if (shown.isCloaked())
                            {
                                colorMaterial.color = getCloakColor(shown);
                                blit(EXTRAS[0], colorMaterial);
                            }
                            // WINGS IMAGE?
                            else if (shown.isWinged())
                            {
                                if (shown.isLeftCloak())
                                {
                                    blit(EXTRAS[5], null);
                                }
                                else if (shown.isRightCloak())
                                {
                                    blit(EXTRAS[4], null);
                                }
                                else
                                {
                                    blit(EXTRAS[4], null);
                                    blit(EXTRAS[5], null);
                                }
                            }
                            // EQUIPMENT IMAGES?
                            if (index >= 0)
                            {
                                // The body uses +9 with no offhand or an offhand1 item and +8
                                // otherwise. The shirt is the base plus the shirt color, e.g. a
                                // female human, base 10, with shirt color 2 gives BODIES[12].
                                if (oh == null || oh.isOffhand1())
                                {
                                    blit(BODIES[index + 9], null);
                                }
                                else
                                {
                                    blit(BODIES[index + 8], null);
                                }
                                blit(BODIES[index + (int)shown.getShirtColor()], null);
                            }
                            if (shown.getEquippedItem(Equipment.ARMOUR) != null)
                            {
                                // The equipped armour is cast to Armour and its equip image picks
                                // the ARMOURS texture; the helmet below works the same way.
                                blit(ARMOURS[((Armour)shown.getEquippedItem(Equipment.ARMOUR)).getEquipImage()], null);
                            }
                            // HEAD IMAGE
                            index = getHeadImageIndex(shown);
                            if (index >= 0)
                            {
                                if (shown is Undead || shown is Verman)
                                {
                                    blit(HEADS[index], null);
                                }
                                else
                                {
                                    colorMaterial.color = getHairColor(shown);
                                    blit(HEADS[index + (int)shown.getHairStyle()], colorMaterial);
                                }
                            }
                            // FACE COVER IMAGE?
                            if (shown.hasFaceCover())
                            {
                                colorMaterial.color = getCloakColor(shown);
                                blit(ARMOURS[FACE_COVER_IMAGE], colorMaterial);
                            }
                            // HAT IMAGE?
                            if (shown.getEquippedItem(Equipment.HELMET) != null)
                            {
                                blit(ARMOURS[((Armour)shown.getEquippedItem(Equipment.HELMET)).getEquipImage()], null);
                            }
                            // EXTRA IMAGES
                            if (shown.isRightCloak())
                            {
                                if (oh != null)
                                {
                                    if (oh is Arrow)
                                    {
                                        blit(WEAPONS[((Arrow)oh).getOffhandImage()], null);
                                    }
                                    else if (!(oh is Shield))
                                    {
                                        // An offhand1 weapon in this pose is drawn with the
                                        // mirrored main-hand image rather than its own offhand
                                        // image.
                                        if (((Weapon)oh).isOffhand1())
                                        {
                                            // mirror the weapon
                                            index = ((Weapon)oh).getMainHandImage();
                                            // The mirrored texture is built once per weapon image
                                            // and then reused by every CreatureAnim through the
                                            // static cache.
                                            if (MIRRORS[index] == null)
                                            {
                                                MIRRORS[index] = Texturer.createMirroredTexture(WEAPONS[index]);
                                            }
                                            blit(MIRRORS[index], null);
                                        }
                                        else
                                        {
                                            blit(WEAPONS[((Weapon)oh).getOffhandImage()], null);
                                        }
                                    }
                                }
                                if (shown.isWinged())
                                {
                                    blit(EXTRAS[7], null);
                                }
                                else
                                {
                                    colorMaterial.color = getCloakColor(shown);
                                    blit(EXTRAS[3], colorMaterial);
                                }
                                if (mh != null && mh is Weapon)
                                {
                                    blit(WEAPONS[((Weapon)mh).getMainHandImage()], null);
                                }
                                // With a shield, the shield goes over the main-hand weapon, and
                                // the weapon and arm layer are drawn again on top of it.
                                if (oh != null && oh is Shield)
                                {
                                    blit(WEAPONS[((Shield)oh).getOffhandImage()], null);
                                    if (mh != null && mh is Weapon)
                                    {
                                        blit(WEAPONS[((Weapon)mh).getMainHandImage()], null);
                                    }
                                    blit(EXTRAS[getMainHandImageIndex(shown)], null);
                                }
                                blit(EXTRAS[getMainHandImageIndex(shown)], null);
                            }
                            // LEFT CLOAK?
                            else
                            {
                                // Without a right cloak, the offhand arrow or shield goes behind
                                // the main-hand weapon and arm. An optional left cloak or wing
                                // follows, and an offhand weapon with its arm layer is drawn last,
                                // in front.
                                if (oh is Arrow)
                                {
                                    blit(WEAPONS[((Arrow)oh).getOffhandImage()], null);
                                    blit(EXTRAS[getOffhandImageIndex(shown)], null);
                                }
                                else if (oh is Shield)
                                {
                                    blit(WEAPONS[((Shield)oh).getOffhandImage()], null);
                                }
                                if (mh != null && mh is Weapon)
                                {
                                    blit(WEAPONS[((Weapon)mh).getMainHandImage()], null);
                                }
                                blit(EXTRAS[getMainHandImageIndex(shown)], null);
                                if (shown.isLeftCloak())
                                {
                                    if (shown.isWinged())
                                    {
                                        blit(EXTRAS[6], null);
                                    }
                                    else
                                    {
                                        colorMaterial.color = getCloakColor(shown);
                                        blit(EXTRAS[2], colorMaterial);
                                    }
                                }
                                if (oh is Weapon)
                                {
                                    blit(WEAPONS[((Weapon)oh).getOffhandImage()], null);
                                    if (((Weapon)oh).isOffhand1())
                                    {
                                        // offhand1 weapons and an empty offhand use the offhand1
                                        // arm layer; other offhand weapons use the plain offhand
                                        // arm layer.
                                        blit(EXTRAS[getOffhand1ImageIndex(shown)], null);
                                    }
                                    else
                                    {
                                        blit(EXTRAS[getOffhandImageIndex(shown)], null);
                                    }
                                }
                                else if (oh == null)
                                {
                                    blit(EXTRAS[getOffhand1ImageIndex(shown)], null);
                                }
                            }
                        }
                        else
                        {
                            // CORPSE IMAGE
                            blit(EXTRAS[getCorpseImageIndex(shown)], null);
                        }
                    }
                    // SWARM IMAGE?
                    else if (shown.isSwarm())
                    {
                        // Health thirds pick the swarm image, using integer division. With max 90:
                        // 61 or more gives +0, 31 to 60 gives +1, 1 to 30 gives +2, and 0 or less
                        // gives +3.
                        if (health > 2 * max / 3)
                        {
                            blit(SWARMS[shown.getImageIndex()], null);
                        }
                        else if (health > max / 3)
                        {
                            blit(SWARMS[shown.getImageIndex() + 1], null);
                        }
                        else if (health > 0)
                        {
                            blit(SWARMS[shown.getImageIndex() + 2], null);
                        }
                        else
                        {
                            blit(SWARMS[shown.getImageIndex() + 3], null);
                        }
                        s = SWARM_SCALE;
                        offset = SWARM_OFFSET;
                    }
                    // MONSTER IMAGE?
                    else if (shown.isMonster())
                    {
                        if (health > 0)
                        {
                            blit(MONSTERS[shown.getImageIndex()], null);
                        }
                        else
                        {
                            blit(MONSTERS[shown.getImageIndex() + 1], null);
                        }
                        // Monsters that are instances of skaldir use the elite scale and offset
                        // instead of the monster ones.
                        if (shown.isInstanceOf("skaldir"))
                        {
                            s = ELITE_SCALE;
                            offset = ELITE_OFFSET;
                        }
                        else
                        {
                            s = MONSTER_SCALE;
                            offset = MONSTER_OFFSET;
                        }
                    }
                    // OTHER IMAGES
                    else
                    {
                        if (health > 0)
                        {
                            blit(CREATURES[shown.getImageIndex()], null);
                        }
                        else
                        {
                            // check again
                            if (shown.isPolymorphed())
                            {
                                // remove polymorph effect
                                shown.getEffects().removeEffect(shown.getEffects().findEffect(Effects.POLYMORPHED));
                                update();
                                return;
                            }
                            if (shown.isShapeshifted())
                            {
                                // remove shapeshift effect
                                shown.setWolfForm(false);
                                shown.setBearForm(false);
                                update();
                                return;
                            }
                            blit(CREATURES[shown.getImageIndex() + 1], null);
                        }
                    }
                    // HEALTH BAR?
                    if (animScale == 0f && health > 0 && shown.isHealthBarShown())
                    {
                        double hp = (double)health / (double)max;
                        if (shown is Boss)
                        {
                            blit(BOSSES[5], null);
                            // The cutoff grows linearly with the health fraction: half health
                            // gives 0.5, full health 0.809375.
                            float c = 0.190625f + 0.61875f * (float)hp;
                            healthMaterial.SetFloat("_Cutoff", c);
                            blit(BOSSES[6], healthMaterial);
                        }
                        else
                        {
                            blit(EXTRAS[32], null);
                            // The same linear mapping with the non-boss constants: half health
                            // gives 0.5, full health about 0.9853.
                            float c = 0.014705882f + 0.9705882f * (float)hp;
                            healthMaterial.SetFloat("_Cutoff", c);
                            blit(EXTRAS[33], healthMaterial);
                        }
                    }
                    // OVERALL SCALING
                    if (animScale > 0f)
                    {
                        setScale(animScale);
                    }
                    else
                    {
                        setScale(s);
                    }
                    // OPACITY
                    if (creature.isIllusion())
                    {
                        if (creature.isDead())
                        {
                            setOpacity(0.5f);
                        }
                        else
                        {
                            setOpacity(1f);
                        }
                    }
                    // PLAYER-SPECIFIC OPACITY
                    if (shown is Player)
                    {
                        if (shown.isInvisible() && shown.isEthereal())
                        {
                            setOpacity(0.2f);
                        }
                        else if (shown.isInvisible() || shown.isEthereal())
                        {
                            setOpacity(0.5f);
                        }
                        else
                        {
                            setOpacity(1f);
                        }
                    }
                    else
                    {
                        setOpacity(1f);
                    }
                    // POSITION
                    if (getParent() is MovementAnim)
                    {
                        setPosition(0, -offset);
                    }
                    else if (animScale == 0f)
                    {
                        int ax = Singletons.areaAnim.getPixelPositionX(creature.getX());
                        int ay = Singletons.areaAnim.getPixelPositionY(creature.getY()) - offset;
                        setPosition(ax, ay);
                    }
                }
                else
                {
                    setScale(1f);
                    setOpacity(1f);
                    setPosition(0, 0);
                }
                redraw = false;
            }
        }

        //METHOD:
        private int getBodyImageIndex(Creature creature)
        {
            // Base indices of ten-image body blocks in BODIES, one block per race and per sex for
            // humans, players and kings; -1 marks races without a layered body.
            if (creature is Human || creature is Player || creature is King)
            {
                return !creature.isFemale() ? 0 : 10;
            }
            else if (creature is Daemon)
            {
                return 20;
            }
            else if (creature is Orc)
            {
                return 30;
            }
            else if (creature is Undead)
            {
                return 40;
            }
            else if (creature is Verman)
            {
                return 50;
            }
            return -1;
        }

        //METHOD:
        private int getHeadImageIndex(Creature creature)
        {
            // Humans, players and kings have eight hair-style heads per sex, starting at 0 and 8.
            // Daemons and orcs start at 16 and 24, while undead and verman use the single heads 32
            // and 33.
            if (creature is Human || creature is Player || creature is King)
            {
                return !creature.isFemale() ? 0 : 8;
            }
            else if (creature is Daemon)
            {
                return 16;
            }
            else if (creature is Orc)
            {
                return 24;
            }
            else if (creature is Undead)
            {
                return 32;
            }
            else if (creature is Verman)
            {
                return 33;
            }
            return -1;
        }

        //METHOD:
        private int getMainHandImageIndex(Creature creature)
        {
            // EXTRAS holds four arm images per race block: main hand, offhand, offhand1 and
            // corpse. Male humans use 8 to 11 and female humans 12 to 15, followed by blocks for
            // daemon, orc, undead and verman. This method and the three after it pick one image
            // from the block.
            if (creature is Human || creature is Player || creature is King)
            {
                return !creature.isFemale() ? 8 : 12;
            }
            else if (creature is Daemon)
            {
                return 16;
            }
            else if (creature is Orc)
            {
                return 20;
            }
            else if (creature is Undead)
            {
                return 24;
            }
            else if (creature is Verman)
            {
                return 28;
            }
            return -1;
        }

        //METHOD:
        private int getOffhandImageIndex(Creature creature)
        {
            if (creature is Human || creature is Player || creature is King)
            {
                return !creature.isFemale() ? 9 : 13;
            }
            else if (creature is Daemon)
            {
                return 17;
            }
            else if (creature is Orc)
            {
                return 21;
            }
            else if (creature is Undead)
            {
                return 25;
            }
            else if (creature is Verman)
            {
                return 29;
            }
            return -1;
        }

        //METHOD:
        private int getOffhand1ImageIndex(Creature creature)
        {
            if (creature is Human || creature is Player || creature is King)
            {
                return !creature.isFemale() ? 10 : 14;
            }
            else if (creature is Daemon)
            {
                return 18;
            }
            else if (creature is Orc)
            {
                return 22;
            }
            else if (creature is Undead)
            {
                return 26;
            }
            else if (creature is Verman)
            {
                return 30;
            }
            return -1;
        }

        //METHOD:
        private int getCorpseImageIndex(Creature creature)
        {
            if (creature is Human || creature is Player || creature is King)
            {
                return !creature.isFemale() ? 11 : 15;
            }
            else if (creature is Daemon)
            {
                return 19;
            }
            else if (creature is Orc)
            {
                return 23;
            }
            else if (creature is Undead)
            {
                return 27;
            }
            else if (creature is Verman)
            {
                return 31;
            }
            return -1;
        }

        //METHOD:
        private Color32 getHairColor(Creature creature)
        {
            // Humans, players and kings index HAIR_COLORS by their hair color, orcs use entry 0,
            // and every other race entry 2.
            if (creature is Human || creature is Player || creature is King)
            {
                return HAIR_COLORS[(int)creature.getHairColor()];
            }
            else if (creature is Orc)
            {
                return HAIR_COLORS[0];
            }
            return HAIR_COLORS[2];
        }

        //METHOD:
        private Color32 getCloakColor(Creature creature)
        {
            if (creature is Human || creature is Player || creature is King)
            {
                return CLOAK_COLORS[(int)creature.getCloakColor()];
            }
            else if (creature is Orc)
            {
                return CLOAK_COLORS[0];
            }
            else if (creature is Undead)
            {
                return CLOAK_COLORS[5];
            }
            else if (creature is Verman)
            {
                return CLOAK_COLORS[5];
            }
            return CLOAK_COLORS[6];
        }

        //METHOD:
        public void handleCreatureEvent(CreatureEvent e)
        {
            switch (e.getID())
            {
                case CreatureEvent.LOCATION_CHANGED:
                    // A move only repositions the sprite, using the offset from the last repaint,
                    // and only when it is laid out on the area map itself.
                    if (animScale == 0f && !(getParent() is MovementAnim))
                    {
                        int ax = Singletons.areaAnim.getPixelPositionX(creature.getX());
                        int ay = Singletons.areaAnim.getPixelPositionY(creature.getY()) - offset;
                        setPosition(ax, ay);
                    }
                    break;
                // Changes to equipment, shape or effects alter the layered image, so only the
                // dirty flag is set and the next update() repaints.
                case CreatureEvent.EQUIPMENT_CHANGED:
                case CreatureEvent.SHAPE_CHANGED:
                case CreatureEvent.EFFECTS_CHANGED:
                    redraw = true;
                    break;
                case CreatureEvent.VISIBILITY_CHANGED:
                    // Visibility changes apply at once: players change opacity with the same rule
                    // as update(), while other creatures are shown or hidden and the area anim is
                    // told to repaint.
                    if (creature is Player)
                    {
                        if (creature.isInvisible() && creature.isEthereal())
                        {
                            setOpacity(0.2f);
                        }
                        else if (creature.isInvisible() || creature.isEthereal())
                        {
                            setOpacity(0.5f);
                        }
                        else
                        {
                            setOpacity(1f);
                        }
                    }
                    else
                    {
                        setVisible(!creature.isInvisible());
                        Singletons.areaAnim.repaint();
                    }
                    break;
            }
        }
    }
}

/*
 * Plays one creature movement (move, attack, charge or jump) as an overlay, then applies its game
 * result. Each entry point returns CancelAction while the mover is still running. Otherwise it
 * records the type, creature, target and path. Then it either builds timed position mutations,
 * hides the creature's own map anim and returns WaitForAnim, or applies the result at once and
 * returns FinishAction. When the mover reports its end, handleAnimEvent swaps visibility back and
 * handleAnimEnded commits location, knockback and turn changes using the stored type, target and
 * path.
 */
namespace Rogue.Gfx.Anims
{

	public class MovementAnim : Jaldalin.Gfx.AnimObject, Jaldalin.Gfx.AnimListener
	{
		/// <summary>
		/// Event ID that handleAnimEvent treats as the end of the mover's run.
		/// </summary>
		private const int ANIM_ENDED = 4;

		private MovementType type;
		/// <summary>
		/// The creature's anim on the area map, hidden while the overlay plays; source is this
		/// object's own child that draws the creature during the move.
		/// </summary>
		private CreatureAnim anim;
		private CreatureAnim source;
		private Rogue.Logic.Creatures.Creature target;
		/// <summary>
		/// Its last entry is the stop tile read by getStopX/getStopY: Move and Jump store start and
		/// destination, Attack only the start, Charge the caller's adjusted list.
		/// </summary>
		private System.Collections.Generic.List<Rogue.Logic.Dungeons.Location> path;
		/// <summary>
		/// Built on this object, so the mutations move the whole overlay while the source child
		/// stays at (0, 0) inside it.
		/// </summary>
		private Jaldalin.Gfx.Mutator mover;

		public MovementAnim(string name, int w, int h)
			: base(name)
		{
			setBounds(0, 0, 0, 0, Jaldalin.Gfx.AnimObject.Align.Center);

			source = new CreatureAnim("CreatureAnim", 0, 0, w, h, Jaldalin.Gfx.AnimObject.Align.Center);
			addChild(source);

			path = new System.Collections.Generic.List<Rogue.Logic.Dungeons.Location>();
			mover = new Jaldalin.Gfx.Mutator(this);
			addAnimListener(this);
			setVisible(false);
		}

		public MovementType getType()
		{
			return type;
		}

		public Rogue.Logic.Creatures.Creature getSource()
		{
			return source.getCreature();
		}

		public Rogue.Logic.Creatures.Creature getTarget()
		{
			return target;
		}

		/// <summary>
		/// Indexes the last path entry; every entry point adds the start tile before
		/// handleAnimEnded reads it.
		/// </summary>
		public int getStopX()
		{
			return path[path.Count - 1].x;
		}

		public int getStopY()
		{
			return path[path.Count - 1].y;
		}

		public Rogue.Logic.ActionState moveAt(Rogue.Logic.Creatures.Creature source, int x, int y)
		{
			if (!mover.isRunning())
			{
				type = MovementType.Move;
				this.source.setCreature(source);
				this.source.setPosition(0, 0);
				target = null;
				path.Clear();
				path.Add(source.getLocation());
				path.Add(new Rogue.Logic.Dungeons.Location(x, y));
				anim = Rogue.Singletons.areaAnim.getCreatureAnim(source);

				// Animates only if animations aren't skipped, the creature has a map anim, the
				// move is within show range and the player can see either end; otherwise the
				// result is applied immediately.
				if (!Rogue.Logic.GameLogic.skipAnim && anim != null && isWithinShowRange(source, x, y) &&
					(Rogue.Logic.AI.canSee(Rogue.Singletons.player, source, false) || Rogue.Logic.AI.canSee(Rogue.Singletons.player, x, y, false)))
				{
					Rogue.SoundDefines.playMoveSound(source);
					mover.clearMutations();

					// Player steps take 100 ms and other creatures 200 ms; faster anims halve
					// these to 50 and 100.
					int stepTime = (source == Rogue.Singletons.player) ? 100 : 200;
					if (KeyConfig.isFasterAnims())
					{
						stepTime /= 2;
					}

					int sourceX = Rogue.Singletons.areaAnim.getPixelPositionX(path[0].x);
					int sourceY = Rogue.Singletons.areaAnim.getPixelPositionX(path[0].y);
					int targetX = Rogue.Singletons.areaAnim.getPixelPositionX(path[1].x);
					int targetY = Rogue.Singletons.areaAnim.getPixelPositionX(path[1].y);
					mover.addMutation(new Jaldalin.Gfx.Mutation(stepTime, new Jaldalin.Gfx.Position(sourceX, sourceY), new Jaldalin.Gfx.Position(targetX, targetY), Jaldalin.Gfx.Mutation.Movement.Linear));

					mover.start();
					setVisible(true);
					// Hides the map anim so the creature isn't drawn twice while the overlay
					// moves.
					anim.setVisible(false);

					return Rogue.Logic.ActionState.WaitForAnim;
				}
				else
				{
					// Passing true keeps handleAnimEnded from notifying GameLogic for a
					// non-player, since the caller gets FinishAction directly.
					handleAnimEnded(true);
					return Rogue.Logic.ActionState.FinishAction;
				}
			}
			else
			{
				return Rogue.Logic.ActionState.CancelAction;
			}
		}

		public Rogue.Logic.ActionState attackAt(Rogue.Logic.Creatures.Creature source, Rogue.Logic.Creatures.Creature target)
		{
			if (!mover.isRunning())
			{
				// Attack has no case in handleAnimEnded, so its end runs only the knockback and
				// turn handling, with the stop tile being the attacker's own.
				type = MovementType.Attack;
				this.source.setCreature(source);
				this.source.setPosition(0, 0);
				this.target = target;
				path.Clear();
				path.Add(source.getLocation());
				anim = Rogue.Singletons.areaAnim.getCreatureAnim(source);

				if (!Rogue.Logic.GameLogic.skipAnim && anim != null && isWithinShowRange(source, target) &&
					(Rogue.Logic.AI.canSee(Rogue.Singletons.player, source, false) || Rogue.Logic.AI.canSee(Rogue.Singletons.player, target, false)))
				{
					ParticleEffects.showMeleeAttack(target.getX(), target.getY());

					mover.clearMutations();

					int stepTime = KeyConfig.isFasterAnims() ? 50 : 100;

					int sourceX = Rogue.Singletons.areaAnim.getPixelPositionX(path[0].x);
					int sourceY = Rogue.Singletons.areaAnim.getPixelPositionX(path[0].y);
					// Lunges 64/2 = 32 pixels per tile of difference; a target at x-1, y+1 gives
					// (sourceX-32, sourceY+32).
					int targetX = sourceX + (target.getX() - source.getX()) * 64 / 2;
					int targetY = sourceY + (target.getY() - source.getY()) * 64 / 2;
					mover.addMutation(new Jaldalin.Gfx.Mutation(stepTime, new Jaldalin.Gfx.Position(sourceX, sourceY), new Jaldalin.Gfx.Position(targetX, targetY), Jaldalin.Gfx.Mutation.Movement.Linear));
					mover.addMutation(new Jaldalin.Gfx.Mutation(stepTime, new Jaldalin.Gfx.Position(targetX, targetY), new Jaldalin.Gfx.Position(sourceX, sourceY), Jaldalin.Gfx.Mutation.Movement.Linear));
					// A stationary hold of six steps follows the lunge and return: at 100 ms per
					// step that is 100 + 100 + 600 = 800 ms before the end event.
					mover.addMutation(new Jaldalin.Gfx.Mutation(stepTime * 6, new Jaldalin.Gfx.Position(sourceX, sourceY), new Jaldalin.Gfx.Position(sourceX, sourceY), Jaldalin.Gfx.Mutation.Movement.Linear));

					mover.start();
					setVisible(true);
					anim.setVisible(false);

					return Rogue.Logic.ActionState.WaitForAnim;
				}
				else
				{
					handleAnimEnded(true);
					return Rogue.Logic.ActionState.FinishAction;
				}
			}
			else
			{
				return Rogue.Logic.ActionState.CancelAction;
			}
		}

		public Rogue.Logic.ActionState chargeAt(Rogue.Logic.Creatures.Creature source, Rogue.Logic.Creatures.Creature target, System.Collections.Generic.List<Rogue.Logic.Dungeons.Location> path)
		{
			if (!mover.isRunning())
			{
				type = MovementType.Charge;
				this.source.setCreature(source);
				this.source.setPosition(0, 0);
				this.target = target;
				// The caller's list is modified and kept. The start tile goes in front and the
				// last entry is dropped, so [A, B, T] becomes [S, A, B] and the stop tile is B.
				path.Insert(0, source.getLocation());
				path.RemoveAt(path.Count - 1);
				this.path = path;
				anim = Rogue.Singletons.areaAnim.getCreatureAnim(source);

				if (!Rogue.Logic.GameLogic.skipAnim && anim != null && isWithinShowRange(source, target) &&
					(Rogue.Logic.AI.canSee(Rogue.Singletons.player, source, false) || Rogue.Logic.AI.canSee(Rogue.Singletons.player, target, false)))
				{
					Rogue.SoundDefines.playSound(Rogue.Sound.ChargeAt, source, null);
					Rogue.SoundDefines.playMoveSound(source);
					mover.clearMutations();

					int stepTime = KeyConfig.isFasterAnims() ? 50 : 100;

					// One linear mutation per adjacent pair: n path entries give n-1 steps of
					// stepTime each.
					for (int i = 0; i < path.Count - 1; i++)
					{
						int sourceX = Rogue.Singletons.areaAnim.getPixelPositionX(path[i].x);
						int sourceY = Rogue.Singletons.areaAnim.getPixelPositionX(path[i].y);
						int targetX = Rogue.Singletons.areaAnim.getPixelPositionX(path[i + 1].x);
						int targetY = Rogue.Singletons.areaAnim.getPixelPositionX(path[i + 1].y);
						mover.addMutation(new Jaldalin.Gfx.Mutation(stepTime, new Jaldalin.Gfx.Position(sourceX, sourceY), new Jaldalin.Gfx.Position(targetX, targetY), Jaldalin.Gfx.Mutation.Movement.Linear));
					}

					mover.start();
					setVisible(true);
					anim.setVisible(false);

					return Rogue.Logic.ActionState.WaitForAnim;
				}
				else
				{
					handleAnimEnded(true);
					return Rogue.Logic.ActionState.FinishAction;
				}
			}
			else
			{
				return Rogue.Logic.ActionState.CancelAction;
			}
		}

		public Rogue.Logic.ActionState jumpAt(Rogue.Logic.Creatures.Creature source, int x, int y)
		{
			if (!mover.isRunning())
			{
				type = MovementType.Jump;
				this.source.setCreature(source);
				this.source.setPosition(0, 0);
				target = null;
				path.Clear();
				path.Add(source.getLocation());
				path.Add(new Rogue.Logic.Dungeons.Location(x, y));
				anim = Rogue.Singletons.areaAnim.getCreatureAnim(source);

				if (!Rogue.Logic.GameLogic.skipAnim && anim != null && isWithinShowRange(source, x, y) &&
					(Rogue.Logic.AI.canSee(Rogue.Singletons.player, source, false) || Rogue.Logic.AI.canSee(Rogue.Singletons.player, x, y, false)))
				{
					Rogue.SoundDefines.playMoveSound(source);
					Rogue.SoundDefines.playSound(Rogue.Sound.PushBoulder, source, null);
					mover.clearMutations();

					int stepTime = KeyConfig.isFasterAnims() ? 50 : 100;

					Jaldalin.Gfx.Mutation.Movement move = Jaldalin.Gfx.Mutation.Movement.Elliptic;
					int sourceX = Rogue.Singletons.areaAnim.getPixelPositionX(path[0].x);
					int sourceY = Rogue.Singletons.areaAnim.getPixelPositionX(path[0].y);
					int targetX = Rogue.Singletons.areaAnim.getPixelPositionX(path[1].x);
					int targetY = Rogue.Singletons.areaAnim.getPixelPositionX(path[1].y);
					int midX = sourceX + (targetX - sourceX) / 2;
					int midY = sourceY + (targetY - sourceY) / 2;
					// For a sideways jump the midpoint's y is reduced by 16 and the arc runs
					// counter-clockwise when moving to lower x. For example, sourceX 100 and
					// targetX 36 give midX 68. A jump along y only shifts the midpoint 12 pixels
					// in x instead.
					if (sourceX != targetX)
					{
						midY -= 16;
						if (targetX < sourceX)
						{
							move = Jaldalin.Gfx.Mutation.Movement.EllipticCCW;
						}
					}
					else if (targetY > sourceY)
					{
						midX += 12;
					}
					else
					{
						midX -= 12;
					}
					mover.addMutation(new Jaldalin.Gfx.Mutation(stepTime, new Jaldalin.Gfx.Position(sourceX, sourceY), new Jaldalin.Gfx.Position(midX, midY), move));
					mover.addMutation(new Jaldalin.Gfx.Mutation(stepTime, new Jaldalin.Gfx.Position(midX, midY), new Jaldalin.Gfx.Position(targetX, targetY), move));

					mover.start();
					setVisible(true);
					anim.setVisible(false);

					return Rogue.Logic.ActionState.WaitForAnim;
				}
				else
				{
					handleAnimEnded(true);
					return Rogue.Logic.ActionState.FinishAction;
				}
			}
			else
			{
				return Rogue.Logic.ActionState.CancelAction;
			}
		}

		/// <summary>
		/// A target that is the player always counts as in range.
		/// </summary>
		private bool isWithinShowRange(Rogue.Logic.Creatures.Creature source, Rogue.Logic.Creatures.Creature target)
		{
			return (target == Rogue.Singletons.player || isWithinShowRange(source, target.getX(), target.getY()));
		}

		/// <summary>
		/// The player's own moves are always shown. Otherwise the source or the destination must
		/// lie within the player's light radius on both axes: with radius 4, a source 6 tiles away
		/// fails, but a destination 3 and 2 tiles away passes.
		/// </summary>
		private bool isWithinShowRange(Rogue.Logic.Creatures.Creature source, int x, int y)
		{
			if (source == Rogue.Singletons.player)
			{
				return true;
			}
			else
			{
				int lightRadius = Rogue.Singletons.player.getLightRadius();
				int dx = System.Math.Abs(Rogue.Singletons.player.getX() - source.getX());
				int dy = System.Math.Abs(Rogue.Singletons.player.getY() - source.getY());
				if (dx <= lightRadius && dy <= lightRadius)
				{
					return true;
				}
				else
				{
					dx = System.Math.Abs(Rogue.Singletons.player.getX() - x);
					dy = System.Math.Abs(Rogue.Singletons.player.getY() - y);
					if (dx <= lightRadius && dy <= lightRadius)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}
		}

		/// <summary>
		/// Commits the movement result; instant is true when no animation ran.
		/// </summary>
		private void handleAnimEnded(bool instant)
		{
			Rogue.Logic.Creatures.Creature source = this.source.getCreature();
			int x = getStopX();
			int y = getStopY();

			switch (type)
			{
				case MovementType.Move:
					// After a move the creature may regain one energy, but only if it is below
					// maximum, not swimming and the dice check succeeds.
					source.setLocation(x, y);
					if (source.getEnergy() < source.getMaxEnergy() && !Rogue.Logic.Actions.isSwimming(source) && Rogue.Logic.Dice.isSuccess(Rogue.Logic.Dice.energyRegenCheck(source, 10)))
					{ // (get some energy back from movement)
						source.adjustEnergy(1);
					}
					Rogue.Logic.Actions.handleTileEntry(source, x, y);
					Rogue.Logic.Actions.handleFreeActions(source);
					break;

				case MovementType.Charge:
					Rogue.Logic.Actions.finishCharge(source, target, x, y);
					break;

				case MovementType.Jump:
					source.setLocation(x, y);
					Rogue.Logic.Actions.handleTileEntry(source, x, y);
					break;
			}

			// A pending knockback of the player is applied and then cleared, so a later movement
			// can't apply it again.
			if (Rogue.Logic.Damage.knockBackLocation != null)
			{
				Rogue.Logic.Dungeons.Location location = Rogue.Logic.Damage.knockBackLocation;
				Rogue.Singletons.player.setLocation(location.x, location.y);
				Rogue.Logic.Actions.handleTileEntry(Rogue.Singletons.player, location.x, location.y);
				Rogue.Logic.Damage.knockBackLocation = null;
			}

			// The player's turn ends via skipTurn; a non-player notifies GameLogic only when its
			// animation actually played.
			if (source == Rogue.Singletons.player)
			{
				Rogue.Logic.GameLogic.skipTurn();
			}
			else if (!instant)
			{
				Rogue.Logic.GameLogic.handleAnimEnded(source);
			}
		}

		public void handleAnimEvent(Jaldalin.Gfx.AnimEvent e)
		{
			// Events from other mutators are ignored, so only this overlay's own run triggers the
			// result.
			if (e.getID() == ANIM_ENDED && e.getMutator() == mover)
			{
				// The map anim is shown and the overlay hidden before the logic runs, so the
				// creature appears at its final tile.
				anim.setVisible(true);
				setVisible(false);

				handleAnimEnded(false);
			}
		}
	}

}

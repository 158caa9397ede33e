using System;

namespace Jaldalin.Gfx {

	/// <summary>
	/// One step of a Mutator: moves, scales or fades its anim from one value to another over a
	/// time in ms. Which of the three it changes depends on the constructor used.
	/// </summary>
	public class Mutation {

		// MUTATION CONSTANTS -----------------------------------------------------------------------

		/// <summary>
		/// Path of a move: a straight line, or a quarter ellipse turning clockwise or
		/// counter-clockwise on screen.
		/// </summary>
		public enum Movement {
			Linear, Elliptic, EllipticCCW
		}

		private enum Type {
			Position, Scale, Opacity
		}

		// MUTATION PROPERTIES ----------------------------------------------------------------------

		private Type type;
		private long time;
		private Position fromPosition;
		private Position toPosition;
		private Movement movement;
		private Scale fromScale;
		private Scale toScale;
		private float fromOpacity;
		private float toOpacity;

		// MUTATION CONSTRUCTORS --------------------------------------------------------------------

		public Mutation(long time, Position from, Position to, Movement movement = Movement.Linear) {
			type = Type.Position;
			this.time = time;
			fromPosition = from;
			toPosition = to;
			this.movement = movement;
		}

		public Mutation(long time, Scale from, Scale to) {
			type = Type.Scale;
			this.time = time;
			fromScale = from;
			toScale = to;
		}

		public Mutation(long time, float from, float to) {
			type = Type.Opacity;
			this.time = time;
			fromOpacity = from;
			toOpacity = to;
		}

		// MUTATION INTERFACE METHODS ---------------------------------------------------------------

		public long getTime() {
			return time;
		}

		/// <summary>
		/// Sets the anim to the value reached after elapsed ms; from elapsed = time on it holds the
		/// end value. A step of no time is at its end at once.
		/// </summary>
		public void mutate(AnimObject anim, long elapsed) {
			float t = (time > 0 && elapsed < time) ? ((float) elapsed) / time : 1f;
			if (t < 0f) {
				t = 0f;
			}
			if (type == Type.Position) {
				int dx = toPosition.x - fromPosition.x;
				int dy = toPosition.y - fromPosition.y;
				if (movement == Movement.Linear || dx == 0 || dy == 0) {
					anim.setPosition(fromPosition.x + (int) (dx * t), fromPosition.y + (int) (dy * t));
				} else {
					// The quarter ellipse has its centre on a corner of the box spanned by both
					// points. The corner is chosen so that the turn from the start tangent to the
					// end tangent runs clockwise on screen (y down) for Elliptic, for example up
					// then right, and the other way round for EllipticCCW.
					double a = t * Math.PI / 2d;
					bool clockwise = movement == Movement.Elliptic;
					if ((dx * dy > 0) == clockwise) {
						// Centre below or above the start: leaves horizontally, arrives vertically.
						anim.setPosition(fromPosition.x + (int) (dx * Math.Sin(a)), toPosition.y - (int) (dy * Math.Cos(a)));
					} else {
						// Centre beside the start: leaves vertically, arrives horizontally.
						anim.setPosition(toPosition.x - (int) (dx * Math.Cos(a)), fromPosition.y + (int) (dy * Math.Sin(a)));
					}
				}
			} else if (type == Type.Scale) {
				anim.setScale(fromScale.x + (toScale.x - fromScale.x) * t, fromScale.y + (toScale.y - fromScale.y) * t);
			} else {
				anim.setOpacity(fromOpacity + (toOpacity - fromOpacity) * t);
			}
		}
	}

}

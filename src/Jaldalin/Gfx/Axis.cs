namespace Jaldalin.Gfx {

	//======================
	// Axis
	//======================
	// One of the three spatial axes

	public enum Axis {
		/// <summary>
		/// Passed to the modeller when a mesh is built.
		/// </summary>
		X, Y, Z
	}
}

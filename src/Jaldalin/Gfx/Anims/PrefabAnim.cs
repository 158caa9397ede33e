using UnityEngine;

namespace Jaldalin.Gfx.Anims {
	/// <summary>
	/// Holds one instantiated prefab (a fire, a particle effect) as a child of its own game
	/// object, so the prefab moves, shows and hides with the anim tree. Pools of these are reused:
	/// an anim without a prefab is available.
	/// </summary>
	public class PrefabAnim : AnimObject {
		/// <summary>
		/// A non-null file names a prefab resource that is instantiated at once; null leaves the
		/// anim empty until setPrefab.
		/// </summary>
		public PrefabAnim(string name, string file, int x, int y, AnimObject.Align align = AnimObject.Align.Center) : base(name) {
			setBounds(x, y, 0, 0, align);
			if (file != null) {
				setPrefab(UnityEngine.Object.Instantiate(Resources.Load(file)) as GameObject, x, y);
			}
		}

		public bool isAvailable() {
			return prefab == null;
		}

		/// <summary>
		/// Destroys the prefab held so far, then takes the new one and moves the anim to (x, y).
		/// The anim is visible exactly while it holds a prefab, so setPrefab(null, 0, 0) empties
		/// and hides it.
		/// </summary>
		public void setPrefab(GameObject prefab, int x, int y) {
			if (this.prefab != null) {
				this.prefab.transform.parent = null;
				UnityEngine.Object.Destroy(this.prefab);
			}
			this.prefab = prefab;
			if (prefab != null) {
				prefab.transform.parent = gameObject.transform;
				prefab.transform.localPosition = new Vector3(0f, 0f, 0f);
				setPosition(x, y);
			}
			setVisible(prefab != null);
		}

		private GameObject prefab;
	}
}

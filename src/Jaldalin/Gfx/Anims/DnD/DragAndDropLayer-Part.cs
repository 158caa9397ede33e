using Jaldalin.XML;
using UnityEngine;

namespace Jaldalin.Gfx.Anims.DnD {

	//===================
	// DnD Source
	//===================
	// Can be dragged and dropped into something else

	public interface DragAndDropSource {
		/// <summary>
		/// Called when no target accepts the drop, so the source can put the object back.
		/// </summary>
		void cancelDrag(DragAndDropData data);
		/// <summary>
		/// Called only after a target's drop() returns true.
		/// </summary>
		void finishDrag(DragAndDropData data);
	}

	//=====================
	// DnD Target
	//=====================
	// Can be dropped onto from something else

	public interface DragAndDropTarget {
		/// <summary>
		/// Return false to refuse the drop; the source then gets cancelDrag.
		/// </summary>
		bool drop(DragAndDropData data);
	}
}

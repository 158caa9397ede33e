/*
 * Carries a drag-and-drop source, its animated object and the integers mdx and mdy; the target
 * stays unset until assigned later.
 */
namespace Jaldalin.Gfx.Anims.DnD
{
	using Jaldalin.Gfx.Anims;
	using Jaldalin.Gfx.Anims.DnD;

	public struct DragAndDropData
	{
		public DragAndDropSource source;
		public DragAndDropTarget target;
		public AnimObject anim;
		public int mdx;
		public int mdy;
		
		public DragAndDropData(DragAndDropSource source, AnimObject anim, int mdx, int mdy)
		{
			this.source = source;
			// A struct constructor must assign every field, so target is set to null here.
			this.target = null;
			this.anim = anim;
			this.mdx = mdx;
			this.mdy = mdy;
		}
	}
}

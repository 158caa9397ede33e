/*
 * A container placed by its own bounds that sets visibility, scale, enabled state or opacity on
 * its children in one call. Each overload takes the list from listChildren(recursive) and sets the
 * property on every entry. The layer's own state is not changed by these overloads.
 */
namespace Jaldalin.Gfx.Anims
{
	public class LayerAnim : AnimObject
	{
		public LayerAnim(string name, int x, int y, int w, int h, AnimObject.Align align = AnimObject.Align.Center): base(name)
		{
			setBounds(x, y, w, h, align);
		}
		
		public void setVisible(bool visible, bool recursive)
		{
			var children = listChildren(recursive);
			for (int i = 0; i < children.Count; i++) {
				children[i].setVisible(visible);
			}
		}
		
		public void setScale(float scale, bool recursive)
		{
			// Uniform scale passes the same factor for both axes.
			setScale(scale, scale, recursive);
		}
		
		public void setScale(float scaleX, float scaleY, bool recursive)
		{
			var children = listChildren(recursive);
			for (int i = 0; i < children.Count; i++) {
				children[i].setScale(scaleX, scaleY);
			}
		}
		
		public void setEnabled(bool enabled, bool recursive)
		{
			var children = listChildren(recursive);
			for (int i = 0; i < children.Count; i++) {
				children[i].setEnabled(enabled);
			}
		}
		
		public void setOpacity(float opacity, bool recursive)
		{
			var children = listChildren(recursive);
			for (int i = 0; i < children.Count; i++) {
				children[i].setOpacity(opacity);
			}
		}
	}
}

namespace Rogue.Gfx.Anims
{

	public class LogoAnim : Jaldalin.Gfx.Anims.ImageAnim
	{
		private Jaldalin.Gfx.Anims.MutableAnim bloomAnim;

		public LogoAnim()
			: base("JaldalinLogo", "rogue/images/interface/jaldalinLogo", 0, 44, 1, 1, Jaldalin.Gfx.AnimObject.Align.Bottom)
		{
			bloomAnim = new Jaldalin.Gfx.Anims.MutableAnim("JaldalinBloom", "rogue/images/interface/jaldalinBloom", 0, -2, 1, 1, Jaldalin.Gfx.AnimObject.Align.Center);
			bloomAnim.setOpacity(0.2f);
			addChild(bloomAnim);

			Jaldalin.Gfx.Anims.TextAnim copyrightLabel = new Jaldalin.Gfx.Anims.TextAnim("CopyrightLabel", 0, -28, "Copyright © Jaldalin.org. All rights reserved.", Rogue.FontDefines.DEFAULT_FONT, 20, Jaldalin.Gfx.AnimObject.Align.Bottom);
			copyrightLabel.setTintColor(Rogue.ColorDefines.ORANGE);
			addChild(copyrightLabel);
		}

		public void bloom()
		{
			bloomAnim.bloom(600, 0.2f, 0.8f, 0);
		}

		public void hideBloom()
		{
			// Sets the overlay back to its resting opacity of 0.2.
			bloomAnim.setOpacity(0.2f);
		}
	}

}

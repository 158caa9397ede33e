/*
 * Declares a named legendary effect with a description, a check and setter by name, and a
 * cooldown.
 */
namespace Rogue.Logic.Items
{
	public interface Legendary
    {
		bool canInbueLegendaryEffect();
		string getLegendaryEffectName();
		string getLegendaryEffectDesc();

		bool hasLegendaryEffect(string name);
		void setLegendaryEffect(string name);

		int getCooldown();
		void setCooldown(int cooldown);
	}
}

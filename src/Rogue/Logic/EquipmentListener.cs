/*
 * Declares a single callback, handleEquipmentEvent, taking an EquipmentEvent.
 */
namespace Rogue.Logic
{
    public interface EquipmentListener
    {
        void handleEquipmentEvent(EquipmentEvent e);
    }
}

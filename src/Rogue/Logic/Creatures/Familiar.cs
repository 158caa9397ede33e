/*
 * Declares a string owner that implementers expose through a getter and setter.
 */
namespace Rogue.Logic.Creatures
{
    public interface Familiar
    {
        string getOwner();
        void setOwner(string owner);
    }
}

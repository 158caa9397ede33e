namespace Jaldalin.XML {

	//=============
	// Extensible
	//=============
	// An interface for all objects designed to be integrated with network API

	public interface Extensible {
		/// <summary>
		/// Turns the object into an XML tree for the network API.
		/// </summary>
		XMLTree toXMLTree();

		/// <summary>
		/// Restores the object's state from one XML node.
		/// </summary>
		void fromXMLNode(XMLNode node);
	}
}

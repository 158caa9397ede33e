namespace Jaldalin.Utils {

	//======================
	// Debug Level
	//======================
	// Represents what level of debugging should currently be active

	public enum DebugLevel
	{
		/// <summary>
		/// SILENT comes first, so it has the value zero.
		/// </summary>
		SILENT, FLOOD, DEBUG, ERROR
	};

}

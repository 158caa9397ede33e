// Stands in for the SteamManager script that starts the Steam client API (the global class the game
// asks whether Steam is running). The Steam client is not running here: Initialized is false, and
// only a test's own call (internal, see InternalsVisibleTo in Steamworks.csproj) may set it.
public class SteamManager {
  private static bool initialized;

  public static bool Initialized {
    get { return initialized; }
    internal set { initialized = value; }
  }
}

// Stands in for the Steam client API (namespace Steamworks): the types and calls src/Main/Rogue.cs
// makes. The Steam client is not running here: no DLC is bought unless a test's own internal call
// says so, user stats keep achievements in memory, and callbacks are created but nothing
// raises them.
using System.Collections.Generic;

namespace Steamworks {

  public struct AppId_t {
    public uint m_AppId;

    public AppId_t(uint value) {
      m_AppId = value;
    }
  }

  public struct CGameID {
    public ulong m_GameID;

    public CGameID(AppId_t nAppID) {
      m_GameID = nAppID.m_AppId;
    }

    public static explicit operator ulong(CGameID that) {
      return that.m_GameID;
    }
  }

  public enum EResult {
    k_EResultOK = 1,
    k_EResultFail = 2
  }

  public struct UserStatsReceived_t {
    public ulong m_nGameID;
    public EResult m_eResult;
  }

  public struct UserAchievementStored_t {
    public ulong m_nGameID;
    public string m_rgchAchievementName;
    public uint m_nMaxProgress;
  }

  public struct GameOverlayActivated_t {
    public byte m_bActive;
  }

  public class Callback<T> {
    public delegate void DispatchDelegate(T param);

    internal readonly DispatchDelegate func;

    private Callback(DispatchDelegate func) {
      this.func = func;
    }

    public static Callback<T> Create(DispatchDelegate func) {
      return new Callback<T>(func);
    }
  }

  public static class SteamUtils {
    internal static uint appId;

    public static AppId_t GetAppID() {
      return new AppId_t(appId);
    }
  }

  public static class SteamApps {
    /// <summary>The DLC a test says is bought; none otherwise.</summary>
    internal static readonly HashSet<uint> installedDlc = new HashSet<uint>();

    public static bool BIsDlcInstalled(AppId_t appID) {
      return SteamManager.Initialized && installedDlc.Contains(appID.m_AppId);
    }
  }

  /// <summary>Achievements of the user, in memory; StoreStats keeps them as they are.</summary>
  public static class SteamUserStats {
    internal static readonly HashSet<string> achieved = new HashSet<string>();

    public static bool RequestCurrentStats() {
      return SteamManager.Initialized;
    }

    public static bool GetAchievement(string pchName, out bool pbAchieved) {
      pbAchieved = SteamManager.Initialized && achieved.Contains(pchName);
      return SteamManager.Initialized;
    }

    public static bool SetAchievement(string pchName) {
      if (!SteamManager.Initialized) {
        return false;
      }
      achieved.Add(pchName);
      return true;
    }

    public static bool ClearAchievement(string pchName) {
      if (!SteamManager.Initialized) {
        return false;
      }
      achieved.Remove(pchName);
      return true;
    }

    public static bool StoreStats() {
      return SteamManager.Initialized;
    }
  }
}

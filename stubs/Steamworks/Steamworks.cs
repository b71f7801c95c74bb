// Stand-in for Steamworks.NET and its SteamManager: Steam is not running here. Not initialized, no user or lobby;
// stats and achievements are kept in memory. Host entry point: SteamManager.SetOverlay(bool) opens / closes the overlay.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
    public static bool isOverlayActive { get; private set; }
    public static event Action<bool> onOverlayToggled;
    public static void SetOverlay(bool active) { isOverlayActive = active; onOverlayToggled?.Invoke(active); }
}

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) => m_SteamID = id;
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => throw new InvalidOperationException("Steamworks is not initialized.");
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => throw new InvalidOperationException("Steamworks is not initialized.");
        /// <summary>
        /// Ignores the call, whereas Steamworks.NET throws while Steam is not initialized. The
        /// lobby calls below also throw there; here they give a default ID or do nothing.
        /// </summary>
        public static void ActivateGameOverlayInviteDialog(CSteamID lobby) { }
    }

    public static class SteamMatchmaking
    {
        public static CSteamID GetLobbyOwner(CSteamID lobby) => default;
        public static void LeaveLobby(CSteamID lobby) { }
    }

    public static class SteamUserStats
    {
        static readonly Dictionary<string, int> stats = new();
        static readonly HashSet<string> achievements = new();
        public static bool GetStat(string name, out int value) => stats.TryGetValue(name, out value);
        public static bool SetStat(string name, int value) { stats[name] = value; return true; }
        public static bool GetAchievement(string name, out bool achieved) { achieved = achievements.Contains(name); return true; }
        public static bool SetAchievement(string name) => achievements.Add(name) || true;
        public static bool StoreStats() => true;
    }
}

// Stand-in for PurrLobby: the lobby data the host holds (no lobby service here) and views shown by a ViewManager.
using System.Collections.Generic;
using UnityEngine;

namespace PurrLobby
{
    public struct Lobby
    {
        public string LobbyId { get; set; }
        public bool IsOwner { get; set; }
        public int MaxPlayers { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }

    // Host entry point: set CurrentLobby to act as if a Steam lobby had been joined.
    public class LobbyDataHolder : MonoBehaviour
    {
        public Lobby CurrentLobby { get; set; }
    }

    public class View : MonoBehaviour { }

    // Its views are the View components below it; a shown view is active, hidden ones inactive.
    public class ViewManager : MonoBehaviour
    {
        public void ShowView(View view, bool hideOthers = true)
        {
            if (hideOthers)
                foreach (var v in GetComponentsInChildren<View>(true))
                    if (v != view) v.gameObject.SetActive(false);
            view.gameObject.SetActive(true);
        }
    }
}

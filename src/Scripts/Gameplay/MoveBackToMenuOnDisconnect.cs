/*
 * Sends the client back to a menu scene when its connection drops: it destroys the
 * NetworkManager's GameObject and loads the target scene. When the client never reached Connected,
 * it also queues an offline message for the menu.
 */
using PurrNet;
using PurrNet.Transports;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MoveBackToMenuOnDisconnect : MonoBehaviour
{
    [SerializeField] private NetworkManager networkManager;
    [SerializeField, PurrScene] private string _targetScene;

    private bool _everConnected;

    private void OnEnable()
    {
        networkManager.onClientConnectionState += OnClientConnectionState;

        // Replays the current state because a connection made before this component was enabled
        // raises no event. Disconnected is not replayed, so enabling while offline does not leave
        // the scene.
        ConnectionState initialState = networkManager.clientState;
        if (initialState != ConnectionState.Disconnected)
            OnClientConnectionState(initialState);
    }

    private void OnDisable()
    {
        networkManager.onClientConnectionState -= OnClientConnectionState;
    }

    private void OnClientConnectionState(ConnectionState state)
    {
        if (state == ConnectionState.Disconnected)
        {
            // Only a client that never connected gets the offline notice, so a drop after a real
            // session shows no message.
            if (!_everConnected)
                QueueMenuMessage.Set(MenuMessageType.Offline);

            if (networkManager)
                UnityProxy.Destroy(networkManager.gameObject);

            SceneManager.LoadSceneAsync(_targetScene);
        }
        else if (state == ConnectionState.Connected)
            _everConnected = true;
    }
}

/*
 * Shows a queued menu message once the menu loads: after one frame it consumes the message from
 * QueueMenuMessage and opens the matching view through the ViewManager, and does nothing when no
 * message is queued.
 */
using System;
using System.Collections;
using PurrLobby;
using UnityEngine;

public class MenuMessageTrigger : MonoBehaviour
{
    [SerializeField]
    private RectTransform _viewRoot;
    [SerializeField]
    private ViewManager _viewManager;
    [SerializeField]
    private View _kicked;
    [SerializeField]
    private View _banned;
    [SerializeField]
    private View _shutdown;
    [SerializeField]
    private View _offline;
    [SerializeField]
    private View _versionMismatch;

    private IEnumerator Start()
    {
        // Resumes after the first Update, so every scene object's Start, including the view
        // manager's, has already run.
        yield return null;

        // Consume clears the queue, so the message is shown only once even if the menu loads
        // again.
        var messageToDisplay = QueueMenuMessage.Consume();
        if (!messageToDisplay.HasValue)
            yield break;

        switch (messageToDisplay.Value)
        {
            case MenuMessageType.Kicked:
                _viewManager.ShowView(_kicked, true);
                break;
            case MenuMessageType.Banned:
                _viewManager.ShowView(_banned, true);
                break;
            case MenuMessageType.Shutdown:
                _viewManager.ShowView(_shutdown, true);
                break;
            case MenuMessageType.Offline:
                _viewManager.ShowView(_offline, true);
                break;
            case MenuMessageType.VersionMismatch:
                _viewManager.ShowView(_versionMismatch, true);
                break;
            // A MenuMessageType value without a case here throws.
            default: throw new ArgumentOutOfRangeException();
        }
    }
}

/*
 * Mutes and unmutes the local player's outgoing voice from push-to-talk input. Awake disables the
 * component when either reference is missing, and OnSpawned keeps it enabled only on the owning
 * client, so Update does its work for the owner alone.
 */
using PurrNet;
using PurrNet.Voice;
using UnityEngine;

public class PlayerVoiceSupport : NetworkIdentity
{
    [SerializeField]
    private PlayerInputManager inputManager;
    [SerializeField]
    private PurrNet.Voice.PurrVoicePlayer voicePlayer;
    /// <summary>
    /// Starts true so that, with push-to-talk on and the key up, the first Update sees a change and
    /// mutes.
    /// </summary>
    private bool _pushingToTalk = true;

    private void Awake()
    {
        if (!inputManager || !voicePlayer)
        {
            Debug.LogError("The PlayerVoiceSupport isn't setup properly! Fields aren't populated", this);
            enabled = false;
        }
    }

    protected override void OnSpawned()
    {
        base.OnSpawned();
        enabled = isOwner && inputManager && voicePlayer;
    }

    private void Update()
    {
        if (!isOwner)
            return;
        
        if (!AudioOptions.UsePushToTalk)
        {
            voicePlayer.muted = false;
            return;
        }
        
        // Re-mutes when something unmuted the player while the key is up, such as the branch above
        // after push-to-talk was switched off and back on.
        if (!voicePlayer.muted && !inputManager.pushToTalk)
            voicePlayer.muted = true;
        
        
        if (inputManager.pushToTalk == _pushingToTalk)
            return;
        
        _pushingToTalk = inputManager.pushToTalk;
        voicePlayer.muted = !_pushingToTalk;
    }
    
}

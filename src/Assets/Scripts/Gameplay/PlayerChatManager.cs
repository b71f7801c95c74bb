/*
 * Lets the owning player type a chat line and shows it on every copy of that player. EnterInput
 * toggles between opening the field and sending. A non-empty message goes through a server RPC
 * that rebroadcasts it to observers. Each receiver animates a bubble in, filters the text for
 * profanity, holds it for five seconds, then shrinks it away.
 */
using System.Collections;
using Crosstales.BWF.Util;
using PurrNet;
using PurrNet.Packing;
using PurrNet.Transports;
using TMPro;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;

[Preserve]
public class PlayerChatManager : NetworkBehaviour
{
    [SerializeField] private TMP_Text messagePopUp;
    [SerializeField] private TMP_Text typedText;
    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private Crosstales.BWF.Model.Enum.ManagerMask textMask;
    [SerializeField] private string[] sources;
    private float popUpLerp = 5;
    
    private Coroutine messageCoroutine;
    
    private PlayerInputManager playerInputManager;
    
    private bool isTyping;
    
    private void Start()
    {
        playerInputManager = GetComponent<PlayerInputManager>();
    }
    
    public void EnterInput()
    {
        // The same action opens the field on the first call and sends on the second.
        isTyping = !isTyping;
        if (isTyping)
        {
            EnableTyping();
        }
        else
        {
            SendMessage();
        }
    }
    
    public void EnableTyping()
    {
        // Gameplay input is switched off while typing; DisableTyping turns it back on.
        playerInputManager.SecondaryToggleInput(false);
        
        inputField.gameObject.SetActive(true);
        inputField.ActivateInputField();
        inputField.Select();
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(inputField.transform.parent.GetComponent<RectTransform>());
        
        AudioManager.instance.Play("Button Hover", inputField.transform.parent);
    }
        
    public void DisableTyping()
    {
        isTyping = false;
        
        playerInputManager.SecondaryToggleInput(true);
        
        inputField.DeactivateInputField(true);
        inputField.text = "";
        inputField.gameObject.SetActive(false);
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(inputField.transform.parent.GetComponent<RectTransform>());  
    }
    
    private string ProfanityCheck(string message) =>  Crosstales.Common.Util.Singleton<Crosstales.BWF.BWFManager>.Instance.ReplaceAll(message, textMask, sources);
    
    public void SendMessage()
    {
        // The text is captured before DisableTyping, which clears the field.
        ChatMessage chatMessage = new ChatMessage
        {
            message = inputField.text
        };
        
        DisableTyping();
        AudioManager.instance.Play("Button Click", inputField.transform.parent);
        // An empty line still closes the field, but nothing is sent.
        if(chatMessage.message != string.Empty)
            ServerSendMessage(chatMessage);
    }
    
    [ServerRpc(requireOwnership:true, RunLocally = true)]
    private void ServerSendMessage(ChatMessage data)
    {
        // The server only relays the message; it is not filtered at this point.
        ClientRecieveMessage(data);
    }
    
    [ObserversRpc(Channel.ReliableOrdered, runOffline:true, RunLocally = true)]
    private void ClientRecieveMessage(ChatMessage data)
    {
        // A newer message cancels the running animation. DisplayMessage restarts from zero scale,
        // so a half-shown bubble does not linger.
        if(messageCoroutine != null)
            StopCoroutine(messageCoroutine);
        
        messageCoroutine = StartCoroutine(DisplayMessage(data.message));
    }
    
    private IEnumerator DisplayMessage(string message)
    {
        // The owner sees the text in its own typed-text element, while other players see the
        // pop-up.
        Transform target = isOwner ? typedText.transform : messagePopUp.transform.parent;
        TMP_Text text = isOwner ? typedText : messagePopUp;
        
        AudioManager.instance.Play("Button Hover", target);
        target.gameObject.SetActive(true);
        target.localScale = Vector3.zero;
        
        text.text = "";
        
        // With popUpLerp 5 and 0.016 s frames, each step closes 8% of the gap, so growing to 0.95
        // takes about 36 frames. The text appears only once the bubble is fully grown.
        while (target.localScale.x < 0.95f)
        {
            target.localScale = Vector3.Lerp(target.localScale, Vector3.one, popUpLerp * Time.deltaTime);
            yield return null;
        }

        target.localScale = Vector3.one;
        // Filtering runs on each receiver at display time.
        text.text = ProfanityCheck(message);
        
        yield return new WaitForSeconds(5);
        
        while (target.localScale.x > 0.05f)
        {
            target.localScale = Vector3.Lerp(target.localScale, Vector3.zero, popUpLerp * Time.deltaTime);
            yield return null;
        }
        
        target.localScale = Vector3.zero;

        target.gameObject.SetActive(false);
    }
}

/// <summary>
/// Struct containing data of a message.
/// </summary>
public struct ChatMessage : IPackedAuto
{
    public string message;
}

/*
 * Shows a short HUD message. StartPopUp sets the text, its color and a feedback sound, then runs a
 * coroutine that grows the text in, holds it for waitTime seconds and shrinks it away, with the
 * canvas alpha following the x scale. Starting a new pop-up stops the running coroutine, so only
 * one animation drives the text at a time.
 */
using System.Collections;
using PurrNet;
using TMPro;
using UnityEngine;

/// <summary>
/// This script handles hud pop ups (messages).
/// </summary>
public class PlayerHudPopUps : MonoBehaviour
{
    [SerializeField] private TMP_Text popUp;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private float popUpEaseIn;
    [SerializeField] private float waitTime;
    [SerializeField] private float popUpFadeOut;
    [SerializeField] private Color badColor;

    private Coroutine currentPopUp;
    
    private IEnumerator PopUp()
    {
        // Lerping toward one with popUpEaseIn * deltaTime closes a fixed share of the remaining
        // gap each frame, so the loop stops at 0.95 and snaps to one. With ease 5 and a 0.02 s
        // frame, each frame closes 10% of the gap.
        while (popUp.transform.localScale.x < 0.95f)
        {
            popUp.transform.localScale = Vector3.Lerp(popUp.transform.localScale, Vector3.one, popUpEaseIn * Time.deltaTime);
            canvasGroup.alpha = popUp.transform.localScale.x;
            yield return new WaitForEndOfFrame();
        }

        popUp.transform.localScale = Vector3.one;
        canvasGroup.alpha = popUp.transform.localScale.x;
        yield return new WaitForSeconds(waitTime);
        
        // Uses the length of the whole scale vector, so it stops below 0.05; alpha is forced to
        // zero under 0.3 so the text is hidden before the tail of the shrink.
        while (popUp.transform.localScale.magnitude > 0.05f)
        {
            popUp.transform.localScale = Vector3.Lerp(popUp.transform.localScale, Vector3.zero, popUpFadeOut * Time.deltaTime); 
            canvasGroup.alpha = popUp.transform.localScale.x;

            if(canvasGroup.alpha < 0.3f)
                canvasGroup.alpha = 0f;
            
            yield return new WaitForEndOfFrame();
        }

        popUp.transform.localScale = Vector3.zero;
    }

    public void StartPopUp(string popUpText, bool isBadColor = false)
    {
        // Resetting the scale to zero makes the ease-in start from nothing, even when it cuts off
        // a pop-up still on screen.
        popUp.transform.localScale = Vector3.zero;
        popUp.text = popUpText;
        
        if (isBadColor)
        {
            popUp.color = badColor;
            AudioManager.instance.Play("Negative Feedback", transform);   
        }
        else
        {
            popUp.color = Color.white;
            AudioManager.instance.Play("Positive Feedback", transform);
        }
        
        if(currentPopUp != null) 
            StopCoroutine(currentPopUp);
        currentPopUp = StartCoroutine(PopUp());
    }
    
}

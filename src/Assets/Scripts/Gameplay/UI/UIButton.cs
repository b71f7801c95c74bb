/*
 * Adds hover feedback to a Button. Entering plays a hover sound and sets isHovering, and leaving
 * clears it; Update enlarges the object and shows an optional child named Outline while it is
 * hovered or not interactable. Pointer enter and exit are ignored when the button is not
 * interactable or still locked, and a locked button stays at normal scale with its outline hidden.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    private GameObject outline;
    private Button button;
    [HideInInspector] public bool isHovering = false;
    
    [SerializeField] private float hoverScale = 1.1f; 

    private ButtonSteamAchievementLock steamLock;

    private void OnEnable()
    {
        // The outline is optional; without a child named Outline only the scale changes.
        if (transform.Find("Outline") != null)
        {
            outline = transform.Find("Outline").gameObject;
        }
        
        button = GetComponent<Button>();
        // Re-enabling starts un-hovered, and OnDisable also clears the flag, so a button disabled
        // under the pointer does not come back enlarged.
        isHovering = false;

        if (TryGetComponent(out ButtonSteamAchievementLock steamLockRef))
            steamLock = steamLockRef;
    }

    private void OnDisable()
    {
        isHovering = false;
    }

    public void OnPointerDown(PointerEventData eventData) {}
    public void OnPointerUp(PointerEventData eventData) {}
    
    public void OnPointerClick(PointerEventData eventData)
    {
        // The click sound plays before the interactable and lock checks, so it sounds for disabled
        // and locked buttons as well.
        if (AudioManager.instance != null)
        {
            AudioManager.instance.Play("Button Click", Camera.main.transform);
        }
        
        if (!button.IsInteractable())
        {
            return;
        }
        
        if(steamLock != null)
        {
            if (!steamLock.achievementUnlocked)
            {
                return;
            }
        }
    }
     
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!button.IsInteractable())
        {
            return;
        }
        
        if(steamLock != null)
        {
            if (!steamLock.achievementUnlocked)
            {
                return;
            }
        }
        
        isHovering = true;
        
        if (AudioManager.instance != null)
        {
            AudioManager.instance.Play("Button Hover", Camera.main.transform);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!button.IsInteractable())
        {
            return;
        }

        if (steamLock != null)
        {
            if (!steamLock.achievementUnlocked)
            {
                return;
            }
        }
        
        isHovering = false;
    }

    private void Update()
    {
        if (steamLock != null)
        {
            if (!steamLock.achievementUnlocked)
            {
                if (outline != null)
                    outline.gameObject.SetActive(false);
                transform.localScale = Vector3.one;
                return;
            }
        }
        
        // Because the hover flag is dropped here, a button made non-interactable while hovered
        // needs a fresh pointer enter to hover again.
        if (!button.IsInteractable())
        {
            isHovering = false;
        }

        if (outline != null)
        {
            outline.gameObject.SetActive(isHovering || !button.IsInteractable());
        }

        // Example: with hoverScale 1.1, a hovered or non-interactable button is scaled to (1.1,
        // 1.1, 1.1), and otherwise to (1, 1, 1).
        transform.localScale = (isHovering || !button.IsInteractable())
            ? Vector3.one * hoverScale
            : Vector3.one;
    }
}

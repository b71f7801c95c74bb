/*
 * A clickable tab that asks its TabGroup to select it when clicked or when UpdateTab is called; on
 * Start it caches its Button and any achievement lock component, which the group checks.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(UIButton))]
public class TabButton : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// The panel the group shows when this tab is selected.
    /// </summary>
    public GameObject tab;
    [HideInInspector] public Button button;
    [HideInInspector] public ButtonSteamAchievementLock steamLock;
    [HideInInspector] public TabGroup tabGroup;
    
    public void OnPointerClick(PointerEventData eventData)
    {
        tabGroup.OnTabSelected(this);
    }

    public void UpdateTab()
    {
        tabGroup.OnTabSelected(this);
    }

    private void Start()
    {
        button = GetComponent<Button>();
        if(TryGetComponent(out ButtonSteamAchievementLock lockRef))
            steamLock = lockRef;
    }
}

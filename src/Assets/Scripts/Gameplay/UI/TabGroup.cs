/*
 * Selects one tab at a time among the TabButtons on its direct children. Selecting hides every
 * panel and re-enables the buttons, then disables the chosen button and shows its panel. Locked
 * tabs can't be selected and their buttons stay non-interactable.
 */
using System.Collections.Generic;
using UnityEngine;

public class TabGroup : MonoBehaviour
{
    [HideInInspector] 
    public List<TabButton> tabButtons;

    private void Awake()
    {
        Init();
    }

    private void OnEnable() {
        Init();
    }

    public void Init() {
        // Only direct children are scanned, not deeper descendants.
        for(int i = 0; i < transform.childCount; ++i) {
            if(transform.GetChild(i).TryGetComponent(out TabButton tabButton))
                Subscribe(tabButton);
        }
    }

    public void Subscribe(TabButton button)
    {
        tabButtons ??= new List<TabButton>();

        button.tabGroup = this;
        tabButtons.Add(button);
    }
    
    public void OnTabSelected(TabButton button)
    {
        // A tab whose achievement lock is not unlocked is ignored, and the current selection
        // stays.
        if (button.steamLock != null && !button.steamLock.achievementUnlocked)
        {
            return;
        }

        ResetTabs();
        
        if (button.button != null)
            button.button.interactable = false;
        
        if (button.tab != null)
            button.tab.gameObject.SetActive(true);
    }

    public void ResetTabs()
    {
        foreach (var button in tabButtons)
        {
            if (button.button != null)
                button.button.interactable = true;

            if (button.steamLock != null && !button.steamLock.achievementUnlocked)
                button.button.interactable = false;

            if (button.tab != null)
                button.tab.gameObject.SetActive(false);
        }
    }
}

/*
 * Lets a selectable inventory button page the inventory list up, down or both when directional
 * input arrives while it is selected. Selection state comes from the EventSystem select and
 * deselect callbacks, and Update counts frames while selected, so a move scrolls only after fifty
 * selected frames. Subscribe and UnSubscribe attach the move handlers to the input singleton
 * according to canScrollPage; Start, enable, disable and destroy call them. Each handler also
 * checks the inventory singleton's scroll flag before scrolling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

public class ButtonInventoryScroll : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    private Button thisButton;

    public bool buttonIsSelected;

    /// <summary>
    /// Frames spent selected, reset to zero on any unselected frame; OnMoveUp and OnMoveDown both
    /// need at least 50.
    /// </summary>
    public float buttonTimer;

    public enum CanScrollPage
    {
        CanScrollUp,
        CanScrollDown,
        CanScrollBoth,
    }
    public CanScrollPage canScrollPage;
    /// <summary>
    /// defaultNav is the button's navigation as found in Start; disabledNav gets navigation mode
    /// None there.
    /// </summary>
    Navigation defaultNav, disabledNav;

    void Start()
    {
        thisButton = gameObject.GetComponent<Button>();
        // Unity runs OnEnable before Start, so the handlers are already attached here. Subscribe
        // unsubscribes first, so this second call does not register them twice.
        Subscribe();

        defaultNav = thisButton.navigation;
        disabledNav.mode = Navigation.Mode.None;
    }

    private void Update()
    {
        if (buttonIsSelected)
        {
            buttonTimer++;
        }

        if (!buttonIsSelected)
        {
            buttonTimer = 0;
        }
    }

    void OnEnable()
    {
        Subscribe();
    }

    void OnDisable()
    {
        UnSubscribe();
    }

    void OnDestroy()
    {
        // When the input singleton is already gone, unsubscribing is skipped.
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            UnSubscribe();
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        buttonIsSelected = true;
    }

    public void OnDeselect(BaseEventData data)
    {
        buttonIsSelected = false;
    }

    public void OnMoveUp()
    {
        if (buttonTimer < 50)
        {
            return;
        }
        // Needs both the EventSystem's current selection and the OnSelect flag, a mode other than
        // down-only, and the inventory's scrollUpPossible flag.
        if(EventSystem.current.currentSelectedGameObject == gameObject && buttonIsSelected && canScrollPage != CanScrollPage.CanScrollDown && MonoSingleton<DelusionInventory>.Instance.scrollUpPossible)
        {
            MonoSingleton<DelusionInventory>.Instance.ScrollUpList();
        }
    }

    public void OnMoveDown()
    {
        if (buttonTimer < 50)
        {
            return;
        }
        if(EventSystem.current.currentSelectedGameObject == gameObject && buttonIsSelected && canScrollPage != CanScrollPage.CanScrollUp && MonoSingleton<DelusionInventory>.Instance.scrollDownPossible)
        {
            MonoSingleton<DelusionInventory>.Instance.ScrollDownList();
        }
    }

    void Subscribe()
    {
        // Removing first keeps one registration per handler, since Subscribe runs from both
        // OnEnable and Start.
        UnSubscribe();
        switch (canScrollPage)
        {
            case CanScrollPage.CanScrollUp:
                MonoSingleton<DelusionInput>.Instance.DirectionMovedUp += OnMoveUp;
                break;
            case CanScrollPage.CanScrollDown:
                MonoSingleton<DelusionInput>.Instance.DirectionMovedDown += OnMoveDown;
                break;
            case CanScrollPage.CanScrollBoth:
                MonoSingleton<DelusionInput>.Instance.DirectionMovedUp += OnMoveUp;
                MonoSingleton<DelusionInput>.Instance.DirectionMovedDown += OnMoveDown;
                break;
        }
    }

    void UnSubscribe()
    {
        switch (canScrollPage)
        {
            case CanScrollPage.CanScrollUp:
                if (MonoSingleton<DelusionInput>.Instance != null)
                {
                    MonoSingleton<DelusionInput>.Instance.DirectionMovedUp -= OnMoveUp;
                }
                break;
            case CanScrollPage.CanScrollDown:
                if (MonoSingleton<DelusionInput>.Instance != null)
                {
                    MonoSingleton<DelusionInput>.Instance.DirectionMovedDown -= OnMoveDown;
                }
                break;
            case CanScrollPage.CanScrollBoth:
                if (MonoSingleton<DelusionInput>.Instance != null)
                {
                    MonoSingleton<DelusionInput>.Instance.DirectionMovedUp -= OnMoveUp;
                }
                if (MonoSingleton<DelusionInput>.Instance != null)
                {
                    MonoSingleton<DelusionInput>.Instance.DirectionMovedDown -= OnMoveDown;
                }
                break;
        }
    }
}

/*
 * Scrolls the inventory list up on an up-direction input event, but only when this object is the
 * selected UI element, has been selected for at least five frames, and the inventory reports that
 * scrolling up is possible.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;

using UnityEngine.UI;

public class ButtonInvScrollUp : MonoBehaviour
{
    float buttonTimer;
    public bool isDialogueBtn;

    void Start()
    {
        MonoSingleton<DelusionInput>.Instance.DirectionMovedUp += OnMove;
    }
    void OnDestroy()
    {
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            MonoSingleton<DelusionInput>.Instance.DirectionMovedUp -= OnMove;
        }
    }

    void Update()
    {
        if (EventSystem.current.currentSelectedGameObject == this.gameObject)
        {
            // Frame counter; any frame without selection puts it back to zero.
            buttonTimer++;
        }

        if (EventSystem.current.currentSelectedGameObject != this.gameObject)
        {
            buttonTimer = 0;
        }
    }

    public void OnMove()
    {
        if (buttonTimer < 5)
        {
            return;
        }

        if (EventSystem.current.currentSelectedGameObject != this.gameObject)
        {
            return;
        }
       
        ScrollLogic();

    }

    void ScrollLogic()
    {
        // The scroll-possible check sits here, so it runs only after OnMove's timer and selection
        // checks pass.
        if (MonoSingleton<DelusionInventory>.Instance.scrollUpPossible)
        {
            MonoSingleton<DelusionInventory>.Instance.ScrollUpList();
        }
    }
}

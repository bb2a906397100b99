/*
 * Scrolls the inventory list down when a down-direction input event fires while this object is the
 * selected UI element, has stayed selected for at least five frames, and the inventory allows
 * scrolling down.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

public class ButtonInvScrollDown : MonoBehaviour
{
    float buttonTimer;
    public bool isDialogueBtn;

    void Start()
    {
        MonoSingleton<DelusionInput>.Instance.DirectionMovedDown += OnMove;
    }
    void OnDestroy()
    {
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            MonoSingleton<DelusionInput>.Instance.DirectionMovedDown -= OnMove;
        }
    }

    void Update()
    {
        if (EventSystem.current.currentSelectedGameObject == this.gameObject)
        {
            // Counts frames, not seconds, and starts over at zero on any frame where selection is
            // elsewhere.
            buttonTimer++;
        }

        if (EventSystem.current.currentSelectedGameObject != this.gameObject)
        {
            buttonTimer = 0;
        }
    }

    public void OnMove()
    {
        // Moves during the first five selected frames are dropped, e.g. a move on the third frame
        // after selection scrolls nothing.
        if (buttonTimer < 5)
        {
            return;
        }

        if (EventSystem.current.currentSelectedGameObject == this.gameObject && MonoSingleton<DelusionInventory>.Instance.scrollDownPossible)
        {
            ScrollLogic();
        }
    }

    void ScrollLogic()
    {
        MonoSingleton<DelusionInventory>.Instance.ScrollDownList();
    }
}

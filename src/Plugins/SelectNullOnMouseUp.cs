using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

// this script will basically prevent a button that was selected, from being in a "Selected" state
// when the mouse button is released

public class SelectNullOnMouseUp : MonoBehaviour
{

    void Update()
    {
        // Does nothing when no mouse is present, but assumes an EventSystem exists.
        if (Mouse.current != null)
        {
            GameObject selected = EventSystem.current.currentSelectedGameObject;

            if (selected != null && Mouse.current.leftButton.wasReleasedThisFrame)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }


    }
}

/*
 * Opens a book when used. It asks DelusionBooks to start bookID in bookState, and only if that
 * returns true plays the open animation and forces the player's view toward lookTarget. Every
 * BookUse listens to the same OnGUIExit event. bookIsActive makes sure only the book that opened
 * closes its animation and releases the forced look.
 */
using UnityEngine;

/// <summary>
/// Used to open a book when you click on it.
/// ASSIGNMENTS: ID of the book from the json file, a collider
/// </summary>
public class BookUse : UsableBase
{
    public string bookID;
    public BookState bookState;
    public Animator bookAnim;
    public Transform lookTarget;
    private bool bookIsActive;


    public override void OnStart()
    {
        base.OnStart();
    }

    private void OnEnable()
    {
        // Subscribed while enabled and removed in OnDisable, so a disabled book misses the GUI
        // exit.
        MonoSingleton<DelusionGUI>.Instance.OnGUIExit += GUIExit;
    }

    private void OnDisable()
    {
        if(MonoSingleton<DelusionGUI>.Instance != null)
        {
            MonoSingleton<DelusionGUI>.Instance.OnGUIExit -= GUIExit;
        }
    }

    public override void PlayerUse()
    {
        base.PlayerUse();

        TryOpenBook();
    }

    private void TryOpenBook()
    {
        // A false result leaves the book closed and the player's view free.
        if(MonoSingleton<DelusionBooks>.Instance.StartBook(bookID, bookState))
        {
            ActivateObject();
        }
    }

    private void GUIExit()
    {
        if (bookIsActive)
        {
            bookIsActive = false;
            bookAnim.SetBool("open", false);
            MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        }
    }
    
    private void StartBookOpen()
    {
        bookIsActive = true;
        bookAnim.SetBool("open", true);
        // Playing "open" jumps straight to that state rather than waiting for the bool to drive
        // the transition.
        bookAnim.Play("open");
        MonoSingleton<DelusionManager>.Instance.PlayerForcedLook(lookTarget);
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
        StartBookOpen();
    }
}

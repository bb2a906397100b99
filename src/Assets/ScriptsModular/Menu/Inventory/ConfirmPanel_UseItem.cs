// Confirm screen: use or equip the item picked in the journal (DelusionInventory.UseItemFromJournal).
public class ConfirmPanel_UseItem : ConfirmPanelStates
{
    public override void OnStart()
    {
        // The note key is also a text-file key, and the text found under it becomes the message.
        // When the key is empty, messageText keeps whatever value it already had.
        string noteKey = MonoSingleton<DelusionInventory>.Instance.itemToUseFromJournalNote;
        if (!string.IsNullOrEmpty(noteKey))
        {
            messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText(noteKey);
        }
        // This fallback applies when there is still no text: the key "CONFIRM_EQUIP_ITEM" gives
        // "Equip this item?", and any other key gives "Use this item?".
        if (string.IsNullOrEmpty(messageText))
        {
            if (noteKey == "CONFIRM_EQUIP_ITEM")
            {
                messageText = "Equip this item?";
            }
            else
            {
                messageText = "Use this item?";
            }
        }
    }

    public override void OnAccept()
    {
        MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
        // Closes the screen, then ConfirmJournalItem acts on the item picked in the journal.
        MonoSingleton<DelusionInventory>.Instance.ConfirmJournalItem();
    }

    public override void OnCancel()
    {
        MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
    }
}

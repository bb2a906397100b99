// Confirm screen: delete the save file of one slot.
public class ConfirmPanel_EraseData : ConfirmPanelStates
{
	/// <summary>
	/// The one slot that both the message and the erase act on, set once by the constructor.
	/// </summary>
	SaveSlot slotToErase;

	public ConfirmPanel_EraseData(SaveSlot slot)
	{
		slotToErase = slot;
	}
	public override void OnStart()
	{
		// A slot other than Save1 to Save3 still gets a generic message, so messageText is never
		// left unset.
		switch (slotToErase)
		{
			case SaveSlot.Save1:
				messageText = "Erase SAVE ONE? This cannot be undone.";
				break;
			case SaveSlot.Save2:
				messageText = "Erase SAVE TWO? This cannot be undone.";
				break;
			case SaveSlot.Save3:
				messageText = "Erase SAVE THREE? This cannot be undone.";
				break;
			default:
				messageText = "Erase this save? This cannot be undone.";
				break;
		}
	}
	public override void OnAccept()
	{
		// The screen closes first. RefreshSaveButtons then runs after EraseData, so the save
		// buttons are rebuilt from the slots as they are once the erase is done.
		MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
		MonoSingleton<DelusionSave>.Instance.EraseData(slotToErase);
		MonoSingleton<DelusionMenu>.Instance.RefreshSaveButtons();
	}
	public override void OnCancel()
	{
		MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
	}
}

// The state behind DelusionMenu's confirm screen: OnStart fills messageText, the confirm buttons
// (DelusionMenu.AcceptConfirmScreen / CancelConfirmScreen) call OnAccept / OnCancel, and each state
// closes the confirm screen itself.
public abstract class ConfirmPanelStates
{
	public string messageText;

	public abstract void OnStart();
	public abstract void OnAccept();
	public abstract void OnCancel();
}

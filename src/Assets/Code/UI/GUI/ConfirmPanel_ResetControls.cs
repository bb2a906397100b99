// Confirm screen: remove every remapped binding and store the (now empty) overrides.
public class ConfirmPanel_ResetControls : ConfirmPanelStates
{
	public override void OnStart()
	{
		messageText = "Reset all controls to their defaults?";
	}
	public override void OnAccept()
	{
		MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
		MonoSingleton<DelusionInput>.Instance.ResetAllOverrides();
		MonoSingleton<DelusionInput>.Instance.StoreControlOverrides();
	}
	public override void OnCancel()
	{
		MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
	}
}

// Confirm screen opened by DelusionSettings.SetResolution: keep the new resolution, or go back to the
// old one. DelusionSettings reverts by itself (and closes this screen) if nothing is chosen in 5 seconds.
public class ConfirmPanel_ChangeResolution : ConfirmPanelStates
{
	public override void OnStart()
	{
		messageText = "Keep this resolution? It will revert in 5 seconds.";
	}
	public override void OnAccept()
	{
		MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
		MonoSingleton<DelusionSettings>.Instance.KeepResolution();
		MonoSingleton<DelusionSettings>.Instance.SaveSettings();
	}
	public override void OnCancel()
	{
		MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
		MonoSingleton<DelusionSettings>.Instance.RevertResolution();
	}
}

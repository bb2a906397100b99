// Confirm screen: leave the game for the title screen (the menu scene is loaded and the game data reset).
public class ConfirmPanel_ReturnToTitle : ConfirmPanelStates
{
	public override void OnStart()
	{
		messageText = "Return to the title screen? Unsaved progress will be lost.";
	}
	public override void OnAccept()
	{
		MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
		MonoSingleton<DelusionMenu>.Instance.blackPanel.SetActive(false);
		MonoSingleton<DelusionGUI>.Instance.ToggleMenuCanvas(DelusionGUI.MenuState.title);
		MonoSingleton<DelusionManager>.Instance.ReturnToTitle();
	}
	public override void OnCancel()
	{
		MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
	}
}

/*
 * Asks whether to quit. Accepting closes the confirm screen, logs, then calls Application.Quit,
 * and cancelling only closes the screen.
 */
using UnityEngine;

// Confirm screen: quit the game.
public class ConfirmPanel_QuitGame : ConfirmPanelStates
{
	public override void OnStart()
	{
		messageText = "Quit the game?";
	}
	public override void OnAccept()
	{
		MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
		Debug.Log("Quitting game.");
		Application.Quit();
	}
	public override void OnCancel()
	{
		MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
	}
}

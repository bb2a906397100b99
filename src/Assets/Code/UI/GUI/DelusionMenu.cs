/*
 * Drives the title and pause menus by switching which panel GameObject is visible and recording it
 * in activeMenuPanel, so CancelMenuInput knows where backing out leads. The menu, load, options,
 * resolution and controls openers each call DisableAllPanels first, which also closes any confirm
 * dialog, then enable their panel and raise DelusionGUI's GUIChangeEvent. The controls screen
 * holds four key-binding pages cycled by the page-left and page-right input events. Yes/no dialogs
 * are ConfirmPanelStates objects: ActivateConfirmScreen stores one and shows its message, and the
 * accept and cancel buttons hand off to it.
 */
using UnityEngine;
using UnityEngine.UI;

#region MAIN CLASS
// Class to display options
public class DelusionMenu : MonoSingleton<DelusionMenu>
{

	//MAIN TYPES
	public enum ActiveMenuPanel { root, load, options, controls, resolution}; //Current menu we are in
	/// <summary>
	/// Pages of the controls screen, in the order ScrollControlsRight steps through them; the last
	/// wraps back to menus.
	/// </summary>
	public enum ActiveBindingPanel { menus, movement, actions, selection };

	[Header("Menu States")]
	public bool confirmScreenActive;
	/// <summary>
	/// Read by CancelMenuInput to decide where backing out goes: root closes a pause menu,
	/// resolution returns to options, and the others return to root.
	/// </summary>
	public ActiveMenuPanel activeMenuPanel;
	public ActiveBindingPanel activeBindingPanel;

	[Header("GUI Panels")]
	public GameObject titleScreen;
	public GameObject loadScreen;
	public GameObject pauseScreen;
	public GameObject optionsScreen;
	public GameObject optionsRoot;
	public GameObject optionsResolution;
	public GameObject controlScreen;
	public GameObject confirmScreen;
	public GameObject confirmCanvas;
	public GameObject blackPanel;
	
	[Header("Binding Panels")]
	public GameObject menusBindingPanel;
	public GameObject movementBindingPanel;
	public GameObject actionsBindingPanel;
	public GameObject selectionBindingPanel;

	[Header("Save Slots")]
	public Text[] saveSlotText;
	public GameObject[] eraseSaveButtons;

	[Header("Variables")]
	public Text confirmScreenText;

	DelusionInputAsset controls;
	/// <summary>
	/// The dialog currently shown, or null; DeactivateConfirmScreen clears it together with
	/// confirmScreenActive.
	/// </summary>
	protected ConfirmPanelStates confirmState;
	#endregion
	#region INITIALIZATION
	/// <summary>
	/// controls is only created in Init, so this relies on Init having run before the component is
	/// enabled.
	/// </summary>
	void OnEnable() {
		controls.Enable();
	}
	void OnDisable()
	{
		controls.Disable();
	}
	public override void Init() 
	{
		
		base.Init();
		controls = new DelusionInputAsset();

		// Page inputs fire whichever panel is open; the scroll methods ignore them outside the
		// controls screen.
		MonoSingleton<DelusionInput>.Instance.PageLeft += ScrollControlsLeft;
		MonoSingleton<DelusionInput>.Instance.PageRight += ScrollControlsRight;
		Debug.Log("Delusion Menu Init!");
	}
	#endregion
	#region MAIN MENU
	// Deactivate whichever menu we are inside.
	public void CancelMenuInput()
	{
		// Back input is ignored while input is disabled or no menu is showing.
		if (MonoSingleton<DelusionInput>.Instance.CheckInputActive() == false)
		{
			return;
		}
		if (MonoSingleton<DelusionGUI>.Instance.menuState == DelusionGUI.MenuState.inactive)
		{
			return;
		}
		// An open dialog takes priority: backing out closes it without changing the panel
		// underneath.
		if (confirmScreenActive == true) 
		{
			DeactivateConfirmScreen();
			return;
		}
		if(confirmState != null) 
		{
			DeactivateConfirmScreen();
			return;
		}

		switch (activeMenuPanel)
		{
			case (ActiveMenuPanel.root):
				// On the title screen the root panel is the bottom level, so back does nothing
				// there; only a pause menu gets closed.
				if (MonoSingleton<DelusionGUI>.Instance.menuState == DelusionGUI.MenuState.pause)
				{
					DeactivateMenu();
				}
				break;
			case (ActiveMenuPanel.load):
				ActivateMenu();
				break;
			case (ActiveMenuPanel.options):
				ActivateMenu();
				break;
			case (ActiveMenuPanel.controls):
				ActivateMenu();
				break;
			case (ActiveMenuPanel.resolution):
				// Resolution is a sub-page of options, so back goes one level up rather than to
				// root.
				ActivateOptionsScreen();
				break;
			default:
				if (activeMenuPanel == ActiveMenuPanel.root)
				{
					if (MonoSingleton<DelusionGUI>.Instance.menuState == DelusionGUI.MenuState.pause)
					{
						DeactivateMenu();
					}
				}
				else
				{
					ActivateMenu();
				}
				break;
		}
	}
	// Sets and activates panels for the main menu
	public void ActivateMenu()
	{
		DisableAllPanels();
		activeMenuPanel = ActiveMenuPanel.root;

		switch (MonoSingleton<DelusionGUI>.Instance.menuState)
		{
			case (DelusionGUI.MenuState.pause):

				pauseScreen.SetActive(true);
				blackPanel.SetActive(true);
				break ;
			case DelusionGUI.MenuState.title:

				titleScreen.SetActive(true);
				break ;
		}
		// The click sound is skipped when no DelusionAudio instance exists.
		if (MonoSingleton<DelusionAudio>.Instance != null)
		{
			MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuClick);
		}

		MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
	}
	public void DeactivateMenu()
	{
		Debug.Log("DeactivatingMenu");
		DisableAllPanels();
		activeMenuPanel = ActiveMenuPanel.root;
		// DisableAllPanels leaves blackPanel alone, so it is hidden here explicitly.
		MonoSingleton<DelusionGUI>.Instance.ToggleMenuCanvas(DelusionGUI.MenuState.inactive);
		blackPanel.SetActive(false);
	}
#endregion
	#region LOAD SCREEN

	public void ActivateLoadScreen()
	{
		DisableAllPanels();
		activeMenuPanel = ActiveMenuPanel.load;
		// Slot labels are refreshed each time the load screen opens, so saves written or erased
		// since the last visit show correctly.
		RefreshSaveButtons();
		loadScreen.SetActive(true);

		MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
	}
	#endregion
	#region OPTIONS SCREENS
	
	public void ActivateOptionsScreen()
	{
		DisableAllPanels();
		activeMenuPanel = ActiveMenuPanel.options;
		optionsScreen.SetActive(true);
		// optionsScreen is the shared frame; optionsRoot and optionsResolution are alternative
		// pages inside it, and DisableAllPanels turns both off so only one shows.
		optionsRoot.SetActive(true);
		MonoSingleton<DelusionSettings>.Instance.OnMenuEnabled();
		MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
	}
	public void ActivateResolutionScreen()
	{
		DisableAllPanels();
		activeMenuPanel = ActiveMenuPanel.resolution;
		optionsScreen.SetActive(true);
		optionsResolution.SetActive(true);
		MonoSingleton<DelusionSettings>.Instance.FillResolutionPanel();
		MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
	}
	#endregion
	#region CONTROLS SCREEN

		// Sets and activates panels for controls
	public void ActivateControlScreen()
	{
		DisableAllPanels();
		activeMenuPanel = ActiveMenuPanel.controls;
		// The controls screen always opens on the movement page, whichever page was viewed last.
		EnableBindingPanel(ActiveBindingPanel.movement);
		controlScreen.SetActive(true);
		MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
	}
	private void DisableAllBindingPanels()
	{
		menusBindingPanel.SetActive(false);
		movementBindingPanel.SetActive(false);
		actionsBindingPanel.SetActive(false);
		selectionBindingPanel.SetActive(false);
	}
	private void EnableBindingPanel(ActiveBindingPanel panel)
	{
		// Clears the UI selection, hides all four pages, then shows only the requested one and
		// records it in activeBindingPanel.
		MonoSingleton<DelusionGUI>.Instance.ClearSelectedObject();
		DisableAllBindingPanels();
		switch (panel)
		{
			case (ActiveBindingPanel.menus):
				activeBindingPanel = ActiveBindingPanel.menus;
				menusBindingPanel.SetActive(true);
				break;
			case (ActiveBindingPanel.movement):
				activeBindingPanel = ActiveBindingPanel.movement;
				movementBindingPanel.SetActive(true);
				break;
			case (ActiveBindingPanel.actions):
				activeBindingPanel = ActiveBindingPanel.actions;
				actionsBindingPanel.SetActive(true);
				break;
			case (ActiveBindingPanel.selection):
				activeBindingPanel = ActiveBindingPanel.selection;
				selectionBindingPanel.SetActive(true);
				break;


		}
		MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();

	}
	public void ScrollControlsRight()
	{
		// e.g. with the movement page open, right goes to actions; from selection it wraps around
		// to menus.
		if(activeMenuPanel != ActiveMenuPanel.controls || MonoSingleton<DelusionGUI>.Instance.menuState == DelusionGUI.MenuState.inactive)
		{
			return;
		}

		switch (activeBindingPanel)
		{
			case (DelusionMenu.ActiveBindingPanel.menus):
				EnableBindingPanel(ActiveBindingPanel.movement); 
				break;
			case (DelusionMenu.ActiveBindingPanel.movement):
				EnableBindingPanel(ActiveBindingPanel.actions);
				break;
			case (DelusionMenu.ActiveBindingPanel.actions):
				EnableBindingPanel(ActiveBindingPanel.selection);
				break;
			case (DelusionMenu.ActiveBindingPanel.selection):
				EnableBindingPanel(ActiveBindingPanel.menus);
				break;

		}

	}
	public void ScrollControlsLeft()
	{
		// Mirror of ScrollControlsRight: e.g. from menus, left wraps around to selection.
		if (activeMenuPanel != ActiveMenuPanel.controls || MonoSingleton<DelusionGUI>.Instance.menuState == DelusionGUI.MenuState.inactive)
		{
			return;
		}

		switch (activeBindingPanel)
		{
			case (DelusionMenu.ActiveBindingPanel.menus):
				EnableBindingPanel(ActiveBindingPanel.selection);
				break;
			case (DelusionMenu.ActiveBindingPanel.movement):
				EnableBindingPanel(ActiveBindingPanel.menus);
				break;
			case (DelusionMenu.ActiveBindingPanel.actions):
				EnableBindingPanel(ActiveBindingPanel.movement);
				break;
			case (DelusionMenu.ActiveBindingPanel.selection):
				EnableBindingPanel(ActiveBindingPanel.actions);
				break;

		}


	}

	#endregion
	#region CONFIRM PANELS

	/// <summary>
	/// Also closes any confirm dialog and clears the UI selection, so a newly opened panel starts
	/// without a leftover dialog; blackPanel and the binding pages are left as they are.
	/// </summary>
	public void DisableAllPanels()
	{
		MonoSingleton<DelusionGUI>.Instance.ClearSelectedObject();
		titleScreen.SetActive(false);
		loadScreen.SetActive(false);
		pauseScreen.SetActive(false);
		optionsScreen.SetActive(false);
		controlScreen.SetActive(false);
		optionsResolution.SetActive(false);
		optionsRoot.SetActive(false);
		DeactivateConfirmScreen();
	}


	// Functions accessed by buttons to call these functions
	public void ActivateConfirm_Quit()
	{
		// Each button wrapper builds a fresh state object, so no dialog state object is reused
		// between openings.
		ActivateConfirmScreen(new ConfirmPanel_QuitGame());
	}
	public void ActivateConfirm_ResetControls()
	{
		ActivateConfirmScreen(new ConfirmPanel_ResetControls());
	}
	public void ActivateConfirm_ReturnTitle()
	{
		ActivateConfirmScreen(new ConfirmPanel_ReturnToTitle());
	}
	public void ActivateConfirm_EraseSlot1()
	{
		// The three erase buttons differ only in the SaveSlot passed to ConfirmPanel_EraseData.
		ActivateConfirmScreen(new ConfirmPanel_EraseData(SaveSlot.Save1));
	}
	public void ActivateConfirm_EraseSlot2()
	{
		ActivateConfirmScreen(new ConfirmPanel_EraseData(SaveSlot.Save2));
	}
	public void ActivateConfirm_EraseSlot3()
	{
		ActivateConfirmScreen(new ConfirmPanel_EraseData(SaveSlot.Save3));
	}
	public void ActivateConfirm_ChangeResolution()
	{
		ActivateConfirmScreen(new ConfirmPanel_ChangeResolution());
	}
	public void ActivateConfirm_UseItem()
	{
		ActivateConfirmScreen(new ConfirmPanel_UseItem());
	}

	// BASE function for calling confirm screens
	public void ActivateConfirmScreen(ConfirmPanelStates state)
	{
		confirmState = state;
		confirmCanvas.SetActive(true);
		confirmScreen.SetActive(true);
		confirmScreenActive = true;
		MonoSingleton<DelusionGUI>.Instance.ClearSelectedObject();
		// OnStart runs before messageText is read, so any text the state sets in OnStart is what
		// appears.
		confirmState.OnStart();
		confirmScreenText.text = confirmState.messageText;
		MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
	}
	/// <summary>
	/// Does nothing without an active dialog; otherwise what cancelling means is left to the state
	/// object.
	/// </summary>
	public void CancelConfirmScreen()
	{
		if (confirmState == null)
			return;

		confirmState.OnCancel();
	}
	public void AcceptConfirmScreen()
	{
		if (confirmState == null)
			return;

		confirmState.OnAccept();
	}
	/// <summary>
	/// Clearing both confirmState and confirmScreenActive is what lets CancelMenuInput stop
	/// treating back as closing a dialog.
	/// </summary>
	public void DeactivateConfirmScreen()
	{
		confirmState = null;
		confirmScreen.SetActive(false);
		confirmScreenActive = false;
		MonoSingleton<DelusionGUI>.Instance.ClearSelectedObject();
	}
	#endregion
	#region SAVE SCREEN
	/// <summary>
	/// Indices 0, 1 and 2 of saveSlotText and eraseSaveButtons map to Save1, Save2 and Save3, so
	/// both arrays need at least three entries. A saved slot reads e.g. "SAVE TWO - 5 Delusions"
	/// using CheckComplete's value and shows its erase button; an empty one reads "[Empty Slot]"
	/// with the button hidden.
	/// </summary>
	public void RefreshSaveButtons()
	{
		if (MonoSingleton<DelusionSave>.Instance.CheckFile(SaveSlot.Save1) == true)
		{
			saveSlotText[0].text = "SAVE ONE - " + MonoSingleton<DelusionSave>.Instance.CheckComplete(SaveSlot.Save1) + " Delusions";
			eraseSaveButtons[0].SetActive(true);
		}
		else
		{
			saveSlotText[0].text = "[Empty Slot]";
			eraseSaveButtons[0].SetActive(false);
		}
		if (MonoSingleton<DelusionSave>.Instance.CheckFile(SaveSlot.Save2) == true)
		{
			saveSlotText[1].text = "SAVE TWO - " + MonoSingleton<DelusionSave>.Instance.CheckComplete(SaveSlot.Save2) + " Delusions";
			eraseSaveButtons[1].SetActive(true);
		}
		else
		{
			saveSlotText[1].text = "[Empty Slot]";
			eraseSaveButtons[1].SetActive(false);
		}
		if (MonoSingleton<DelusionSave>.Instance.CheckFile(SaveSlot.Save3) == true)
		{
			saveSlotText[2].text = "SAVE THREE - " + MonoSingleton<DelusionSave>.Instance.CheckComplete(SaveSlot.Save3) + " Delusions";
			eraseSaveButtons[2].SetActive(true);
		}
		else
		{
			saveSlotText[2].text = "[Empty Slot]";
			eraseSaveButtons[2].SetActive(false);
		}
	}
	#endregion
}

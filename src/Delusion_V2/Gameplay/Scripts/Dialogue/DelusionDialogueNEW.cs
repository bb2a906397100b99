/*
 * A singleton entry point for starting dialogues, which owns the dialogue database, the
 * DelusionDialogueController that runs a conversation, and the panel that shows it. On Start it
 * makes sure a controller and a panel exist, sets up and shows the panel, then hides the general
 * GUI one frame later. ActivateDialogue and ActivateDialogueByTitle look up a root node by ID or
 * by title, pass it to the controller with SetData and then call StartDialogue, in that order. The
 * controller reads TextProgression and TextProgressionSpeed whenever it shows text.
 */
using System.Collections;
using UnityEngine;

public class DelusionDialogueNEW : MonoSingleton<DelusionDialogueNEW>
{
    public DialogueSystemDB DialogueDatabase;
    internal DelusionDialogueController DialogueController;

    /// <summary>
    /// Seconds the controller waits before revealing each further character.
    /// </summary>
    public float TextProgressionSpeed = 0.1f;
    /// <summary>
    /// When false, the controller shows each node's full text at once instead of revealing it
    /// character by character.
    /// </summary>
    public bool TextProgression = true;

    public DialoguePanelController DialogueControllerPanel;
    public GameObject PanelsCanvas;


    // Start is called before the first frame update
    public void Start()
    {
        // Added at runtime when none is assigned in the inspector, so later activation calls find
        // a controller once Start has run.
        if (DialogueController == null)
            DialogueController = gameObject.AddComponent<DelusionDialogueController>();

        if (DialogueControllerPanel == null)
            DialogueControllerPanel = FindObjectOfType<DialoguePanelController>();

        if (DialogueControllerPanel != null)
        {
            DialogueControllerPanel.SetupPanel();
            DialogueControllerPanel.gameObject.SetActive(true);

            // deactivate gui if active
            StartCoroutine(DelayedDeactivateGUI());
        }
    }

    IEnumerator DelayedDeactivateGUI()
    {
        // Unity treats this yielded value as a one-frame wait, so DeactivateGUI runs on the next
        // frame.
        yield return 1; // wait 1 frame
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
    }

    public void ActivateDialogue(string DialogueID, string SpeakerTagOverride = null)
    {
        if (DialogueDatabase == null)
        {
            Debug.LogError("No Dialogue Database attached!");
            return;
        }

        if (DialogueController == null)
        {
            Debug.LogError("No Dialogue Controller attached!");
            return;
        }

        // An already active dialogue only causes a warning; the new data below replaces it.
        if (DialogueController.GetMainData() != null)
        {
            Debug.LogWarning("Current dialogue active with ID: " + DialogueController.GetMainData().ID);
        }

        DialogueNodeData NewData = DialogueDatabase.GetDialogueData(DialogueID, true);
        if (NewData == null)
        {
            Debug.LogError("No Dialogue in database with ID: " + DialogueID);
            return;
        }

        DialogueController.SetData(NewData, SpeakerTagOverride);
        DialogueController.StartDialogue();
    }

    public void ActivateDialogueByTitle(string DialogueTitle, string SpeakerTagOverride = null)
    {
        if (DialogueDatabase == null)
        {
            Debug.LogError("No Dialogue Database attached!");
            return;
        }

        if (DialogueController == null)
        {
            Debug.LogError("No Dialogue Controller attached!");
            return;
        }

        if (DialogueController.GetMainData() != null)
        {
            Debug.LogWarning("Current dialogue active with Title: " + DialogueController.GetMainData().Title);
        }

        DialogueNodeData NewData = DialogueDatabase.GetDialogueDataByTitle(DialogueTitle, true);
        // Unlike ActivateDialogue, a failed title lookup also releases the player's forced look
        // and hides the GUI.
        if (NewData == null)
        {
            Debug.LogError("No Dialogue in database with Title: " + DialogueTitle);
            MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
            MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
            return;
        }

        // HUD - dialogue - this prevents GUI getting switched of while starting another dialogue as EnterSpeech hides it
        MonoSingleton<DelusionGUI>.Instance.ActivateDialogueSpeech();

        DialogueController.SetData(NewData, SpeakerTagOverride);
        DialogueController.StartDialogue();
    }

    public void ActivateCharacterName(bool isVisible, string nameDataTag, bool nameIsKnown)
    {
        Debug.Log("ActivateCharacterName, nameIsKnown == " + nameIsKnown);

        string actualName;
        // When the name is unknown, the panel shows the text stored under NPC_NONE instead of the
        // speaker's name.
        if (nameIsKnown)
        {
            actualName = MonoSingleton<DelusionTextFiles>.Instance.GetText(nameDataTag);
        }
        else
        {
            actualName = MonoSingleton<DelusionTextFiles>.Instance.GetText("NPC_NONE");
        }

        DialogueControllerPanel.EnableNPCName(actualName, isVisible);
    }

}

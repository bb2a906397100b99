/*
 * Keeps a dialogue panel in step with the dialogue controller reached through the
 * DelusionDialogueNEW singleton. SetupPanel must run once before dialogue starts, because it
 * subscribes to the controller's start, change, text-update and finish events and wires every
 * button. Each node change switches the speech or choice layout in DelusionGUI and
 * DelusionCharPanels, then refreshes the node text and fills three choice buttons from a scrolling
 * window of choices. The window start, m_startingChoiceIndex, is shared by the arrow handlers and
 * the choice clicks, so the second button with a window start of 2 selects choice index 3.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class DialoguePanelController : MonoBehaviour
{
    [Header("Main Panels")]
    public GameObject MainPanel;
    public GameObject SpeechActionsPanel;
    public GameObject ChoiceArrowsPanel;
    public GameObject CharacterNamePanel;

    [Header("Buttons")]
    public Button DialogueChoice1_Btn;
    public Button DialogueChoice2_Btn;
    public Button DialogueChoice3_Btn;
    public Button SpeechBack_Btn;
    public Button SpeechExit_Btn;
    public Button SpeechTrade_Btn;
    public Button DialogueChoiceUp_Btn;
    public Button DialogueChoiceDn_Btn;

    [Header("Texts")]
    public TextMeshProUGUI DialogueText;
    public TextMeshProUGUI DialogueChoice1_Txt;
    public TextMeshProUGUI DialogueChoice2_Txt;
    public TextMeshProUGUI DialogueChoice3_Txt;
    public TextMeshProUGUI CharacterName_Txt;

    /// <summary>
    /// First choice index shown on button 1. UpdateChoicePanels resets it to 0 for every new node,
    /// and the arrow buttons move it.
    /// </summary>
    private int m_startingChoiceIndex;
    /// <summary>
    /// Uses += and AddListener with no matching removal, so a second call makes every handler run
    /// twice per event or click.
    /// </summary>
    public void SetupPanel()
    {
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.OnDialogueStarted += DialogueController_OnDialogueStarted;
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.OnDialogueFinished += DialogueController_OnDialogueFinished;
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.OnDialogueChanged += DialogueController_OnDialogueChanged;
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.OnDialogueTextUpdate += DialogueController_OnDialogueTextUpdate;

        DialogueChoice1_Btn.onClick.AddListener(() => OnChoice1Click());
        DialogueChoice2_Btn.onClick.AddListener(() => OnChoice2Click());
        DialogueChoice3_Btn.onClick.AddListener(() => OnChoice3Click());

        SpeechBack_Btn.onClick.AddListener(() => OnDlgBackClick());
        SpeechExit_Btn.onClick.AddListener(() => OnDlgExitClick());
        SpeechTrade_Btn.onClick.AddListener(() => OnDlgTradeClick());

        DialogueChoiceUp_Btn.onClick.AddListener(() => OnChoiceUpClick());
        DialogueChoiceDn_Btn.onClick.AddListener(() => OnChoiceDnClick());
    }
    private void DialogueController_OnDialogueStarted()
    {
        UpdateChoicePanels();
    }

    private void UpdateChoicePanels()
    {
        m_startingChoiceIndex = 0;
        // A branching node shows the choice layout in both DelusionGUI and DelusionCharPanels, and
        // any other node shows the speech layout. The check runs twice and reads the same
        // controller state both times.
        if (MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.IsBranchingNode())
        {
            MonoSingleton<DelusionGUI>.Instance.ActivateDialogueChoice();
        }
        else
        {
            MonoSingleton<DelusionGUI>.Instance.ActivateDialogueSpeech();
        }
        if (MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.IsBranchingNode())
        {
            MonoSingleton<DelusionCharPanels>.Instance.HideDialogueSpeech();
            MonoSingleton<DelusionCharPanels>.Instance.ActivateDialogueChoice();
        }
        else
        {
            MonoSingleton<DelusionCharPanels>.Instance.HideDialogueChoice();
            MonoSingleton<DelusionCharPanels>.Instance.ActivateDialogueSpeech();
        }

        // setup choice arrows 
        int curChoicesNum = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.CurrentChoicesNum;
        // Only three choice buttons exist, so the scroll arrows appear only when there are four or
        // more choices.
        ChoiceArrowsPanel.SetActive(curChoicesNum > 3);

        if (curChoicesNum > 3)
        {
            MonoSingleton<DelusionCharPanels>.Instance.ActivateDialogueChoiceArrows();
        }
        else
        {
            MonoSingleton<DelusionCharPanels>.Instance.HideDialogueChoiceArrows();
        }

        // setup choice buttons 
        DialogueChoice1_Btn.gameObject.SetActive(curChoicesNum > 0);
        // With two choices, buttons 1 and 2 show and button 3 hides. Any count above three shows
        // all three, and the arrows page through the rest.
        DialogueChoice2_Btn.gameObject.SetActive(curChoicesNum > 1);
        DialogueChoice3_Btn.gameObject.SetActive(curChoicesNum > 2);
    }

    private void DialogueController_OnDialogueChanged()
    {
        UpdateChoicePanels();

        DialogueText.text = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.GetCurrentNodeText();
        // Forces the mesh to rebuild at once so that textInfo.characterCount reflects the new text
        // before it is handed to the controller.
        DialogueText.ForceMeshUpdate(true, true);
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.SetCurTextMaxCharCnt(DialogueText.textInfo.characterCount);
        // The controller decides how many characters are visible, and maxVisibleCharacters hides
        // the rest of the already-set text.
        DialogueText.maxVisibleCharacters = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.GetCurrentTextCharacterCnt();
        // Must follow UpdateChoicePanels, which resets the window start to 0 before the choice
        // texts are filled.
        UpdateChoices();
    }
    public void EnableNPCName(string parsedName, bool isVisible)
    {
        // The name text is written even when the panel is hidden, so showing it later displays
        // this name.
        CharacterName_Txt.text = parsedName;

        if (isVisible)
        {
            CharacterNamePanel.SetActive(true);
        }
        else
        {
            CharacterNamePanel.SetActive(false);
        }
    }

    private void UpdateChoices()
    {
        List<string> CurrentChoices = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.GetCurrentChoicesText();
        // Each slot is written only when its index exists. Slots past the choice count keep stale
        // text, but UpdateChoicePanels has hidden their buttons.
        if (CurrentChoices.Count > m_startingChoiceIndex)
        {
            DialogueChoice1_Txt.text = CurrentChoices[m_startingChoiceIndex];
        }
        if (CurrentChoices.Count > m_startingChoiceIndex + 1)
        {
            DialogueChoice2_Txt.text = CurrentChoices[m_startingChoiceIndex + 1];
        }
        if (CurrentChoices.Count > m_startingChoiceIndex + 2)
        {
            DialogueChoice3_Txt.text = CurrentChoices[m_startingChoiceIndex + 2];
        }

        DialogueChoiceUp_Btn.interactable = m_startingChoiceIndex > 0;
        // With 5 choices, Down stays enabled at window starts 0 and 1 and is disabled at 2, where
        // choices 2 to 4 fill the buttons.
        DialogueChoiceDn_Btn.interactable = CurrentChoices.Count > 3 && m_startingChoiceIndex < CurrentChoices.Count - 3;
    }

    private void DialogueController_OnDialogueTextUpdate()
    {
        DialogueText.text = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.GetCurrentNodeText();
        // Does not re-measure the text. It relies on the character count set by the last
        // OnDialogueChanged.
        DialogueText.maxVisibleCharacters = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.GetCurrentTextCharacterCnt();
    }

    private void DialogueController_OnDialogueFinished()
    {
        // Ending the dialogue hides the whole dialogue GUI through DelusionGUI rather than only
        // this panel.
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
    }

    internal void SetDialogueVisible(bool bVisible)
    {
        // update visibility
        MainPanel.SetActive(bVisible);
        SpeechActionsPanel.SetActive(bVisible);
        // Making the panel visible shows the arrows and name panels whatever the choice count or
        // name visibility, until the next UpdateChoicePanels or EnableNPCName call resets them.
        ChoiceArrowsPanel.SetActive(bVisible);
        CharacterNamePanel.SetActive(bVisible);
    }

    void OnChoice1Click()
    {
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.DoPreventSkip();
        // DoPreventSkip is called before the transition, and the button's slot is offset by the
        // current window start.
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.TransitionToChoice(m_startingChoiceIndex);
    }
    void OnChoice2Click()
    {
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.DoPreventSkip();
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.TransitionToChoice(m_startingChoiceIndex + 1);
    }
    void OnChoice3Click()
    {
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.DoPreventSkip();
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.TransitionToChoice(m_startingChoiceIndex + 2);
    }
    void OnChoiceUpClick()
    {
        // Moving up from 0 clamps back to 0, so the window never goes negative.
        m_startingChoiceIndex = Mathf.Clamp(m_startingChoiceIndex - 1, 0, MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.CurrentChoicesNum - 1);
        UpdateChoices();
    }
    void OnChoiceDnClick()
    {
        // The clamp allows starts up to the choice count minus 1, but UpdateChoices disables this
        // button once the start reaches the count minus 3.
        m_startingChoiceIndex = Mathf.Clamp(m_startingChoiceIndex + 1, 0, MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.CurrentChoicesNum - 1);
        UpdateChoices();
    }

    void OnDlgBackClick()
    {
        // Back and exit only forward to the controller, and any resulting panel change arrives
        // through its events.
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.GoBackInDialogue();
    }
    void OnDlgExitClick()
    {
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.EndDialogue();
    }

    void OnDlgTradeClick()
    {
    }
}

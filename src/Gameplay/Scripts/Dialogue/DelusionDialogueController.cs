/*
 * Runs one conversation at a time by walking a graph of DialogueNodeData nodes. The caller sets
 * the root with SetData, which also resolves the speaker and subscribes SkipTextProgression to the
 * Confirm input, then calls StartDialogue. ActivateNode is the single way into a node: it runs the
 * node's enter action, then skips an empty node, pages through extended text in a coroutine, or
 * resolves the text and the visible choices. Text is revealed by a character counter that the UI
 * reads through the events and getters; Confirm first completes the reveal, then advances through
 * branching, the single choice, or the end. EndDialogue removes the Confirm subscription and
 * clears all state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DelusionDialogueController : MonoBehaviour
{

    /// <summary>
    /// Raised with no arguments; listeners read the state back through the getters below.
    /// </summary>
    public event DialogueAction OnDialogueChanged;
    public event DialogueAction OnDialogueTextUpdate;
    public event DialogueAction OnDialogueStarted;
    public event DialogueAction OnDialogueFinished;

    private PlayerLook m_playerLookAt;



    private DialogueNodeData m_data;
    /// <summary>
    /// m_data is the root node set by SetData, m_curData the node being shown, and m_prevData the
    /// one shown before it, so only one step of history is kept.
    /// </summary>
    private DialogueNodeData m_curData;
    private DialogueNodeData m_prevData;
    private string m_curNodeText = "";
    private List<string> m_curNodeChoicesText = new List<string>();
    private string m_curNodeProgressingText = ""; // used to update GUI text without changing base text
    /// <summary>
    /// Number of characters revealed so far, exposed through GetCurrentTextCharacterCnt, because
    /// m_curNodeProgressingText always holds the full text.
    /// </summary>
    private int m_curTxtCharProgression = 0;
    private int m_curTxtMaxCharCnt = 0;
    /// <summary>
    /// Set false when StartTextProgression begins revealing; SkipTextProgression reads it to decide
    /// whether to advance.
    /// </summary>
    private bool m_textProgressionDone = true;

    NPCBase Speaker;
    /// <summary>
    /// When true, the next SkipToNextNode call only clears the flag and returns. ActivateNode sets
    /// it, so the call that finishes a node's reveal does not also leave the node, and the next
    /// Confirm advances.
    /// </summary>
    bool m_bPreventSkip = true;

    bool m_hasExtendedText = false;
    bool m_extendedTextChanged = false;
    /// <summary>
    /// -1 means the Default text is shown; 0 and higher index into ExtendedDefault.
    /// </summary>
    int m_extendedTextID = -1;

    public DialogueNodeData GetMainData() { return m_data; }
    public DialogueNodeData GetCurrentData() { return m_curData; }
    public string GetCurrentNodeText() { return m_curNodeProgressingText; }
    public int GetCurrentTextCharacterCnt() { return m_curTxtCharProgression; }
    public List<string> GetCurrentChoicesText() { return m_curNodeChoicesText; }

    /// <summary>
    /// A node counts as branching when it has several choices or its first choice has its own text;
    /// a single choice with an empty Default is a plain continue and gives false.
    /// </summary>
    public bool IsBranchingNode()
    {
        if (m_curData == null)
            return false;
        if (m_curData.Choices.Count == 0)
            return false;

        // If OnlyChoice, always return false
        if (!String.IsNullOrEmpty(m_curData.Choices[0].Default))
            return true;

        if (m_curData.Choices.Count > 1)
            return true;

        return false;
    }

    public string GetNPCName()
    {
        if (Speaker)
            return Speaker.name;
        return "";
    }

    /// <summary>
    /// Counts only the choices whose IsHidden is false, matching the list built in
    /// ProcessCurrentTextData.
    /// </summary>
    public int CurrentChoicesNum
    {
        get {
            if (m_curData == null)
                return 0;

            // get visible choices number
            int choicesNum = 0;
            for (int i = 0; i < m_curData.Choices.Count; i++)
            {
                if (!m_curData.Choices[i].IsHidden)
                    choicesNum++;
            }

            return choicesNum;
        }
    }

    public bool HasPreviousNode()
    {
        return m_prevData != null;
    }

    // Start is called before the first frame update
    public void Start()
    {
        m_bPreventSkip = false;
        GameObject player = MonoSingleton<DelusionManager>.Instance.GetPlayer(true);
        m_playerLookAt = player ? player.GetComponent<PlayerLook>() : null;
        m_hasExtendedText = false;
        m_extendedTextID = -1;
    }

    /// <summary>
    /// Must precede StartDialogue, which activates m_data. A non-null SpeakerTagOverride takes
    /// precedence over the node's SpeakerTag.
    /// </summary>
    public void SetData(DialogueNodeData iData, string SpeakerTagOverride = null)
    {
        m_data = iData;
        m_curData = iData;
        GameObject player = MonoSingleton<DelusionManager>.Instance.GetPlayer(true);
        m_playerLookAt = player ? player.GetComponent<PlayerLook>() : null;
        m_bPreventSkip = false;

        Speaker = GetNewSpeakerByTag(SpeakerTagOverride != null ? SpeakerTagOverride : iData.SpeakerTag);

        // Subscribe on Confirm Button
        MonoSingleton<DelusionInput>.Instance.Confirm += SkipTextProgression;
    }

    /// <summary>
    /// Returns the first NPCBase in the scene whose NPCTag matches, or null; Speaker is
    /// null-checked at each use.
    /// </summary>
    NPCBase GetNewSpeakerByTag(string speakerTag)
    {
        foreach (var entry in FindObjectsOfType<NPCBase>())
        {
            if (entry.NPCTag == speakerTag)
            {
                return entry;
            }
        }

        return null;
    }

    /// <summary>
    /// Resets everything that SetData and node activation filled in, and leaves m_bPreventSkip
    /// true.
    /// </summary>
    public void ClearData()
    {
        m_data = null;
        m_curData = null;
        m_prevData = null;
        m_curNodeText = "";
        m_curNodeProgressingText = "";
        m_curTxtCharProgression = 0;
        m_curTxtMaxCharCnt = 0;
        m_curNodeChoicesText.Clear();

        m_bPreventSkip = true;

        m_hasExtendedText = false;
        m_extendedTextID = -1;
    }

    public void StartDialogue()
    {
        m_bPreventSkip = true;
        if (OnDialogueStarted != null)
            OnDialogueStarted();

        ActivateNode(m_data);
    }

    /// <summary>
    /// Stops this component's coroutines first, so the reveal, extended-text and timed-transition
    /// coroutines of the previous node cannot act on the new one. Passing null ends the dialogue.
    /// </summary>
    public void ActivateNode(DialogueNodeData CurNodeData)
    {
        // Stop all ongoing processes
        base.StopAllCoroutines();

        m_bPreventSkip = true;

        // Process Current Dialogue
        m_prevData = m_curData;
        m_curData = CurNodeData;

        // NO DATA FOR ACTIVATION
        if (CurNodeData == null)
        {
            EndDialogue();
            return;
        }

        // try to change speaker first, regardless of action
        if (!String.IsNullOrEmpty(m_curData.SpeakerTag))
            Speaker = GetNewSpeakerByTag(m_curData.SpeakerTag);

        // Do NodeAction (will end dialogue if has action)
        if(DoNodeAction(m_curData.OnNodeEnter) == EDialogueActionType.EndDialogue)
            return;

        // Check if node has dialogue live/process it
        if (m_curData == null)
            return;

        // SKIP TO NEXT ITERATION IF NO TEXT AND NOT BRANCH
        if (String.IsNullOrEmpty(m_curData.Text.Default) && (m_curData.Type != EDialogueTransitionType.Branch))
        {
            // An empty non-branch node is a pass-through: clearing the flag lets SkipToNextNode
            // move straight on, for example to the single next node or to the end.
            m_bPreventSkip = false;
            SkipToNextNode();
            return;
        }

        // extended node text
        m_hasExtendedText = m_curData.Text.ExtendedDefault.Count > 0;
        m_extendedTextID = -1;
        if (m_hasExtendedText)
        {
            // The coroutine shows Default first, then each ExtendedDefault entry as SkipToNextNode
            // advances m_extendedTextID; this path does not fill in the choices.
            StartCoroutine(ExtendedTextProgression());
            return;
        }

        // NORMAL NODE
        ProcessCurrentTextData();
    }

    /// <summary>
    /// Polls once per frame and rebuilds the text only when SkipToNextNode has set
    /// m_extendedTextChanged. Example with two extra pages: ID -1 shows Default, then 0 and 1; when
    /// SkipToNextNode raises it to 2 the loop condition fails and the coroutine ends.
    /// </summary>
    IEnumerator ExtendedTextProgression()
    {
        m_extendedTextID = -1;
        m_extendedTextChanged = true;

        do
        {
            if (m_extendedTextChanged)
            {
                m_extendedTextChanged = false;

                // SET TEXT
                m_curNodeText = (m_extendedTextID < 0) ? MonoSingleton<DelusionTextFiles>.Instance.GetTextByTags(m_curData.Text.Default) :
                    MonoSingleton<DelusionTextFiles>.Instance.GetTextByTags(m_curData.Text.ExtendedDefault[m_extendedTextID]);
                m_curNodeProgressingText = m_curNodeText;
                m_curTxtCharProgression = 0;
                m_curTxtMaxCharCnt = m_curNodeText.Length;
                m_curNodeChoicesText.Clear();

                // Dialogue Changed Event invoke
                if (OnDialogueChanged != null)
                    OnDialogueChanged();

                // Start text progression
                if (MonoSingleton<DelusionDialogueNEW>.Instance.TextProgression)
                    StartCoroutine(StartTextProgression());
                else
                    SkipTextProgression();
            }
            
            yield return null; // wait a frame
        } while (m_extendedTextID < m_curData.Text.ExtendedDefault.Count);
    }

    /// <summary>
    /// Resolves the fact-dependent text for the node and for every visible choice, so
    /// m_curNodeChoicesText is indexed by visible position, which TransitionToChoice maps back.
    /// </summary>
    void ProcessCurrentTextData()
    {
        // SET TEXT
        m_curNodeText = GetDialogueText(m_curData.Text);
        m_curNodeProgressingText = m_curNodeText;
        m_curTxtCharProgression = 0;
        m_curTxtMaxCharCnt = m_curNodeText.Length;
        m_curNodeChoicesText.Clear();
        for (int i = 0; i < m_curData.Choices.Count; i++)
        {
            if (!m_curData.Choices[i].IsHidden)
                m_curNodeChoicesText.Add(GetDialogueText(m_curData.Choices[i]));
        }

        // Dialogue Changed Event invoke
        if (OnDialogueChanged != null)
            OnDialogueChanged();

        // Start text progression
        if (MonoSingleton<DelusionDialogueNEW>.Instance.TextProgression)
            StartCoroutine(StartTextProgression());
        else
            SkipTextProgression();
    }

    // Get iChoice from currently visible choices
    public void TransitionToChoice(int iChoice)
    {
        // Maps the visible index back to an index in Choices. Example: hidden flags [true, false,
        // false] with iChoice 1 give actualChoiceId 2. OnChoice and NextNodes are indexed like
        // Choices, with hidden entries included.
        int actualChoiceId = 0;
        int curVisibleIndex = -1;
        for (int i = 0; i < m_curData.Choices.Count; i++)
        {
            if (!m_curData.Choices[i].IsHidden)
            {
                curVisibleIndex++;
                if (curVisibleIndex == iChoice)
                    actualChoiceId = i;
            }
        }

        if (actualChoiceId >= m_curData.OnChoice.Count || actualChoiceId < 0)
        {
            Debug.LogWarning("Trying to do action for " + iChoice + " while having " + m_curData.OnChoice.Count + " choice actions");
            return;
        }
        DoNodeAction(m_curData.OnChoice[actualChoiceId]);
        // The choice's action may have ended the dialogue, which clears m_curData.
        if (m_curData == null)
            return;

        if (actualChoiceId >= m_curData.NextNodes.Count || actualChoiceId < 0)
        {
            Debug.LogWarning("Trying to transition to " + actualChoiceId + " while having " + m_curData.NextNodes.Count + " choices");
            return;
        }
        ActivateNode(MonoSingleton<DelusionDialogueNEW>.Instance.DialogueDatabase.GetDialogueData(m_curData.NextNodes[actualChoiceId], true));
    }

    /// <summary>
    /// Used for single-path advances and by timed nodes; it takes the first visible choice.
    /// </summary>
    public void TransitionOnInput()
    {
        TransitionToChoice(0);
    }

    /// <summary>
    /// Started by SetTextProgressionDone for Time nodes; waits Time seconds after the text is fully
    /// revealed.
    /// </summary>
    IEnumerator OnLateTransition(float Time)
    {
        yield return new WaitForSeconds(Time);
        TransitionOnInput();
    }

    /// <summary>
    /// Reached through a null node, an EndDialogue action, or an outside call; OnDialogueFinished
    /// fires after the state is cleared, so listeners see no current data.
    /// </summary>
    public void EndDialogue()
    {
        // Unsubscribe on Confirm Button
        MonoSingleton<DelusionInput>.Instance.Confirm -= SkipTextProgression;

        if (Speaker)
            Speaker.FinishTalking();

        if (m_playerLookAt)
            m_playerLookAt.ExitForcedLook();

        ClearData();

        if (OnDialogueFinished != null)
            OnDialogueFinished();
    }

    // returns action type if applied
    EDialogueActionType DoNodeAction(DialogueNodeActionData iActionData)
    {
        if (iActionData == null || iActionData.Type == EDialogueActionType.None)
            return EDialogueActionType.None;

        switch (iActionData.Type)
        {
            case EDialogueActionType.SetFact:
                int factVal;
                bool boolVal;
                // Param is tried as an int first and then as a bool, so "1" stores an int and
                // "true" stores a bool; any other text sets nothing.
                if (int.TryParse(iActionData.Param, out factVal))
                    MonoSingleton<DelusionSave>.Instance.Facts.SetFact(iActionData.Name, factVal);
                else if (bool.TryParse(iActionData.Param, out boolVal))
                    MonoSingleton<DelusionSave>.Instance.Facts.SetFact(iActionData.Name, boolVal);
                break;

            case EDialogueActionType.CallOnSpeaker:
                // SendMessage calls the method named Name on the speaker's components, with Param
                // as the argument.
                if (Speaker)
                    Speaker.gameObject.SendMessage(iActionData.Name, iActionData.Param);
                break;

            case EDialogueActionType.CallOnPlayer:
                // The player is found here by the Player tag, not through DelusionManager.
                GameObject go = GameObject.FindGameObjectWithTag("Player");
                if (go)
                    go.SendMessage(iActionData.Name, iActionData.Param);
                break;

            case EDialogueActionType.EndDialogue:
                EndDialogue();
                break;
        }

        return iActionData.Type;
    }

    /// <summary>
    /// The first condition in list order that validates wins; when none matches, or the list is
    /// empty, Default is used. Every result passes through DelusionTextFiles.GetTextByTags.
    /// </summary>
    string GetDialogueText(DialogueNodeTextData iTextData)
    {
        // INVALID DATA
        if (iTextData == null)
            return "";

        // DEFAULT TEXT
        if (iTextData.FactBasedConditions.Count == 0)
            return MonoSingleton<DelusionTextFiles>.Instance.GetTextByTags(iTextData.Default);

        // FACT BASED TEXT
        for (int i = 0; i < iTextData.FactBasedConditions.Count; i++)
        {
            FactBasedConditionText curCondition = iTextData.FactBasedConditions[i];
            if(FactDB.ValidateFactCondition(curCondition.FactKey, curCondition.FactValue, curCondition.Condition))
                return MonoSingleton<DelusionTextFiles>.Instance.GetTextByTags(curCondition.Text);
        }

        // FALLBACK TEXT
        return MonoSingleton<DelusionTextFiles>.Instance.GetTextByTags(iTextData.Default);
    }

    #region TextProgression

    // Handle proper text skipping (call from UI buttons)
    public void SkipTextProgression()
    {
        // Outside the SPEECH game state, Confirm does nothing here. A call made while text is
        // still revealing only completes it; a call made after the reveal was already done also
        // tries SkipToNextNode.
        if(MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.SPEECH)
            return;

        m_curNodeProgressingText = m_curNodeText;
        m_curTxtCharProgression =  m_curTxtMaxCharCnt;

        // cache value to prevent transition right away if was false
        bool prevState = m_textProgressionDone;

        // text update
        if (OnDialogueTextUpdate != null)
            OnDialogueTextUpdate();

        // Stop Text Progression coroutine, as we're skipping it and moving onto next text
        StopCoroutine(StartTextProgression());

        // set state done
        SetTextProgressionDone();

        // try to transition to next dialogue node
        if (prevState)
            SkipToNextNode();
    }

    void SetTextProgressionDone()
    {
        // For Time nodes, finishing the reveal starts the countdown to the first choice's node.
        m_textProgressionDone = true;

        // if auto-transition node - as soon as text gets fully revealed and timer hits the time - transition to next node
        if (m_curData != null && m_curData.Type == EDialogueTransitionType.Time)
        {
            StartCoroutine(OnLateTransition(m_curData.Time));
        }
    }

    /// <summary>
    /// Checks in this order: the prevent flag, then any remaining extended pages, then branching,
    /// then zero or one choice. With two or more choices nothing happens here, and
    /// TransitionToChoice must be called instead.
    /// </summary>
    void SkipToNextNode()
    {
        if (m_bPreventSkip)
        {
            m_bPreventSkip = false;
            return;
        }

        // extended text
        if (m_hasExtendedText)
        {
            // The ExtendedTextProgression coroutine picks up this page change on its next frame.
            m_extendedTextID++;
            m_extendedTextChanged = true;
            if (m_extendedTextID < m_curData.Text.ExtendedDefault.Count)
            {
                // Sets the flag again so that finishing the new page's reveal does not skip past
                // it.
                m_bPreventSkip = true;
                return;
            }
            else
            {
                // text is now processed
                m_hasExtendedText = false;
            }
        }

        // BRANCHING TRANSITION
        DialogueBranching branching = m_curData.Branching;
        if (branching != null)
        {
            // Fact-based branching
            if (!branching.CheckCharm && !string.IsNullOrEmpty(branching.FactKey) && !string.IsNullOrEmpty(branching.NodeIfTrue) && !string.IsNullOrEmpty(branching.NodeIfFalse))
            {
                if (FactDB.ValidateFactCondition(branching.FactKey, branching.FactValue, branching.Condition))
                    ActivateNode(MonoSingleton<DelusionDialogueNEW>.Instance.DialogueDatabase.GetDialogueData(branching.NodeIfTrue, true));
                else
                    ActivateNode(MonoSingleton<DelusionDialogueNEW>.Instance.DialogueDatabase.GetDialogueData(branching.NodeIfFalse, true));

                return;
            }
            // Charm-node Branching
            else if (branching.CheckCharm && !String.IsNullOrEmpty(branching.CharmValue))
            {
                // TRUE
                if (FactDB.ValidateCharmCondition(branching.CharmValue, branching.Condition))
                {
                    // A passed charm check goes to NodeIfTrue; a failed one can still go there
                    // through CharmLuckySuccess, and each of the three outcomes passes different
                    // flags to StartCharmNote.
                    MonoSingleton<DelusionNote>.Instance.StartCharmNote(true, true, false);
                    ActivateNode(MonoSingleton<DelusionDialogueNEW>.Instance.DialogueDatabase.GetDialogueData(branching.NodeIfTrue, true));
                }
                // False - add some luck
                else if (MonoSingleton<DelusionDiceRoll>.Instance.CharmLuckySuccess())
                {
                    MonoSingleton<DelusionNote>.Instance.StartCharmNote(true, true, true);
                    ActivateNode(MonoSingleton<DelusionDialogueNEW>.Instance.DialogueDatabase.GetDialogueData(branching.NodeIfTrue, true));
                }
                else
                {
                    MonoSingleton<DelusionNote>.Instance.StartCharmNote(false, true, false);
                    ActivateNode(MonoSingleton<DelusionDialogueNEW>.Instance.DialogueDatabase.GetDialogueData(branching.NodeIfFalse, true));
                }
                return;
            }
        }

        // TIME OR CHOICE TRANSITION

        // End dialogue if no choices
        if (m_curData.Choices.Count == 0)
        {
            // With no choices, the dialogue ends through ActivateNode's null path.
            ActivateNode(null);
        }
        // if one choice for some reason - go forward
        else if (m_curData.Choices.Count == 1)
        {
            // Uses NextNodes[0] directly, without the hidden-choice mapping.
            ActivateNode(MonoSingleton<DelusionDialogueNEW>.Instance.DialogueDatabase.GetDialogueData(m_curData.NextNodes[0], true));
        }
    }

    /// <summary>
    /// Adds one character every TextProgressionSpeed seconds and raises OnDialogueTextUpdate at
    /// each step until the count reaches m_curTxtMaxCharCnt; empty text is done at once. It ends by
    /// calling SkipTextProgression, whose SkipToNextNode call the m_bPreventSkip flag normally
    /// absorbs. Example: 20 characters at 0.1 s take about 2 s.
    /// </summary>
    IEnumerator StartTextProgression()
    {
        m_textProgressionDone = false;
        m_curNodeProgressingText = m_curNodeText;
        if (m_curNodeText.Length == 0)
        {
            m_textProgressionDone = true;
        }
        while (!m_textProgressionDone)
        {
            m_curTxtCharProgression++;

            // text update
            if (OnDialogueTextUpdate != null)
                OnDialogueTextUpdate();

            yield return new WaitForSeconds(MonoSingleton<DelusionDialogueNEW>.Instance.TextProgressionSpeed);
            if (m_curTxtCharProgression >= m_curTxtMaxCharCnt)
            {
                // set text Progression state to done
                m_textProgressionDone = true;
            }
        };

        // do default logic - show full text
        SkipTextProgression();
    }

    #endregion TextProgression

    #region ControllerExtras

    /// <summary>
    /// Only one node of history exists, so going back a second time returns to the node just left;
    /// with no previous node this ends the dialogue.
    /// </summary>
    public void GoBackInDialogue()
    {
        if (m_prevData == null)
            Debug.LogWarning("Trying to get back to non-existent dialogue node");
        ActivateNode(m_prevData);
    }

    public void DoPreventSkip()
    {
        m_bPreventSkip = true;
    }

    /// <summary>
    /// Lets callers shorten or extend the reveal length of the current text; the next node resets
    /// it to its text length.
    /// </summary>
    public void SetCurTextMaxCharCnt(int maxCharCnt)
    {
        m_curTxtMaxCharCnt = maxCharCnt;
    }

    #endregion ControllerExtras
}

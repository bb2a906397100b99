/*
 * Runs an NPC's side of a conversation and exposes many small public actions that dialogue can
 * invoke. Using the NPC opens dialogue by title, sets the shown name, marks the NPC as speaking
 * and points the player's view at lookTarget. While speaking, Update turns the parent object
 * toward the player; when the GUI exits, the NPC turns back to its starting yaw for four real
 * seconds. Other methods write facts into the save's fact store for dialogue conditions (faction,
 * portals, charts, transactions) or hand off to shops, crafting, tasks, charms and following,
 * often ending the dialogue first.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(QuestObject))]
public class NPCBase : MonoBehaviour
{
    public enum SpeechTypeTest { speech, choice };

    [Header("Key Variables")]
    public string NPCTag = "";
    public string dialogueTitle = "";
    /// <summary>
    /// Filled in Start from this object, or added there if absent; FinishTalking reports the talk
    /// only when it is set.
    /// </summary>
    private QuestObject QuestObjectRef;

    [Header("NPC Name. None if null.")]
    public string NPC_NameTag;
    public string nameRevealedOnFact;

    [Header("NPC Faction. Overwtitten by Enemycontroller.")]
    public Factions speakerFaction;

    [Header("Main Variables")]
    public Transform lookTarget;
    GameObject parentObject;
    bool isSpeaking;
    bool isReturning;
    public Animator characterAnim;
    GameObject player;
    public bool characterDoesntMove;
    /// <summary>
    /// Parent yaw captured in Start; ReturnToDefaultPos turns back toward it.
    /// </summary>
    float defaultRotation;
    public bool looksAtPlayer = true;
    /// <summary>
    /// Only values above 1 trigger the zoom when talking starts and its reset when talking
    /// finishes.
    /// </summary>
    public float fovZoomMultiplier = 0f;

    [Header("TriggerTask [or call Task(id, stage)]")]
    public string questTitleString;
    public int questStage;
    public int questStageAlt;
    public int questStage3;
    public int questStagePopup;

    [Header("Simple Activation Script")]
    public TriggerWithScript triggerWithScript;

    [Header("Shop Script")]
    public ShopSpeaker shopSpeaker;

    [Header("Non=shop transaction")]
    public CharTransaction transaction;

    [Header("Char World State")]
    public CharWorldState newWorldState = CharWorldState.CharQuests;

    [Header("Charm Success Script")]
    public CharCharm charm;

    [Header("Controller Script")]
    public EnemyController enemyController;

    [Header("Academy Portal")]
    public TransitAcademyPortal academyPortalScript;


    /// <summary>
    /// Expects the NPC to sit under a parent object, since all turning is applied to the parent;
    /// Start throws if there is none. The OnGUIExit subscription is what ends the speaking state
    /// when the dialogue UI closes.
    /// </summary>
    private void Start()
    {
        if (QuestObjectRef == null)
        {
            QuestObjectRef = GetComponent<QuestObject>();
        
            if (QuestObjectRef == null)
            {
                QuestObjectRef = gameObject.AddComponent<QuestObject>();
            }
        }

        parentObject = gameObject.transform.parent.gameObject;
        defaultRotation = parentObject.transform.eulerAngles.y;

        DelusionGUI.Instance.OnGUIExit += FinishTalkingLogic;
    }

    private void OnDestroy()
    {
        // Ensure the delegate is removed when the NPC is destroyed
        if (DelusionGUI.Instance != null) { DelusionGUI.Instance.OnGUIExit -= FinishTalkingLogic;
        }
    }


    #region Main STart / End

    public void PlayerUse()
    {
        StartTalking();
    }
    /// <summary>
    /// NPCTag is passed only when both it and dialogueTitle are set. With no title no dialogue
    /// opens, but the name, speaking state, controller notice and forced look below still run.
    /// </summary>
    public void StartTalking()
    {
        if(!string.IsNullOrEmpty(dialogueTitle) && !string.IsNullOrEmpty(NPCTag))
        {
            DelusionDialogueNEW.Instance.ActivateDialogueByTitle(dialogueTitle, NPCTag);
        }
        else if (!string.IsNullOrEmpty(dialogueTitle) )
        {
            DelusionDialogueNEW.Instance.ActivateDialogueByTitle(dialogueTitle, null);
        }
        else { Debug.LogWarning("This NPC has no dialogue title."); }

        CalculateCharName();
        StartTalkingLogic();

        if (enemyController != null)
        {
            enemyController.StartedTalking();
        }

        DelusionManager.Instance.PlayerForcedLook(lookTarget);
        if (fovZoomMultiplier > 1f)
        {
            DelusionManager.Instance.PlayerCameraZoom(fovZoomMultiplier, false, true);
        }
    }

    /// <summary>
    /// nameIsKnown starts true, so an NPC without nameRevealedOnFact passes its name as known; when
    /// a fact name is set, the stored fact value decides instead.
    /// </summary>
    void CalculateCharName()
    {
        bool hasName = false;
        if (!string.IsNullOrEmpty(NPC_NameTag)) { hasName = true; }

        bool nameIsKnown = true;
        Debug.Log("nameIsKnown == " + nameIsKnown.ToString());
        if (!string.IsNullOrEmpty(nameRevealedOnFact))
        {
            DelusionSave.Instance.Facts.GetFact(nameRevealedOnFact, out nameIsKnown);
            Debug.Log("after fact search, nameIsKnown == " + nameIsKnown.ToString());
        }

        DelusionDialogueNEW.Instance.ActivateCharacterName(hasName, NPC_NameTag, nameIsKnown);
    }

    /// <summary>
    /// Reports the talk to the quest object, then ends speaking. The zoom reset mirrors the zoom in
    /// StartTalking and also happens only when fovZoomMultiplier is above 1.
    /// </summary>
    public void FinishTalking()
    {
        if (QuestObjectRef)
        {
            QuestObjectRef.CallTalked();
        }

        FinishTalkingLogic();
        DelusionManager.Instance.CancelPlayerForcedLook();
        if(fovZoomMultiplier > 1f)
        {
            DelusionManager.Instance.PlayerCameraZoom(1f, true, false);
        }
    }

    #endregion




    /// <summary>
    /// Facing the player takes priority. Turning back happens only during the four-second window
    /// set by IsReturning, and only for NPCs flagged characterDoesntMove.
    /// </summary>
    private void Update()
    {
        if (!looksAtPlayer) { return; }
        if (isSpeaking && player != null)
        {
            TurnToFaceTarget(player.transform);
        }
        else if(isReturning && characterDoesntMove)
        {
            ReturnToDefaultPos();
        }
    }

    #region Go to / from Talk
    /// <summary>
    /// The player is looked up only while the cached reference is null. Stopping coroutines cancels
    /// a pending IsReturning, so a new talk interrupts the turn back.
    /// </summary>
    void StartTalkingLogic()
    {
        isSpeaking = true;

        if(characterAnim!=null) { characterAnim.SetBool("isSpeaking", true); }
        
        if(player == null && DelusionManager.Instance.GetPlayer(false) != null)
        {
            player = DelusionManager.Instance.GetPlayer(false);
        }
            
        StopAllCoroutines();
        isReturning = false;
        StopAllCoroutines();
    }
    /// <summary>
    /// Acts only while speaking; a call when not speaking just leaves isSpeaking false.
    /// </summary>
    void FinishTalkingLogic()
    {
        if (isSpeaking)
        {
            if (enemyController != null)
            {
                enemyController.FinishedTalking();
            }
            if (characterAnim != null) { characterAnim.SetBool("isSpeaking", false); }

            StopAllCoroutines();
            StartCoroutine(IsReturning());
        }
        isSpeaking = false;
    }

    /// <summary>
    /// Only the yaw is kept; pitch and roll are zeroed. Each frame closes the fraction
    /// fixedDeltaTime of the remaining angle. For example, 0.02 closes 2% of the gap per frame, so
    /// the turn slows as it nears the target and its speed depends on frame rate.
    /// </summary>
    void TurnToFaceTarget(Transform target)
    {
        Quaternion lookRotation = Quaternion.LookRotation(target.position - parentObject.transform.position);
        float turnRate = 1f * Time.fixedDeltaTime;
        Quaternion myRotation = Quaternion.Euler(0f, lookRotation.eulerAngles.y, 0f);
        parentObject.transform.rotation = Quaternion.Lerp(parentObject.transform.rotation, myRotation, turnRate);
    }

    void ReturnToDefaultPos()
    {
        float turnRate = 1f * Time.fixedDeltaTime;
        Quaternion myRotation = Quaternion.Euler(0f, defaultRotation, 0f);
        parentObject.transform.rotation = Quaternion.Lerp(parentObject.transform.rotation, myRotation, turnRate);
    }

    /// <summary>
    /// Uses a real-time wait, so the window lasts four seconds whatever the time scale.
    /// </summary>
    IEnumerator IsReturning()
    {
        isReturning = true;
        yield return new WaitForSecondsRealtime(4f);
        isReturning = false;
    }
    #endregion

    public void ParamTest(string parameterTest)
    {
        Debug.Log("TESTING PARAMETERS: " + parameterTest);
    }

    public void Task(string stringToParse)
    {
        TaskParseString(stringToParse, false);
    }

    public void TaskPopup(string stringToParse)
    {
        // Dialogue is closed before the task popup is raised.
        DelusionDialogueNEW.Instance.DialogueController.EndDialogue();
        TaskParseString(stringToParse, true);
    }

    /// <summary>
    /// Expects "taskID, stage": "quest1, 3" triggers stage 3 of quest1. A non-numeric stage becomes
    /// -1, and input without a comma throws when words[1] is read.
    /// </summary>
    void TaskParseString(string stringToParse, bool hasPopup)
    {
        string[] words = stringToParse.Split(',');
        string taskID = words[0].Trim();
        int intToParse = -1;
        if (!int.TryParse(words[1].Trim(), out intToParse)) intToParse = -1;
        DelusionTasks.Instance.TaskStageTrigger(taskID, intToParse, hasPopup);
    }

    public void TriggerTaskPopup()
    {
        DelusionDialogueNEW.Instance.DialogueController.EndDialogue();
        TriggerTaskLogic(questStagePopup, true);
        Debug.LogError("TriggerTaskAlt() WILL BE DISCONTINUED.");
    }
    public void TriggerTask()
    {
        TriggerTaskLogic(questStage, false);
    }
    public void TriggerTaskAlt()
    {
        TriggerTaskLogic(questStageAlt, false);
        Debug.LogError("TriggerTaskAlt() WILL BE DISCONTINUED.");
    }

    public void TriggerTask3()
    {
        TriggerTaskLogic(questStage3, false);
        Debug.LogError("TriggerTaskAlt() WILL BE DISCONTINUED.");
    }

    /// <summary>
    /// Every TriggerTask variant funnels here with the stage from its matching field. Nothing is
    /// triggered when questTitleString is empty.
    /// </summary>
    void TriggerTaskLogic(int stage, bool popup)
    {
        Debug.Log("TriggerTask Called with int: " + stage);
        if (string.IsNullOrEmpty(questTitleString)) { Debug.LogError("Trying to trigger NPC quest but it has no string: " + NPCTag); return; }
        DelusionTasks.Instance.TaskStageTrigger(questTitleString, stage, popup);
    }

    /// <summary>
    /// Without an EnemyController the three speaker facts are written false and
    /// SpeakerIsFollowingPlayer is left unchanged. Otherwise the faction is copied from the
    /// controller before reputation and friend/enemy status are looked up.
    /// </summary>
    public void CheckFaction()
    {
        if (enemyController == null) 
        { 
            // Speaker does not have faction
            DelusionSave.Instance.Facts.SetFact("SpeakerFactionInt", false);
            DelusionSave.Instance.Facts.SetFact("SpeakerIsFriendly", false);
            DelusionSave.Instance.Facts.SetFact("SpeakerIsHostile", false);
            return;
        }

        else
        {
            speakerFaction = enemyController.myFaction;

            int speakerInt = DelusionStats.Instance.CheckFactionRepAsInt(speakerFaction);
            bool speakerIsFriend = DelusionRegions.Instance.CheckPlayerIsFriend(speakerFaction);
            bool speakerIsEnemy = DelusionRegions.Instance.CheckPlayerIsEnemy(speakerFaction);

            DelusionSave.Instance.Facts.SetFact("SpeakerFactionInt", speakerInt);
            DelusionSave.Instance.Facts.SetFact("SpeakerIsFriendly", speakerIsFriend);
            DelusionSave.Instance.Facts.SetFact("SpeakerIsHostile", speakerIsEnemy);
            // Only the PlayerOnly follow type counts as following the player.
            if (enemyController.followType == EnemyController.FollowType.PlayerOnly)
            { DelusionSave.Instance.Facts.SetFact("SpeakerIsFollowingPlayer", true); }
            else { DelusionSave.Instance.Facts.SetFact("SpeakerIsFollowingPlayer", false); }
        }
    }

    public void FollowPlayer()
    {
        if(enemyController == null) { Debug.LogError("Could not find EnemyController."); return; }
        enemyController.FollowPlayerStart();
    }
    public void StopFollowPlayer()
    {
        if (enemyController == null) { Debug.LogError("Could not find EnemyController."); return; }
        enemyController.FollowPlayerStop();
    }

    /// <summary>
    /// Sets the reveal fact and then recomputes the name, so the shown name updates during the same
    /// dialogue.
    /// </summary>
    public void KnowName()
    {
        if(!string.IsNullOrEmpty(nameRevealedOnFact))
        {
            DelusionSave.Instance.Facts.SetFact(nameRevealedOnFact, true);
        }
        CalculateCharName();
    }

    

    /// <summary>
    /// Falls back to a TriggerWithScript on this object when the field is unset. The saved active
    /// state stops a repeat activation.
    /// </summary>
    public void SimpleActivation()
    {
        if(triggerWithScript == null) { triggerWithScript = gameObject.GetComponent<TriggerWithScript>();}
        if (triggerWithScript != null)
        {
            if(!triggerWithScript.saveData.IsActive()) {  triggerWithScript.Activate(); }
            else { Debug.Log("NPCBase: triggerWithScript is already active."); }
        }
        else
        {
            Debug.LogWarning("NPC does not have a triggerWithScript script.");
            return;
        }
    }
    public void SimpleDeactivation()
    {
        if(triggerWithScript == null) { triggerWithScript = gameObject.GetComponent<TriggerWithScript>(); }
        if (triggerWithScript != null)
        {
            if (triggerWithScript.saveData.IsActive()) { triggerWithScript.Deactivate(); }
            else { Debug.Log("NPCBase: triggerWithScript is already de-activated."); }
        }
        else
        {
            Debug.LogWarning("NPC does not have a triggerWithScript script.");
            return;
        }
    }

    /// <summary>
    /// Removes one unit from the stack the inventory returns for itemID at any rarity.
    /// </summary>
    public void RemoveItem(string itemID)
    {
        ItemInstance removeItem = DelusionInventory.Instance.GetItemFromInvAnyRarity(itemID);
        if (removeItem == null) { Debug.Log("PLAYER DOES NOT HAVE ITEM."); return; }
        Debug.Log("removing item: " + removeItem.ReturnItemName());
        DelusionInventory.Instance.RemoveItem(removeItem, 1, true);
    }

    public void ActivateShop()
    {

        if (shopSpeaker == null){ shopSpeaker = gameObject.GetComponent<ShopSpeaker>(); }
        // Dialogue is ended before the shop canvas opens.
        DelusionDialogueNEW.Instance.DialogueController.EndDialogue();
        if (shopSpeaker == null)
        {
            shopSpeaker = gameObject.GetComponent<ShopSpeaker>();
        }

        if (shopSpeaker != null)
        {
            shopSpeaker.Activate();
        }
        else
        {
            Debug.LogWarning("NPC does not have a shop.");
            return;
        }
    }

    /// <summary>
    /// Returns false when no CharTransaction is assigned or found on this object. The check it runs
    /// also writes TransactionReq and the reward facts.
    /// </summary>
    public bool CheckTransaction()
    {
        if(transaction == null) { transaction = gameObject.GetComponent<CharTransaction>(); }

        if (transaction == null)
        {
            Debug.Log("missing NPC transaction script. ");
            return false;
        }
        Debug.Log("Checking transaction on NPC:" + gameObject.transform.parent.name);
        return transaction.CheckTransactionReqsMet();
    }

    /// <summary>
    /// Uses the same lookup as CheckTransaction, then runs the full check, payment and reward.
    /// </summary>
    public bool ActivateTransaction()
    {
        if (transaction == null) { transaction = gameObject.GetComponent<CharTransaction>(); }

        if (transaction == null)
        {
            Debug.Log("missing NPC transaction script. ");
            return false;
        }
        Debug.Log("Activating NPCBase transaction. GameObj: " + gameObject.transform.parent.name + " and NPC tag: " + NPCTag);
        return transaction.Transaction();
    }

    /// <summary>
    /// Without a charm script, a generic success note is shown instead.
    /// </summary>
    public void CharmSuccess()
    {
        if (charm == null)
        {
            Debug.Log("missing NPC charm script. ");
            DelusionNote.Instance.StartSimpleNote("IconCharm", "NOTE_CHARM_SUCCESS", true);
            return;
        }
        charm.Success();
    }

    /// <summary>
    /// Without a charm script, a generic failure note is shown instead.
    /// </summary>
    public void CharmFail()
    {
        if (charm == null)
        {
            Debug.Log("missing NPC charm script. ");
            DelusionNote.Instance.StartSimpleNote("IconCharm", "NOTE_CHARM_FAIL", false);
            return;
        }
        charm.Fail();
    }

    public void ChangeCharWorldState()
    {
        DelusionStats.Instance.ChangeCharWorldState(newWorldState);
    }

    public void ActivateCrafting()
    {
        DelusionDialogueNEW.Instance.DialogueController.EndDialogue();
        DelusionGUI.Instance.ActivateCraftingCanvas();
    }
    public void ActivateAlchemy()
    {
        DelusionDialogueNEW.Instance.DialogueController.EndDialogue();
        DelusionGUI.Instance.ActivateAlchemyCanvas();
    }

    /// <summary>
    /// amt is passed straight to ChangeCoin, and the coin jingle plays on every call.
    /// </summary>
    public void ChangePlayerCoin(int amt)
    {
        DelusionStats.Instance.ChangeCoin(amt, false, true);
        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.coinJingle);
    }


    #region Academy Portal
    /// <summary>
    /// portalString must exactly match an AcademyPortalType name. Otherwise Enum.Parse throws
    /// before the dialogue is ended.
    /// </summary>
    public void AcademyPortal(string portalString)
    {
        AcademyPortalType myType = (AcademyPortalType)System.Enum.Parse(typeof(AcademyPortalType), portalString);
        DelusionDialogueNEW.Instance.DialogueController.EndDialogue();
        DelusionPlayerActions.Instance.AcademyPortalTeleport(myType);
    }

    /// <summary>
    /// Writes one PortalCheck_ fact for each listed portal name.
    /// </summary>
    public void CheckPortal()
    {
        SetPortalFact("AcademyPortal");
        SetPortalFact("EndlessPortal");
        SetPortalFact("ClockworkPortal");
        SetPortalFact("HallowPortal");
        SetPortalFact("StartAreaPortal");
        SetPortalFact("ShroomIslePortal");
    }
    #endregion

    /// <summary>
    /// GotChartOrLandmark is true when either a mapChart or a mapLandmark of any rarity is held.
    /// </summary>
    public void CheckChartsLandmarks()
    {
        bool hasItem = false;
        ItemInstance myInstChart = DelusionInventory.Instance.GetItemFromInvAnyRarity("mapChart");
        ItemInstance myInstLandmark = DelusionInventory.Instance.GetItemFromInvAnyRarity("mapLandmark");
        if(myInstChart != null) { hasItem = true; }
        if(myInstLandmark != null) { hasItem = true; }

        if (hasItem) { DelusionSave.Instance.Facts.SetFact("GotChartOrLandmark", true); }
        else { DelusionSave.Instance.Facts.SetFact("GotChartOrLandmark", false); }
    }

    public void CheckCharts()
    {
        DelusionBooks.Instance.ChartHandIn();
    }

    /// <summary>
    /// For "HallowPortal" this reads HallowPortal_IsActive and writes PortalCheck_HallowPortal. The
    /// portal matching this NPC's own academyPortalType is written false, and reading that type
    /// needs academyPortalScript assigned.
    /// </summary>
    void SetPortalFact(string portalEnum)
    {
        string myFactString = portalEnum + "_IsActive";
        string returnFactString = "PortalCheck_" + portalEnum;

        bool isActive = false;
        DelusionSave.Instance.Facts.GetFact(myFactString, out isActive);
        Debug.Log(myFactString + " getting fact: " + isActive.ToString());
        if (academyPortalScript.academyPortalType.ToString().Equals(portalEnum))
        {
            isActive = false;
        }
        DelusionSave.Instance.Facts.SetFact(returnFactString, isActive);
    }
    IEnumerator DelayedShop()
    {
        yield return 0;
        shopSpeaker.Activate();
    }

    public void TestMethod()
    {
        Debug.LogWarning("TEST METHOD CALLED");
    }
}

/*
 * Controls which journal and dialogue panels are visible. It keeps one active panel state, and
 * each of the four main pages (inventory, equipment, character, quest) also remembers its own
 * sub-tab. Each Activate method hides the shared panel set through DisableAllPanels, records the
 * new state, turns on its own objects and asks other singletons (inventory, stats, equipment,
 * alchemy, books) to fill them. Sub-tabs go through EnableSubCategories, which assigns icons and
 * then routes through ChangeSubCategory to one SelectSubCat method that switches content and
 * updates the tab visuals. Scroll events from the input singleton move between main pages and
 * sub-tabs, and GUIChangeEvent is raised after changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.InputSystem.UI;

public class DelusionCharPanels : MonoSingleton<DelusionCharPanels> {
    //PANEL CONTROLS
    private DelusionInputAsset controls;
    /// <summary>
    /// Inventory, character, equipment and quest are the main pages. They are the ones cycled by
    /// ScrollPanelLeft/Right, recorded in lastActiveCharPanel and given a stored sub-tab; the other
    /// states are standalone panels.
    /// </summary>
    public enum ActiveCharacterPanel { inventory, character, equipment, quest, speech, choice, item, roll, rest, shop, craft, alchemy, book, charCreate }
    /// <summary>
    /// The panel currently shown. Each Activate method sets it, and every scroll and sub-tab
    /// handler reads it to decide what an input means.
    /// </summary>
    public ActiveCharacterPanel activeCharPanel;
    /// <summary>
    /// The last main page opened. Only ActivateInventory, ActivateCharacter, ActivateEquipment and
    /// ActivateQuest write it, so ActivateCharPanels can return to that page after a shop, dialogue
    /// or other standalone panel.
    /// </summary>
    public ActiveCharacterPanel lastActiveCharPanel;

    //SUBCATEGORIES
    public enum SubCatType { tab1, tab2, tab3, tab4, tab5}
    /// <summary>
    /// Remembered sub-tab per main page. EnableSubcatSelected writes it and EnableSubCategories
    /// reapplies it when that page opens again; usable ranges follow the icons set in
    /// EnableSubCategories: five for inventory, three for character and quest, two for equipment.
    /// </summary>
    public SubCatType inventorySubCat;
    public SubCatType equipmentSubCat;
    public SubCatType characterSubCat;
    public SubCatType questSubCat;

    //ANIMATION//
    [Header("Playables Animation")]
    public PlayableDirector charPanelsDirector;

    //GUI PANELS//
    [Header("GUI Panels")]
    public GameObject[] requiredParents;
    /// <summary>
    /// Parent of the bottom sub-tab row, switched on by EnableSubcatSelected every time a sub-tab
    /// is chosen.
    /// </summary>
    public GameObject subcatBotParent;
    public GameObject journalContainer;
    public GameObject mainTabs;
    public GameObject closePanelsTab;
    public GameObject mainPanel;
    public GameObject sidePanel;
    public GameObject inventoryPanel;
    public GameObject itemPanel;
    public GameObject itemAcceptButton;
    public GameObject statsNotesPanel;
    public GameObject characterPanel;
    public GameObject equipmentPanel;
    public GameObject rollPanel;
    public GameObject speechPanel;
    public GameObject choicePanel;
    public GameObject itemPanelSeperate;
    public GameObject restPanel;
    public GameObject alchemyPanel;
    public GameObject booksPanel;
    public GameObject questNotePanel;
    public GameObject charCreatePanel;
    public GameObject mapPanel;

    [Header("SubCat Panels")]
    public GameObject[] equipmentTabs = new GameObject[2];
    /// <summary>
    /// SetCharacterTab reads indices 0 to 2, so all three entries must be assigned.
    /// </summary>
    public GameObject[] characterTabs = new GameObject[3];

    [Header("Main Tabs")]
    public Button[] mainTabButtons = new Button[4];

    [Header("SubCat Tabs")]
    public GameObject[] subCat_Bot = new GameObject[5];
    public Image[] subCat_BotImage = new Image[5];
    public GameObject[] subCat_Top = new GameObject[5];
    public Image[] subCat_TopImage = new Image[5];

    /// <summary>
    /// Icons last passed to SetSubCategories; a null slot means that sub-tab is unused on the
    /// current page.
    /// </summary>
    private Sprite[] newTabSprites = new Sprite[5];
    /// <summary>
    /// Whether each sub-tab slot has an icon on the current page; EnableSubcatSelected uses it to
    /// show only populated unselected tabs.
    /// </summary>
    private bool[] activeTabs = new bool[5];


    [Header("Speech Panels")]
    public GameObject dialogueText;
    public GameObject dialogueChoices;
    public GameObject choiceArrows;
    public GameObject dialogueOptions;


    /// <summary>
    /// Uses the controls created in Init, so Init must have run before the component is enabled.
    /// </summary>
    void OnEnable() {
        controls.Enable();
    }
    void OnDisable() {
        controls.Disable();
    }

    /// <summary>
    /// Subscribes the four scroll handlers to the input singleton and sets the state to inventory
    /// without showing any panel yet.
    /// </summary>
    public override void Init() {
        base.Init();
        controls = new DelusionInputAsset();
        //INPUT SYSTEM: ENABLE CONTROLS FOR PANELS & PAGES
        MonoSingleton<DelusionInput>.Instance.PanelLeft += ScrollPanelLeft;
        MonoSingleton<DelusionInput>.Instance.PanelRight += ScrollPanelRight;
        MonoSingleton<DelusionInput>.Instance.PageLeft += ScrollPageLeft;
        MonoSingleton<DelusionInput>.Instance.PageRight += ScrollPageRight;
        activeCharPanel = ActiveCharacterPanel.inventory;
        Debug.Log("Delusion Menu Init!");
    }
    /// <summary>
    /// Disposes the input asset (the null check covers Init never having run) and unsubscribes the
    /// scroll handlers, so the input singleton keeps no delegates pointing at this destroyed
    /// component.
    /// </summary>
    public override void OnDestroy() {
        base.OnDestroy();
        controls?.Dispose();
        // With the input singleton already gone there is nothing left to unsubscribe from.
        if (MonoSingleton<DelusionInput>.Instance == null) {
            return;
        }
        
        //INPUT SYSTEM: DISABLE CONTROLS FOR PANELS & PAGES
        MonoSingleton<DelusionInput>.Instance.PageLeft -= ScrollPageLeft;
        MonoSingleton<DelusionInput>.Instance.PageRight -= ScrollPageRight;
        MonoSingleton<DelusionInput>.Instance.PanelLeft -= ScrollPanelLeft;
        MonoSingleton<DelusionInput>.Instance.PanelRight -= ScrollPanelRight;
    }

    /// <summary>
    /// Cycles main pages backwards: inventory to quest, quest to character, character to equipment,
    /// equipment to inventory. It calls the Activate methods directly rather than ActivatePanel, so
    /// no page-turn sound or director playback happens. It is ignored while the game panel state is
    /// inactive, and any non-main state only logs.
    /// </summary>
    private void ScrollPanelLeft() {
        if (MonoSingleton<DelusionGUI>.Instance.gamePanelState == DelusionGUI.GamePanelState.inactive) { return; }
        switch (activeCharPanel) {
            case ActiveCharacterPanel.inventory: { ActivateQuest(); break; }
            case ActiveCharacterPanel.equipment: { ActivateInventory(); break; }
            case ActiveCharacterPanel.character: { ActivateEquipment(); break; }
            case ActiveCharacterPanel.quest: { ActivateCharacter(); break; }
            default:
                Debug.Log("Wrong Character Panel: " + activeCharPanel);
                break;
        }
    }
    /// <summary>
    /// Forward cycle, the reverse of ScrollPanelLeft: inventory, equipment, character, quest, then
    /// back to inventory.
    /// </summary>
    private void ScrollPanelRight() {
        if (MonoSingleton<DelusionGUI>.Instance.gamePanelState == DelusionGUI.GamePanelState.inactive) { return; }
        switch (activeCharPanel) {
            case ActiveCharacterPanel.inventory: { ActivateEquipment(); break; }
            case ActiveCharacterPanel.equipment: { ActivateCharacter(); break; }
            case ActiveCharacterPanel.character: { ActivateQuest(); break; }
            case ActiveCharacterPanel.quest: { ActivateInventory(); break; }
            default:
                Debug.Log("Wrong Character Panel: "+ activeCharPanel);
                break;
        }
    }

    /// <summary>
    /// Reopens the journal on the last main page used. It first turns on every object in
    /// requiredParents, then goes through ActivatePanel for sound, animation and the GUI change
    /// event. Any remembered state other than character, equipment or quest falls back to
    /// inventory.
    /// </summary>
    public void ActivateCharPanels() {
        foreach (GameObject go in requiredParents) {
            go.SetActive(true);
        }
        switch (lastActiveCharPanel) {
            case ActiveCharacterPanel.character:
                ActivatePanel(ActiveCharacterPanel.character);
                break;
            case ActiveCharacterPanel.equipment:
                ActivatePanel(ActiveCharacterPanel.equipment);
                break;
            case ActiveCharacterPanel.quest:
                ActivatePanel(ActiveCharacterPanel.quest);
                break;
            default:
                ActivatePanel(ActiveCharacterPanel.inventory);
                break;
        }
        // CancelInvoke stops every pending Invoke call scheduled on this component.
        CancelInvoke();
    }
    void RefreshStats() {
        MonoSingleton<DelusionStats>.Instance.RefreshStats();
    }
    /// <summary>
    /// Central switch for opening a panel by state: it hides everything, plays the page-turn sound
    /// and calls the matching Activate method. Main pages also play charPanelsDirector here. Craft
    /// and alchemy pass animates true, so ActivateCraft plays the director itself. Speech, choice,
    /// item, roll, rest, book and charCreate open without it. States with no case, such as shop,
    /// open the inventory page.
    /// </summary>
    public void ActivatePanel(ActiveCharacterPanel newPanel) {
        DisableAllPanels();
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.pageTurn);
        switch (newPanel) {
            case ActiveCharacterPanel.inventory: {
                    ActivateInventory();
                    charPanelsDirector.Play();
                    break;
                }
            case ActiveCharacterPanel.character: {
                    ActivateCharacter();
                    charPanelsDirector.Play();
                    break;
                }
            case ActiveCharacterPanel.equipment: {
                    ActivateEquipment();
                    charPanelsDirector.Play();
                    break;
                }
            case ActiveCharacterPanel.quest: {
                    ActivateQuest();
                    charPanelsDirector.Play();
                    break;
                }
            case ActiveCharacterPanel.craft:
                ActivateEquipCraft(true);
                break;
            case ActiveCharacterPanel.speech:
                ActivateSpeech();
                break;
            case ActiveCharacterPanel.choice:
                ActivateChoice();
                break;
            case ActiveCharacterPanel.item:
                ActivateItem();
                break;
            case ActiveCharacterPanel.roll:
                ActivateRoll();
                break;
            case ActiveCharacterPanel.rest:
                ActivateRest();
                break;
            case ActiveCharacterPanel.alchemy:
                ActivateAlchemy(true);
                break;
            case ActiveCharacterPanel.book:
                ActivateBook();
                break;
            case ActiveCharacterPanel.charCreate:
                ActivateCharCreation();
                break;
            default: { 
                    ActivateInventory();
                    charPanelsDirector.Play();
                    break; 
                }
        }

        // Raised after every case, including those whose Activate method never raises it itself.
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
    }

    /// <summary>
    /// Standalone panel: it hides mainTabs so the main page tabs are not shown while it is open.
    /// Quest note, character creation, roll and rest do the same.
    /// </summary>
    internal void ActivateBook() {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.book;
        mainTabs.SetActive(false);
        booksPanel.SetActive(true);
    }

    /// <summary>
    /// The quest note reuses the book state, so scroll and sub-tab handlers treat it exactly like
    /// the book panel.
    /// </summary>
    internal void ActivateQuestNote() {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.book;
        mainTabs.SetActive(false);
        questNotePanel.SetActive(true);
    }

    internal void ActivateCharCreation() {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.charCreate;
        mainTabs.SetActive(false);
        charCreatePanel.SetActive(true);
    }

    public void ActivateRoll() {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.roll;
        mainTabs.SetActive(false);
        rollPanel.SetActive(true);
    }
    public void ActivateRest() {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.rest;
        mainTabs.SetActive(false);
        restPanel.SetActive(true);
    }
    /// <summary>
    /// Opens the inventory page and records it as the last main page. StartInventoryDisplay runs
    /// before EnableSubCategories(true), which reapplies the remembered inventorySubCat and tells
    /// the inventory to switch to that category. SetSelectedMainTab then makes tab 0
    /// non-interactable to mark it as current.
    /// </summary>
    public void ActivateInventory() {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.inventory;
        lastActiveCharPanel = ActiveCharacterPanel.inventory; //WE ARE WORKING WITH INVENTORY PANELS, KEEP THIS IN MIND WHILE WE GO THROUGH THIS SCRIPT
        journalContainer.SetActive(true);
        inventoryPanel.SetActive(true);
        itemPanel.SetActive(true);
        mainPanel.SetActive(true);
        itemAcceptButton.SetActive(false);
        MonoSingleton<DelusionInventory>.Instance.StartInventoryDisplay();
        EnableSubCategories(true);
        SetSelectedMainTab(ActiveCharacterPanel.inventory);
    }
    /// <summary>
    /// Opens the shop on the inventory layout. The state is set to shop before
    /// EnableSubCategories(false), so the shop icons are chosen and tab one is marked without
    /// calling SwitchToBuy, leaving the content that StartShop set up. Shop never writes
    /// lastActiveCharPanel, so ActivateCharPanels later returns to the previous main page.
    /// </summary>
    public void ActivateShop(List<ItemInstance> buyList, SellCategory[] sellCats) {
        foreach (GameObject go in requiredParents) {
            go.SetActive(true);
        }
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.shop;
        journalContainer.SetActive(true);
        inventoryPanel.SetActive(true);
        itemPanel.SetActive(true);
        mainPanel.SetActive(true);
        itemAcceptButton.SetActive(false);
        MonoSingleton<DelusionInventory>.Instance.StartShop(buyList, sellCats);
        EnableSubCategories(false);
        closePanelsTab.SetActive(true);
        charPanelsDirector.Play();
    }

    public void ActivateAlchemy(bool animates) {
        ActivateCraft(ActiveCharacterPanel.alchemy, animates);
    }

    public void ActivateEquipCraft(bool animates) {
        ActivateCraft(ActiveCharacterPanel.craft, animates);
    }

    /// <summary>
    /// Shared body of ActivateAlchemy and ActivateEquipCraft. Alchemy shows alchemyPanel and starts
    /// the alchemy singleton; any other craftType is treated as crafting, showing inventoryPanel
    /// and calling StartCraft. Sub-tabs are then set with isSwitching false, so the content just
    /// started is not switched again. The animates flag only decides whether the director plays.
    /// </summary>
    public void ActivateCraft(ActiveCharacterPanel craftType, bool animates) {
        foreach (GameObject go in requiredParents) {
            go.SetActive(true);
        }
        DisableAllPanels();
        journalContainer.SetActive(true);
        itemPanel.SetActive(true);
        mainPanel.SetActive(true);
        itemAcceptButton.SetActive(false);
        
        if (craftType == ActiveCharacterPanel.alchemy) {
            activeCharPanel = ActiveCharacterPanel.alchemy;
            alchemyPanel.SetActive(true);
            MonoSingleton<DelusionAlchemy>.Instance.StartAlchemy();
        } else {
            activeCharPanel = ActiveCharacterPanel.craft;
            inventoryPanel.SetActive(true);
            MonoSingleton<DelusionInventory>.Instance.StartCraft();
        }

        EnableSubCategories(false);
        closePanelsTab.SetActive(true);
        if (animates) {
            charPanelsDirector.Play();
        }
    }

    /// <summary>
    /// Shows the separate item panel and starts DelayedItemOpen, which sets it active once more on
    /// the next frame. Unlike the main pages, it does not touch journalContainer or the sub-tabs.
    /// </summary>
    public void ActivateItem() {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.item;
        Debug.Log("activateITEM");
        itemPanelSeperate.SetActive(true); 
        StartCoroutine(DelayedItemOpen()); 
    }

    IEnumerator DelayedItemOpen() {
        // In a Unity coroutine, yield return 0 waits one frame before the next line runs.
        yield return 0;
        itemPanelSeperate.SetActive(true); 
    }

    /// <summary>
    /// Character page: it records the state, shows the character and item panels, restores
    /// characterSubCat through EnableSubCategories, and then refreshes stats once more at the end.
    /// </summary>
    public void ActivateCharacter() {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.character;
        lastActiveCharPanel = ActiveCharacterPanel.character; //WE ARE WORKING WITH character PANELS, KEEP THIS IN MIND WHILE WE GO THROUGH THIS SCRIPT
        journalContainer.SetActive(true);
        mainPanel.SetActive(true);
        characterPanel.SetActive(true);
        itemPanel.SetActive(true);
        EnableSubCategories(true);
        SetSelectedMainTab(ActiveCharacterPanel.character);
        MonoSingleton<DelusionStats>.Instance.RefreshStats();
    }

    /// <summary>
    /// Equipment page: RefreshEquipment runs before the panels are shown and before the remembered
    /// equipmentSubCat is reapplied through SetEquipmentTab.
    /// </summary>
    public void ActivateEquipment() {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.equipment;
        lastActiveCharPanel = ActiveCharacterPanel.equipment; //WE ARE WORKING WITH equipment PANELS, KEEP THIS IN MIND WHILE WE GO THROUGH THIS SCRIPT
        MonoSingleton<DelusionEquipment>.Instance.RefreshEquipment();
        journalContainer.SetActive(true);
        mainPanel.SetActive(true);
        equipmentPanel.SetActive(true);
        statsNotesPanel.SetActive(true);
        EnableSubCategories(true);
        SetSelectedMainTab(ActiveCharacterPanel.equipment);
    }
    /// <summary>
    /// Opens equipment and then forces sub-tab one, whatever equipmentSubCat held;
    /// ActivateUsablesSubCat does the same for sub-tab two. Both raise GUIChangeEvent again after
    /// the switch.
    /// </summary>
    public void ActivateEquipmentSubCat() {
        ActivateEquipment();
        ChangeSubCategory(SubCatType.tab1, true);
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
    }
    public void ActivateUsablesSubCat() {
        ActivateEquipment();
        ChangeSubCategory(SubCatType.tab2, true);
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
    }
    /// <summary>
    /// Sub-tab two shows equipmentTabs[1]; any other value, including tab3 and above, shows
    /// equipmentTabs[0]. Stats are refreshed after the switch.
    /// </summary>
    void SetEquipmentTab(SubCatType tab) {
        Debug.Log("[CHAR PANELS] - SettingEquipemtnTabs."+ tab.ToString());
        equipmentTabs[0].SetActive(false);
        equipmentTabs[1].SetActive(false);
        if (tab == SubCatType.tab2) {
            equipmentTabs[1].SetActive(true);
        } else {
            equipmentTabs[0].SetActive(true);
        }
        MonoSingleton<DelusionStats>.Instance.RefreshStats();
    }
    /// <summary>
    /// Shows one of three character views: tab2 shows index 1, tab3 shows index 2, and anything
    /// else shows index 0.
    /// </summary>
    void SetCharacterTab(SubCatType tab) {
        characterTabs[0].SetActive(false);
        characterTabs[1].SetActive(false);
        characterTabs[2].SetActive(false);
        switch (tab) {
            case SubCatType.tab2: { characterTabs[1].SetActive(true); break; }
            case SubCatType.tab3: { characterTabs[2].SetActive(true); break; }
            default: { characterTabs[0].SetActive(true); break; }
        }
    }

    /// <summary>
    /// Quest page: it starts the active quest list before EnableSubCategories restores questSubCat.
    /// A stored tab two then switches to completed quests, and a stored tab three swaps in the map.
    /// </summary>
    public void ActivateQuest() {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.quest;
        lastActiveCharPanel = ActiveCharacterPanel.quest; //WE ARE WORKING WITH quest PANELS, KEEP THIS IN MIND WHILE WE GO THROUGH THIS SCRIPT
        journalContainer.SetActive(true);
        mainPanel.SetActive(true);
        itemAcceptButton.SetActive(false);
        inventoryPanel.SetActive(true);
        itemPanel.SetActive(true);
        MonoSingleton<DelusionInventory>.Instance.StartActiveQuests();
        EnableSubCategories(true);
        SetSelectedMainTab(ActiveCharacterPanel.quest);
    }
    /// <summary>
    /// Shows exactly one of inventoryPanel and mapPanel. When the map opens, RefreshMap runs now
    /// and again one frame later through DelayedRefreshMap.
    /// </summary>
    public void QuestMapToggle(bool isActive) {
        inventoryPanel.SetActive(!isActive);
        mapPanel.SetActive(isActive);
        if (isActive) {
            MonoSingleton<DelusionBooks>.Instance.RefreshMap();
            StartCoroutine(DelayedRefreshMap());
        }
    }
    IEnumerator DelayedRefreshMap() {
        // In Unity, yielding a non-null value such as 1 waits one frame, the same as yield return
        // 0.
        yield return 1;
        MonoSingleton<DelusionBooks>.Instance.RefreshMap();
    }

    /// <summary>
    /// Marks the current main page by making its button non-interactable and the other three
    /// interactable. Mapping: equipment is 1, character is 2, quest is 3, and anything else,
    /// including inventory, is 0.
    /// </summary>
    void SetSelectedMainTab(ActiveCharacterPanel tab) {
        mainTabButtons[0].interactable = true;
        mainTabButtons[1].interactable = true;
        mainTabButtons[2].interactable = true;
        mainTabButtons[3].interactable = true;
        switch (tab) {
            case ActiveCharacterPanel.equipment:
                mainTabButtons[1].interactable = false; break;
            case ActiveCharacterPanel.character:
                mainTabButtons[2].interactable = false; break;
            case ActiveCharacterPanel.quest:
                mainTabButtons[3].interactable = false; break;
            default:
                mainTabButtons[0].interactable = false; break;
        }
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
    }
    /// <summary>
    /// Speech and choice both show speechPanel; only the recorded state differs, which changes how
    /// later scroll and sub-tab input is handled.
    /// </summary>
    public void ActivateSpeech() {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.speech;
        speechPanel.SetActive(true);
    }
    public void ActivateChoice() {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.choice;
        speechPanel.SetActive(true);
    }

    /// <summary>
    /// Opens the inventory layout with a close tab and sets the state to inventory. It leaves
    /// lastActiveCharPanel, the sub-tab row and the main tab selection unchanged.
    /// </summary>
    public void ActivateEquipmentSelect() {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.inventory;
        journalContainer.SetActive(true);
        mainPanel.SetActive(true);
        itemAcceptButton.SetActive(false);
        inventoryPanel.SetActive(true);
        itemPanel.SetActive(true);
        closePanelsTab.SetActive(true);
    }
    /// <summary>
    /// Clears the GUI's selected object first, then hides the panels the Activate methods switch
    /// on, so the previous state's panels are gone before the new ones appear. mainPanel, mainTabs,
    /// requiredParents and the sub-tab rows are left as they are.
    /// </summary>
    public void DisableAllPanels() {
        MonoSingleton<DelusionGUI>.Instance.ClearSelectedObject();
        journalContainer.SetActive(false);
        inventoryPanel.SetActive(false);
        itemPanel.SetActive(false);
        characterPanel.SetActive(false);
        statsNotesPanel.SetActive(false);
        equipmentPanel.SetActive(false);
        rollPanel.SetActive(false);
        speechPanel.SetActive(false);
        //SUB PANEL//
        itemPanelSeperate.SetActive(false);
        restPanel.SetActive(false);
        closePanelsTab.SetActive(false);
        alchemyPanel.SetActive(false);
        booksPanel.SetActive(false);
        questNotePanel.SetActive(false);
        charCreatePanel.SetActive(false);
        mapPanel.SetActive(false);
    }

    /// <summary>
    /// Moves one sub-tab left on a main page and stops at tab one. For example, inventorySubCat
    /// tab3 (2) gives 1 and selects tab2, while tab1 gives -1 and nothing happens. On other states
    /// it calls SelectSubCatOne(true), which switches content for shop, craft and alchemy and only
    /// logs an error elsewhere.
    /// </summary>
    private void ScrollPageLeft() {
        if (MonoSingleton<DelusionGUI>.Instance.gamePanelState == DelusionGUI.GamePanelState.inactive) { return; }
        int tabIndex = 0;
        switch (activeCharPanel) {
            case ActiveCharacterPanel.inventory:
                tabIndex = ((int)inventorySubCat) - 1;
                if(tabIndex >= 0) {
                    ChangeSubCategory((SubCatType)tabIndex, true); 
                }
                break;
            case ActiveCharacterPanel.character: 
                tabIndex = ((int)characterSubCat) - 1;
                if(tabIndex >= 0) {
                    ChangeSubCategory((SubCatType)tabIndex, true); 
                }
                break;
            case ActiveCharacterPanel.equipment:
                tabIndex = ((int)equipmentSubCat) - 1;
                if(tabIndex >= 0) {
                    ChangeSubCategory((SubCatType)tabIndex, true); 
                }
                break;
            case ActiveCharacterPanel.quest:
                tabIndex = ((int)questSubCat) - 1;
                if(tabIndex >= 0) {
                    ChangeSubCategory((SubCatType)tabIndex, true); 
                }
                break;
            default:
                SelectSubCatOne(true);
                break;
        }

    }

    /// <summary>
    /// Moves one sub-tab right, limited by how many tabs each page fills in EnableSubCategories: 5
    /// for inventory, 3 for character and quest, 2 for equipment. For example, equipmentSubCat tab1
    /// (0) gives 1 &lt; 2 and selects tab2; from tab2 the result 2 fails the check and nothing
    /// changes. Shop and craft jump straight to tab two, and other states fall to SelectSubCatOne.
    /// </summary>
    private void ScrollPageRight() {
        if (MonoSingleton<DelusionGUI>.Instance.gamePanelState == DelusionGUI.GamePanelState.inactive) { return; }
        int tabIndex = 0;
        switch (activeCharPanel) {
            case ActiveCharacterPanel.inventory:
                tabIndex = ((int)inventorySubCat) + 1;
                if (tabIndex < 5) {
                    ChangeSubCategory((SubCatType)tabIndex, true);
                }
                break;
            case ActiveCharacterPanel.character:
                tabIndex = ((int)characterSubCat) + 1;
                if (tabIndex < 3) {
                    ChangeSubCategory((SubCatType)tabIndex, true);
                }
                break;
            case ActiveCharacterPanel.equipment:
                tabIndex = ((int)equipmentSubCat) + 1;
                if (tabIndex < 2) {
                    ChangeSubCategory((SubCatType)tabIndex, true);
                }
                break;
            case ActiveCharacterPanel.quest:
                tabIndex = ((int)questSubCat) + 1;
                if (tabIndex < 3) {
                    ChangeSubCategory((SubCatType)tabIndex, true);
                }
                break;
            case ActiveCharacterPanel.shop:
            case ActiveCharacterPanel.craft:
                SelectSubCatTwo(true);
                break;
            default:
                SelectSubCatOne(true);
                break;
        }
    }

    void AnimatePanels() {
    }

    /// <summary>
    /// Builds the sub-tab row for the current state and then selects a tab. The first switch picks
    /// icons, and a null icon leaves that slot hidden; states with no case keep whatever row was
    /// built before. With isSwitching false only the tab visuals change, not the displayed content.
    /// </summary>
    public void EnableSubCategories(bool isSwitching) {
        switch (activeCharPanel) {
            case ActiveCharacterPanel.inventory:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconWeapons"),
                                 MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconArmour"),
                                 MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconUsable"),
                                 MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconSpells"),
                                 MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconKeys"));
                break;
            case ActiveCharacterPanel.character:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconChar"),
                                 MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconSkills"),
                                 MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconStatus"),
                                 null,null);
                break;
            case ActiveCharacterPanel.equipment:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconEquip"),
                                 MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconUseSpells"),
                                 null,null,null);
                break;
            case ActiveCharacterPanel.quest:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconQuest"),
                                MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconQuestComplete"),
                                MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconMap"),
                                null,null);
                break;
            case ActiveCharacterPanel.shop:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconBuy"),
                                MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconCoin"),
                                null,null,null);
                break;
            case ActiveCharacterPanel.craft:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconCraft"),
                                MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconWeave"),
                                null,null,null);
                break;
            case ActiveCharacterPanel.alchemy:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconAlchemy"),
                                null,null,null,null);
                break;
        }
        // Main pages restore their remembered tab, and other states go to tab one. For example,
        // reopening inventory with inventorySubCat tab4 calls SelectSubCatFour and switches the
        // inventory to spells.
        switch (activeCharPanel) {
            case ActiveCharacterPanel.inventory: ChangeSubCategory(inventorySubCat, isSwitching); break;
            case ActiveCharacterPanel.character: ChangeSubCategory(characterSubCat, isSwitching); break;
            case ActiveCharacterPanel.equipment: ChangeSubCategory(equipmentSubCat, isSwitching); break;
            case ActiveCharacterPanel.quest: ChangeSubCategory(questSubCat, isSwitching); break;
            default: SelectSubCatOne(isSwitching); break;
        }
    }

    /// <summary>
    /// Routes to the matching SelectSubCat method, then refreshes stats and raises GUIChangeEvent,
    /// even when that method only logged an error.
    /// </summary>
    public void ChangeSubCategory(SubCatType tab, bool isSwitching) {
        switch (tab) {
            case SubCatType.tab1: SelectSubCatOne(isSwitching); break;
            case SubCatType.tab2: SelectSubCatTwo(isSwitching); break;
            case SubCatType.tab3: SelectSubCatThree(isSwitching); break;
            case SubCatType.tab4:
                SelectSubCatFour(isSwitching); break;
            case SubCatType.tab5:
                SelectSubCatFive(isSwitching); break;
            default: SelectSubCatOne(isSwitching); break;

        }
        MonoSingleton<DelusionStats>.Instance.RefreshStats();
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
    }

    /// <summary>
    /// Each non-null sprite makes its slot visible on the bottom row, sets both the bottom and top
    /// images and marks the slot in activeTabs; null slots are hidden and cleared. Top tabs stay
    /// hidden until EnableSubcatSelected shows the selected one.
    /// </summary>
    public void SetSubCategories(Sprite spr0,Sprite spr1,Sprite spr2,Sprite spr3,Sprite spr4) {
        DisableAllSubcats();
        newTabSprites[0] = spr0;
        newTabSprites[1] = spr1;
        newTabSprites[2] = spr2;
        newTabSprites[3] = spr3;
        newTabSprites[4] = spr4;

        for (int i = 0; i < newTabSprites.Length; i++) {
            if (newTabSprites[i] != null) {
                subCat_Bot[i].SetActive(true);
                subCat_BotImage[i].sprite = newTabSprites[i];
                subCat_TopImage[i].sprite = newTabSprites[i];
                activeTabs[i] = true;
            } else {
                subCat_Bot[i].SetActive(false);
                activeTabs[i] = false;
            }
        } 
    }
    void DisableAllSubcats() {
        foreach (GameObject go in subCat_Bot) {
            go.SetActive(false);
        }
        foreach (GameObject go in subCat_Top) {
            go.SetActive(false);
        }
    }
    /// <summary>
    /// Shows the chosen tab in its top form and every other populated slot in its bottom form. It
    /// then stores the choice in the per-page field, for main pages only; shop, craft and alchemy
    /// keep no memory, so they open on tab one each time.
    /// </summary>
    void EnableSubcatSelected(SubCatType tab) {
        DisableAllSubcats();
        subcatBotParent.SetActive(true);
        for (int i = 0; i < activeTabs.Length; i++) {
            // The selected slot is shown on top regardless of what activeTabs holds for it.
            if(i == (int)tab) {
                subCat_Bot[i].SetActive(false);
                subCat_Top[i].SetActive(true);
            } else if(activeTabs[i] == true) {
                subCat_Bot[i].SetActive(true);
            } else {
                subCat_Bot[i].SetActive(false);
            }
        }
        switch (activeCharPanel) {
            case ActiveCharacterPanel.inventory: inventorySubCat = tab; break;
            case ActiveCharacterPanel.character: characterSubCat = tab; break;
            case ActiveCharacterPanel.equipment: equipmentSubCat = tab; break;
            case ActiveCharacterPanel.quest: questSubCat = tab; break;
        }

    }

    /// <summary>
    /// With isSwitching true, it tells the owning system to change content for tab one of the
    /// current state; states without a tab one log an error and return before the visuals change.
    /// With isSwitching false it only updates the tab visuals and the remembered sub-tab. The other
    /// SelectSubCat methods follow the same pattern with fewer supported states.
    /// </summary>
    public void SelectSubCatOne(bool isSwitching) {
        if (isSwitching) {
            switch (activeCharPanel) {

                case ActiveCharacterPanel.inventory: MonoSingleton<DelusionInventory>.Instance.SwitchToEquipment(); break;
                case ActiveCharacterPanel.character: SetCharacterTab(SubCatType.tab1); break;
                case ActiveCharacterPanel.equipment: SetEquipmentTab(SubCatType.tab1); break;
                // Tab one of the quest page hides the map before listing active quests.
                case ActiveCharacterPanel.quest:
                        QuestMapToggle(false);
                        MonoSingleton<DelusionInventory>.Instance.SwitchQuestsToActive();
                        break;
                case ActiveCharacterPanel.shop:
                    MonoSingleton<DelusionInventory>.Instance.SwitchToBuy(); break;
                case ActiveCharacterPanel.craft:
                    MonoSingleton<DelusionInventory>.Instance.StartCraft(); break;
                case ActiveCharacterPanel.alchemy:
                    MonoSingleton<DelusionAlchemy>.Instance.StartAlchemy(); break;
                default:
                    Debug.LogError("Switching SubCats: TAB 1 does not exist for "+ activeCharPanel);
                    return;
            }
        }
        EnableSubcatSelected(SubCatType.tab1);
    }

    /// <summary>
    /// Tab two is handled for inventory, character, equipment, quest, shop and craft; alchemy has
    /// only one icon and falls to the error branch.
    /// </summary>
    public void SelectSubCatTwo(bool isSwitching) {
        if (isSwitching) {
            switch (activeCharPanel) {

                case ActiveCharacterPanel.inventory: MonoSingleton<DelusionInventory>.Instance.SwitchToAccessories(); break;
                case ActiveCharacterPanel.character: SetCharacterTab(SubCatType.tab2); break;
                case ActiveCharacterPanel.equipment: SetEquipmentTab(SubCatType.tab2); break;
                case ActiveCharacterPanel.quest:
                    QuestMapToggle(false);
                    MonoSingleton<DelusionInventory>.Instance.SwitchQuestsToComplete();
                    break;

                case ActiveCharacterPanel.shop:
                    MonoSingleton<DelusionInventory>.Instance.SwitchToSell(); break;
                case ActiveCharacterPanel.craft:
                    MonoSingleton<DelusionInventory>.Instance.StartWeave(); break;
                default:
                    Debug.LogError("Switching SubCats: TAB 2 does not exist for " + activeCharPanel);
                    return;
            }
        }
        EnableSubcatSelected(SubCatType.tab2);
    }

    /// <summary>
    /// Tab three exists for inventory, character and quest; on the quest page it opens the map
    /// through QuestMapToggle(true).
    /// </summary>
    public void SelectSubCatThree(bool isSwitching) {
        if (isSwitching) {
            switch (activeCharPanel) {
                case ActiveCharacterPanel.inventory: MonoSingleton<DelusionInventory>.Instance.SwitchToUseables(); break;
                case ActiveCharacterPanel.character: SetCharacterTab(SubCatType.tab3); break;
                case ActiveCharacterPanel.quest:
                    QuestMapToggle(true);
                    break;
                default:
                    Debug.LogError("Switching SubCats: TAB 3 does not exist for " + activeCharPanel);
                    return;
            }
        }
        EnableSubcatSelected(SubCatType.tab3);
    }
    /// <summary>
    /// Tabs four and five exist only on the inventory page, matching the five icons given there.
    /// </summary>
    public void SelectSubCatFour(bool isSwitching) {
        if (isSwitching) {
            switch (activeCharPanel) {
                case ActiveCharacterPanel.inventory: MonoSingleton<DelusionInventory>.Instance.SwitchToSpells(); break;

                default:
                    Debug.LogError("Switching SubCats: TAB 4 does not exist for " + activeCharPanel);
                    return;
            }
        }
        EnableSubcatSelected(SubCatType.tab4);
    }
    public void SelectSubCatFive(bool isSwitching) {
        if (isSwitching) {
            switch (activeCharPanel) {
                case ActiveCharacterPanel.inventory: MonoSingleton<DelusionInventory>.Instance.SwitchToKeys(); break;

                default:
                    Debug.LogError("Switching SubCats: TAB 5 does not exist for " + activeCharPanel);
                    return;
            }
        }
        EnableSubcatSelected(SubCatType.tab5);
    }


    /// <summary>
    /// These dialogue parts are toggled one object at a time, and DisableAllPanels leaves them
    /// untouched; the speech panel that holds them is opened through ActivateSpeech or
    /// ActivateChoice.
    /// </summary>
    public void ActivateDialogueChoice() {
        dialogueChoices.SetActive(true);
    }

    public void HideDialogueChoice() {
        dialogueChoices.SetActive(false);
    }

    public void ActivateDialogueChoiceArrows() {
        choiceArrows.SetActive(true);
    }

    public void HideDialogueChoiceArrows() {
        choiceArrows.SetActive(false);
    }
    public void ActivateDialogueSpeech() {
        dialogueText.SetActive(true);
    }

    public void HideDialogueSpeech() {
        dialogueText.SetActive(false);
    }

    public void ActivateDialogueOptions() {
        dialogueOptions.SetActive(true);
    }

    public void HideDialogueOptions() {
        dialogueOptions.SetActive(false);
    }

}

/*
 * Runs four player-facing UI flows from one scene singleton: quest notes, paged books, map-chart
 * bookkeeping and the three-step character backstory. StartBook stores the requested state and
 * loads the book data. CalculateBookData then chooses the single or double layout and the image
 * flag, sets the start page, and puts the same text into both TextMeshPro fields; a coroutine
 * counts pages one frame later. Each Start* layout ends in RefreshBook, which can swap image and
 * text variants as the page crosses 1; arrow buttons step the page and refresh. Character creation
 * goes Prelude note, then Youth, Career, Downfall, each choice stored in DelusionStats before the
 * next stage's buttons are rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// CONTROL CLASS FOR THE PLAYER'S BOOK/INVENTORY/ETC STUFF
/// </summary>
public class DelusionBooks : MonoSingleton<DelusionBooks>
{
    #region Setup

    /// <summary>
    /// Set by StartBook, StartQuestNote and the Start* layout methods. RefreshBook may switch it
    /// between the image and text variant of the same layout while paging.
    /// </summary>
    [Header("Book State")]
    public BookState currentBookState = new();
    /// <summary>
    /// TextMeshPro page shown on the left or only page. 0 is the image page, and the arrow buttons
    /// clamp it to 0..99.
    /// </summary>
    public int currentBookPage = 1;
    /// <summary>
    /// Always currentBookPage + 1 after RefreshBook, so the right-hand field shows the page after
    /// the left one.
    /// </summary>
    private int nextBookPage;
    /// <summary>
    /// Page count read from TextMeshPro one frame after the text is set. Only the right arrow's
    /// enabled check uses it.
    /// </summary>
    public int currentPagesTotal = 1;

    [Header("TMP GUI Assignments")]
    public TextMeshProUGUI titleText;
    /// <summary>
    /// Both fields get the same full text in Page overflow mode; each shows a different page of it
    /// through pageToDisplay.
    /// </summary>
    public TextMeshProUGUI page1_Text,
        page2_Text;
    public TextMeshProUGUI page1_Num,
        page2_Num;
    /// <summary>
    /// Filled by StartQuestNote after the strings pass through GenerateTMPTags.
    /// </summary>
    public TextMeshProUGUI questNote_Title,
        questNote_Text;

    [Header("General GUI Assignments")]
    public GameObject doublePageBackImgs;
    public GameObject titleAndImagePage;
    public Image bookImage;
    /// <summary>
    /// page1 is switched on by every RefreshBook; page2 is shown only by the double layout.
    /// </summary>
    public GameObject page1,
        page2;
    public Button btn_Exit,
        btn_Left,
        btn_Right;
    /// <summary>
    /// Resized by StartQuestNote to 1200x650 for large notes or 900x450 otherwise.
    /// </summary>
    public RectTransform QuestNotePanel_Inner;
    /// <summary>
    /// Exactly one of these is active per quest note, chosen by whether a sprite ID was given.
    /// </summary>
    public GameObject QuestNotePanel_Words,
        QuestNotePanel_Sprite;

    /// <summary>
    /// Result of the text-file lookup for the open book; StartBook stops and returns false when it
    /// is null.
    /// </summary>
    private BookTextData currentBookData;
    /// <summary>
    /// Set by CalculateBookData from the state and forced true by SetDoubleLayout. It decides
    /// whether arrows step by 2 or 1 and which right-arrow limit applies.
    /// </summary>
    bool doublePages;
    /// <summary>
    /// Only decides the start page (0 with an image, 1 without) and whether the bold title is
    /// prepended to the text.
    /// </summary>
    bool hasImage;
    /// <summary>
    /// State requested in StartBook. RefreshBook uses it to return from the text variant to the
    /// image variant when paging back below 2.
    /// </summary>
    BookState startingBookState;
    bool bookHasLoaded;

    [Header("Map Stuff")]
    public MapUserInterface mapUI;

    [Header("Character Creation")]
    public ButtonCharCreation charStoryBtn_1;

    public ButtonCharCreation charStoryBtn_2,
        charStoryBtn_3,
        charStoryBtn_4;
    /// <summary>
    /// Set to the localized heading of each creation stage.
    /// </summary>
    public TextMeshProUGUI headerText;
    /// <summary>
    /// Hidden on the Youth step and shown on Career and Downfall, where CharStoryBackBtn has a
    /// stage to return to.
    /// </summary>
    public GameObject charCreateBackBtn;

    /// <summary>
    /// When true, the next BookButtonExit calls DemoComplete and clears it, so the demo end runs
    /// once per setting.
    /// </summary>
    [HideInInspector]
    public bool demoFinalNoteActive;

    // CHARACTER STORY
    private string statMod = "+ 2 "; // TRANSLATABLE STRING
    /// <summary>
    /// skillMod prefixes the Career and Downfall stat titles; statMod above prefixes the Youth
    /// title. GetStatTitle puts the localized stat name after either one.
    /// </summary>
    private string skillMod = "+ 20 "; // TRANSLATABLE STRING
    /// <summary>
    /// Declaration order is not play order. Play runs Prelude, Youth, Career, Downfall, then back
    /// to Inactive.
    /// </summary>
    public enum CharStoryStage
    {
        Inactive,
        Youth,
        Career,
        Downfall,
        Prelude
    }
    /// <summary>
    /// Read by the title, description and image getters, so it must hold the new stage before any
    /// Generate*Buttons call.
    /// </summary>
    public CharStoryStage currentCharStoryStage;

    #endregion

    //##################################################################################
    #region Core

    public override void Init()
    {
        base.Init();

        // CODED BOOK TEXT SETTINGS
        page1_Text.overflowMode = TextOverflowModes.Page;
        // Page overflow makes TextMeshPro split the text into pages, which pageToDisplay and
        // textInfo.pageCount depend on.
        page2_Text.overflowMode = TextOverflowModes.Page;

        // Inactive means closing a note or book leaves character creation alone.
        currentCharStoryStage = CharStoryStage.Inactive;
    }
    #endregion

    //##################################################################################
    #region Book/Note Stuff

    public bool StartQuestNote(string titleString, string contentString, bool isLarge, string spriteID)
    {
        // CHECK PLAYER CAN DO IT
        if (!MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle()) return false;

        // CONTAINER SIZE
        if (isLarge) QuestNotePanel_Inner.sizeDelta = new Vector2(1200, 650);
        else QuestNotePanel_Inner.sizeDelta = new Vector2(900, 450);

        // CONTAINER TEXT/IMAGE
        if (spriteID == null)
        {
            // A null spriteID shows the text panel. Any other ID hides it and shows the sprite
            // from the item database instead.
            QuestNotePanel_Words.SetActive(true);
            QuestNotePanel_Sprite.SetActive(false);
        }
        else
        {
            QuestNotePanel_Words.SetActive(false);
            QuestNotePanel_Sprite.SetActive(true);
            // The sprite panel's Image component gets whatever ReturnSprite gives for this ID.
            QuestNotePanel_Sprite.GetComponent<Image>().sprite =
                MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(spriteID);
        }

        //TEXT TEMPLATE
        titleString = MonoSingleton<DelusionTextFiles>.Instance.GenerateTMPTags(titleString);
        // Both strings go through GenerateTMPTags before display, so template markers in the text
        // files become TextMeshPro tags.
        contentString = MonoSingleton<DelusionTextFiles>.Instance.GenerateTMPTags(contentString);

        // UPDATE DATA
        currentBookState = BookState.QuestNote;
        // Reached only when the player was idle; otherwise the method returned false before
        // resizing or changing any panel.
        MonoSingleton<DelusionGUI>.Instance.ActivateQuestNote();
        questNote_Title.text = titleString;
        questNote_Text.text = contentString;
        return true;
    }

    #endregion

    //##################################################################################
    #region Charts & Region things

    public bool AddMapMarker()
    {
        // CHECK IF RIGHT LOCATION
        if (!MonoSingleton<DelusionRegions>.Instance.playerNearMapLandmark)
        {
            // The player is not near a landmark: show the failure note, record nothing and return
            // false.
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_MAP_NO", false);
            return false;
        }

        // CHECK FOR DUPLICATES
        string mapID = MonoSingleton<DelusionRegions>.Instance.currentMapLandmark;
        // An ID already in the saved list gets the same failure note, so each landmark is recorded
        // and rewarded once.
        if (MonoSingleton<DelusionStats>.Instance.CheckMapList(mapID))
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_MAP_NO", false);
            return false;
        }

        // ADD TO SAVED MAPPING LIST
        MonoSingleton<DelusionStats>.Instance.AddToMapList(mapID);
        // The ID is saved before the item is given and the map refreshed, so RefreshMap and
        // CheckHallowCharts already see it.
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconMap", "NOTE_MAP_UPDATED", true);

        // ADD TO PLAYER INVENTORY
        AddChartItem(MonoSingleton<DelusionRegions>.Instance.mapIsLandmark);

        // REFRESH MAP
        RefreshMap();
        // Runs on each successful marker add. Once all four hallow IDs are recorded, every such
        // call triggers "mapHallow" stage 20; the bool it returns is ignored here.
        CheckHallowCharts();

        // True only after the ID was saved, the item stored and the map refreshed.
        return true;
    }

    /// <summary>
    /// Gives one Poor-rarity item for the recorded location: "mapLandmark" when the landmark flag
    /// is set, "mapChart" otherwise.
    /// </summary>
    private void AddChartItem(bool isLandmark)
    {
        // IF LANDMARK IT'S MAP LANDMARK ELSE MAP CHART
        string itemID = "mapChart";
        if (isLandmark) itemID = "mapLandmark";

        // ADD A CHART TO PLAYER INVENTORY
        ItemInstance chart = MonoSingleton<DelusionInventory>
            .Instance.CreateItem(itemID, ItemRarity.Poor, 1);
        // Stored with amount 1 and a popup only when the item is new to the inventory.
        MonoSingleton<DelusionInventory>.Instance.StoreItem(chart, ItemPopupMode.PopupIfNew, 1);
    }

    /// <summary>
    /// True only for a non-null, non-empty list whose every entry passes CheckIndividualID. The
    /// loop never exits early, so each ID is checked. Example: {"hallowMid", null} is true once
    /// hallowMid is recorded, and {null} alone is true.
    /// </summary>
    public bool CheckMapIDs(List<string> mapsToCheck)
    {
        bool isTrue = true;

        // Null and empty lists count as not complete.
        if (mapsToCheck == null) return false;
        if (mapsToCheck.Count < 1) return false;

        for (int i = 0; i < mapsToCheck.Count; i++)
            if (!CheckIndividualID(mapsToCheck[i])) isTrue = false;

        return isTrue;
    }

    /// <summary>
    /// Null IDs count as recorded so they never fail a list check; any other ID is looked up in the
    /// saved map list.
    /// </summary>
    private bool CheckIndividualID(string mapID)
    {
        if (mapID == null) return true; // IGNORE NULL IDS
        return MonoSingleton<DelusionStats>.Instance.CheckMapList(mapID);
    }

    /// <summary>
    /// Builds a new list of the four hallow IDs on each call, for CheckMapIDs in CheckHallowCharts.
    /// </summary>
    private List<string> ReturnHallowMapList()
    {
        List<string> mylist = new();
        mylist.Add("hallowMid");
        mylist.Add("hallowWest");
        mylist.Add("hallowEast");
        mylist.Add("hallowSouth");

        return mylist;
    }

    /// <summary>
    /// Plain product with no cap. Example: 3 items at 8 gold each gives 24.
    /// </summary>
    private int ChartRewardCalculate(int amount, int goldPerChart)
    {
        return amount * goldPerChart;
    }

    /// <summary>
    /// Trades every held chart and landmark item for coin, then updates region tasks, the academy
    /// task and the related save facts.
    /// </summary>
    public void ChartHandIn()
    {
        // CHECK FOR CHARTS
        ItemInstance entryItemC = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("mapChart");
        ItemInstance entryItemL = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("mapLandmark");
        // Holding neither item ends the hand-in with no coin, no task checks and no fact changes.
        if (entryItemC == null && entryItemL == null) return;

        // CALCULATE
        int goldAmount_C = 0, goldAmount_L = 0;
        // Charts pay 8 gold each and landmarks 4. Example: 3 charts and 2 landmarks give 24 + 8 =
        // 32 coin in one ChangeCoin call.
        if (entryItemC != null) goldAmount_C = ChartRewardCalculate(entryItemC.amount, 8);
        if (entryItemL != null) goldAmount_L = ChartRewardCalculate(entryItemL.amount, 4);
        int totalGoldAmount = goldAmount_C + goldAmount_L;

        // TRADE
        MonoSingleton<DelusionStats>.Instance.ChangeCoin(totalGoldAmount, true, true);
        // The whole stack of each held item type is removed, matching the amount that was paid
        // for.
        if (entryItemC != null) 
            MonoSingleton<DelusionInventory>.Instance.RemoveItem(entryItemC, entryItemC.amount, true);
        if (entryItemL != null)
            MonoSingleton<DelusionInventory>.Instance.RemoveItem(entryItemL, entryItemL.amount, true);

        // CHECK TASK HANDIN
        CheckRegionCharts();

        // CHECK ACADEMY RECC
        CheckAcademyReccomendation();

        // CHECK GENERAL FACT
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("GotChartOrLandmark", false);
    }
    
    // TO ACTIVATE CHART IDS LIST
    private void CheckRegionCharts()
    {
        // ChartsRegionComplete ends up true only on the call where a region first completes; every
        // other call writes false.
        bool isTrue = false;

        // HALLOW
        bool hallowDone = true;
        // GetFact's out parameter overwrites the initial true, so the stored fact decides this.
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact("ChartsHallowComplete", out hallowDone);
        // && short-circuits, so CheckHallowCharts, which triggers stage 20, runs only while the
        // hallow fact is still unset. Stage 30 then follows stage 20 in the same call.
        if (!hallowDone && CheckHallowCharts())
        {
            MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("mapHallow", 30, true);
            // Saving the fact makes stage 30 and the region flag fire once for the hallow region.
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("ChartsHallowComplete", true);
            isTrue = true;
        }

        // Written on every hand-in, so a true from an earlier hand-in is replaced by false on the
        // next one.
        if (isTrue) MonoSingleton<DelusionSave>.Instance.Facts.SetFact("ChartsRegionComplete", true);
        else MonoSingleton<DelusionSave>.Instance.Facts.SetFact("ChartsRegionComplete", false);
    }

    // HALLOW
    private bool CheckHallowCharts()
    {
        // All four hallow IDs recorded: trigger "mapHallow" stage 20 and return true. Otherwise
        // return false and trigger nothing.
        if (CheckMapIDs(ReturnHallowMapList()))
        {
            MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("mapHallow", 20, true);
            return true;
        }

        return false;
    }

    // ENDLESS
    private bool CheckEndlessCharts()
    {
        return false;
    }

    // CLOCKWORK
    private bool CheckClockworkCharts()
    {
        return false;
    }

    // SPECIAL LOCATIONS
    private void CheckSpecialCharts()
    {
    }

    /// <summary>
    /// Moves "academyEntry" to stage 40 when the task is missing or below stage 40 and more than 3
    /// maps are recorded. Example: stage 30 with 4 maps triggers it; stage 40 or exactly 3 maps
    /// does not.
    /// </summary>
    private void CheckAcademyReccomendation()
    {
        bool isTrue = false;

        bool taskInactive = false;
        Task academyTask = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("academyEntry");
        // A null task counts as inactive, so having no task at all still allows the trigger.
        if (academyTask == null) taskInactive = true; // or complete
        else if (academyTask.activeStage.stageID < 40) taskInactive = true;
        if (taskInactive && MonoSingleton<DelusionStats>.Instance.CheckMapCount() > 3)
        {
            MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("academyEntry", 40, true);
            isTrue = true;
        }

        // ChartsForAcademy is true only on the hand-in that triggered stage 40 and false on every
        // other one.
        if (isTrue) MonoSingleton<DelusionSave>.Instance.Facts.SetFact("ChartsForAcademy", true);
        else MonoSingleton<DelusionSave>.Instance.Facts.SetFact("ChartsForAcademy", false);
    }

    /// <summary>
    /// Both map methods just forward to mapUI.
    /// </summary>
    public void RefreshMap()
    {
        mapUI.RefreshData();
    }

    public void ResetMap()
    {
        mapUI.DeactivateAll();
    }
    #endregion

    //##################################################################################
    #region Book GUI Setup

    public bool StartBook(string bookID, BookState newBookState)
    {
        // CHECK PLAYER CAN DO IT
        if (!MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle()) return false;

        // BOOK TYPEING 
        startingBookState = newBookState;
        // startingBookState keeps the requested state for RefreshBook; currentBookState may change
        // later as layouts fall back or swap.
        currentBookState = newBookState;
        // Book data comes from the text-file singleton by ID.
        currentBookData = MonoSingleton<DelusionTextFiles>.Instance.ReturnBook(bookID);
        if (currentBookData == null) return false;
        // Must run before the layout switch: it sets doublePages, hasImage, the start page and the
        // text that the layout methods then page through.
        CalculateBookData();

        // Image states fall back to their text variant when the book has no sprite. Other states
        // such as QuestNote get no layout call.
        switch (newBookState)
        {
            case BookState.SingleText:
                StartSingleText();
                break;
            case BookState.SingleImage:
                StartSingleImage();
                break;
            case BookState.DoubleText:
                StartDoubleText();
                break;
            case BookState.DoubleImage:
                StartDoubleImage();
                break;
        }

        // GUI CONTAINER
        MonoSingleton<DelusionGUI>.Instance.ActivateBook();

        // ADD THE BOOK TO PLAYER'S BOOKS READ LIST IF DOESN'T EXIST
        if (!MonoSingleton<DelusionStats>.Instance.characterStats.booksReadList.Contains(bookID))
            MonoSingleton<DelusionStats>.Instance.characterStats.booksReadList.Add(bookID);

        // Reached only when the player was idle and the book data was found.
        bookHasLoaded = true;
        return true;
    }

    /// <summary>
    /// Sets the paging flags and start page from the state, fills the title, sprite and both text
    /// fields, then starts the delayed page count.
    /// </summary>
    private void CalculateBookData()
    {
        // BACKFILL THE PAGE FUNCTION
        switch (currentBookState)
        {
            case BookState.SingleText:
                doublePages = false;
                hasImage = false;
                break;
            case BookState.SingleImage:
                // TECHNICALLY STARTS AT 0 BUT 1 BY DEFAULT
                doublePages = false;
                hasImage = true;
                break;
            case BookState.DoubleText:
                doublePages = true;
                hasImage = false;
                break;
            case BookState.DoubleImage:
                // TECHNICALLY STARTS AT -1 BUT 0 BY DEFAULT
                doublePages = true;
                hasImage = true;
                break;
        }

        // START PAGE
        if (hasImage) currentBookPage = 0;
        else currentBookPage = 1;

        // TEXT TEMPLATE
        string text = currentBookData.bookText;
        // Text states get the bold title and two line breaks before the body. Image states show
        // the title only in titleText on the image page.
        if (!hasImage && !string.IsNullOrEmpty(currentBookData.bookTitle))
            text = "<b>" + currentBookData.bookTitle + "</b><br><br>" + currentBookData.bookText;

        Debug.Log("book state: " + currentBookState);
        // SET STUFF
        Debug.Log("SETTING BOOK CURRENT PAGE TO: " + currentBookPage);
        // The book sprite is changed only when the data has one; otherwise the previous sprite
        // stays assigned.
        if (currentBookData.hasSprite) bookImage.sprite =
            MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(
                currentBookData.bookSpriteID);
        titleText.text = currentBookData.bookTitle;
        page1_Text.gameObject.SetActive(true);
        // Both fields get identical text; RefreshBook later sets which page each one displays.
        page1_Text.text = text;
        page2_Text.text = text;

        // The page count is taken a frame later, after the new text has been set on the fields.
        StartCoroutine(DelayedPageCheck());
    }

    /// <summary>
    /// Waits one frame, forces a mesh rebuild so textInfo matches the new text, stores the page
    /// count, then redoes the arrow states with the real total.
    /// </summary>
    IEnumerator DelayedPageCheck()
    {
        yield return null;

        // DoubleImage reads page2_Text, which the double layout keeps active while page1_Text is
        // hidden. The other states read page1_Text.
        if (currentBookState != BookState.DoubleImage)
        {
            page1_Text.ForceMeshUpdate();
            currentPagesTotal = page1_Text.textInfo.pageCount;
        }
        else
        {
            page2_Text.ForceMeshUpdate();
            currentPagesTotal = page2_Text.textInfo.pageCount;
        }

        Debug.Log("currentPagesTotal = pageX_Text.textInfo.pageCount = " + currentPagesTotal);
        // RefreshBook already set the buttons using the old total, so they are recalculated here.
        CalculateBookButtons();
    }

    #endregion

    //##################################################################################
    #region Book Layouts

    // SINGLE PAGE LAYOUT
    private void SetSingleLayout()
    {
        // Hides the second page and its backing; doublePages is left as CalculateBookData set it.
        doublePageBackImgs.SetActive(false);
        page2.SetActive(false);
    }

    // DOUBLE PAGE LAYOUT
    private void SetDoubleLayout()
    {
        // Besides showing the second page, this forces double-step paging for any state that uses
        // this layout.
        doublePageBackImgs.SetActive(true);
        doublePages = true;
        page2.SetActive(true);
    }

    /// <summary>
    /// Text-only single layout: title/image page hidden, text field shown.
    /// </summary>
    private void StartSingleText()
    {
        currentBookState = BookState.SingleText;
        SetSingleLayout();
        titleAndImagePage.SetActive(false);
        page1_Text.gameObject.SetActive(true);

        RefreshBook();
    }

    private void StartSingleImage()
    {
        // Without a sprite this becomes SingleText, so currentBookState ends as SingleText even
        // though startingBookState stays SingleImage.
        if (!currentBookData.hasSprite)
        {
            Debug.LogWarning(currentBookData.bookID + " does not have a book sprite!");
            StartSingleText();
            return;
        }

        currentBookState = BookState.SingleImage;
        SetSingleLayout();
        titleAndImagePage.SetActive(true);
        page1_Text.gameObject.SetActive(false);

        RefreshBook();
    }

    /// <summary>
    /// Same as StartSingleText, but with both pages shown and doublePages set.
    /// </summary>
    private void StartDoubleText()
    {
        currentBookState = BookState.DoubleText;
        SetDoubleLayout();
        titleAndImagePage.SetActive(false);
        page1_Text.gameObject.SetActive(true);

        RefreshBook();
    }

    private void StartDoubleImage()
    {
        // Without a sprite this becomes DoubleText. RefreshBook's swap back to the image then
        // fails its hasSprite check, which stops endless switching.
        if (!currentBookData.hasSprite)
        {
            Debug.LogWarning(currentBookData.bookID + " does not have a book sprite!");
            StartDoubleText();
            return;
        }

        currentBookState = BookState.DoubleImage;
        SetDoubleLayout();
        titleAndImagePage.SetActive(true);
        page1_Text.gameObject.SetActive(false);

        RefreshBook();
    }

    #endregion

    //##################################################################################
    #region Button Clicks

    private void RefreshBook()
    {
        // RefreshBook may call a Start* method, which calls RefreshBook again. The inner call
        // finds the new state no longer matches and only applies the page values.
        page1.SetActive(true);

        // move to text if over the limit
        if (currentBookPage > 1)
        {
            // Above page 1 the image variant turns into its text variant. Trace, DoubleImage: page
            // 0 shows the image and page 1; Right moves to page 2, StartDoubleText runs, and the
            // pages shown are 2 and 3.
            switch (currentBookState)
            {
                case BookState.SingleImage:
                    StartSingleText();
                    break;
                case BookState.DoubleImage:
                    StartDoubleText();
                    break;
            }
        }
        // move to image if below the minimum
        else if (currentBookState == BookState.SingleText && startingBookState == BookState.SingleImage && currentBookData.hasSprite)
        {
            // Back at page 1 or below with a SingleImage start, the image layout returns. Example:
            // page 2, Left, page 1 shows the image again.
            StartSingleImage();
        }
        else if (currentBookState == BookState.DoubleText && startingBookState == BookState.DoubleImage && currentBookData.hasSprite)
        {
            // DoubleText to DoubleImage. Example: page 2, Left, page 0 shows the image with page 1
            // on the right.
            StartDoubleImage();
        }

        // CURRENT PAGE UPDATE
        page1_Text.pageToDisplay = currentBookPage;
        // Page 0 is the image page, so its number is hidden; the right page number is always
        // shown.
        page1_Num.text = currentBookPage.ToString();
        if (currentBookPage == 0) page1_Num.gameObject.SetActive(false);
        else page1_Num.gameObject.SetActive(true);

        // Example: page 0 puts page 1 on the right, and page 2 puts page 3 there.
        nextBookPage = currentBookPage + 1;
        page2_Text.pageToDisplay = nextBookPage;
        page2_Num.text = nextBookPage.ToString();

        // BUTTON UPDATE
        CalculateBookButtons();
    }

    /// <summary>
    /// Shows or hides the arrows by state and enables them from currentBookPage and
    /// currentPagesTotal.
    /// </summary>
    private void CalculateBookButtons()
    {
        Debug.Log("CHECKING BUTTONS");

        // HIDE BUTTON IMAGES IF IMAGE PAGE
        if (currentBookState == BookState.SingleImage)
        {
            // A single image page hides both arrows; all other states show them.
            btn_Left.gameObject.SetActive(false);
            btn_Right.gameObject.SetActive(false);
        }
        else
        {
            // Left is then enabled only from page 2 up, since pages 0 and 1 are the start of every
            // book.
            btn_Left.gameObject.SetActive(true);
            btn_Right.gameObject.SetActive(true);
        }

        // BACK BUTTON
        if (currentBookPage < 2) btn_Left.interactable = false;
        else btn_Left.interactable = true;

        // FORWARD BUTTON
        if (doublePages)
        {
            // In double layouts the right field shows the next page, so stop one page early.
            // Example: total 5 at page 4 shows 4 and 5 with Right disabled; page 3 keeps it
            // enabled.
            if (currentBookPage >= currentPagesTotal - 1) btn_Right.interactable = false;
            else btn_Right.interactable = true;
        }
        else
        {
            // Single layout stops at the last page. Example: total 5 disables Right on page 5.
            if (currentBookPage >= currentPagesTotal) btn_Right.interactable = false;
            else btn_Right.interactable = true;
        }
    }
    /// <summary>
    /// Steps back 2 pages in double layouts or 1 in single, clamped to 0..99. RefreshBook then
    /// swaps the layout and redraws.
    /// </summary>
    public void BookButtonLeft()
    {
        if (doublePages) currentBookPage -= 2;
        else currentBookPage -= 1;
        currentBookPage = Mathf.Clamp(currentBookPage, 0, 99);
        RefreshBook();
    }
    /// <summary>
    /// Steps forward the same way. Example: double at page 2 goes to 4, showing pages 4 and 5.
    /// </summary>
    public void BookButtonRight()
    {
        if (doublePages) currentBookPage += 2;
        else currentBookPage += 1;
        currentBookPage = Mathf.Clamp(currentBookPage, 0, 99);
        RefreshBook();
    }
    /// <summary>
    /// Every close of a book or note passes the character-creation hook; with any stage but Prelude
    /// that only resets the stage to Inactive.
    /// </summary>
    public void BookButtonExit()
    {
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
        CharCreateNoteClosed();

        // FINAL NOTE
        if (demoFinalNoteActive)
        {
            // The demo finishes after the GUI is closed, and the flag is cleared so it does not
            // run twice.
            MonoSingleton<DelusionManager>.Instance.DemoComplete();
            demoFinalNoteActive = false;
        }
    }

    #endregion

    //##################################################################################
    #region START GAME CONTROLL

    public void StartDemo()
    {
        // Calls through the singleton instance. isLarge false and a null sprite give the 900x450
        // text-only panel.
        MonoSingleton<DelusionBooks>.Instance.StartQuestNote(
            MonoSingleton<DelusionTextFiles>.Instance.GetText("DEMO_START_TITLE"),
            MonoSingleton<DelusionTextFiles>.Instance.GetText("DEMO_START"), 
            false, null);
    }

    /// <summary>
    /// Closing the prelude note starts the Youth step. Any other close resets the stage to
    /// Inactive.
    /// </summary>
    public void CharCreateNoteClosed()
    {
        if (currentCharStoryStage == CharStoryStage.Prelude)
        {
            // Returns at once so the stage just set to Youth is not overwritten with Inactive.
            CharacterCreateYouth();
            return;
        }

        currentCharStoryStage = CharStoryStage.Inactive;
    }

    // bool TO SEE IF THE FULL CHARACTER BACKSTORY SEQUENCE IS COMPLETE
    private bool CheckIfStoryComplete()
    {
        // Any of the three choices still NONE means the backstory is incomplete.
        if (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth == CharBackstoryStat.NONE) return false;
        if (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryCareer == CharBackstoryStat.NONE) return false;
        if (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryDownfall == CharBackstoryStat.NONE) return false;
        return true;
    } 

    // called from title screen
    public void StartCharCreation()
    {
        // A full set of choices skips creation and only resets the stage.
        if (CheckIfStoryComplete())
        {
            Debug.Log("Character creation already completed; skipping character creation.");
            currentCharStoryStage = CharStoryStage.Inactive;
            return;
        }

        // Prelude is set before the note opens, so closing that note through BookButtonExit leads
        // into CharacterCreateYouth.
        currentCharStoryStage = CharStoryStage.Prelude;
        StartQuestNote(
            MonoSingleton<DelusionTextFiles>.Instance.GetText("CHAR_PRELUDE_TITLE"),
            MonoSingleton<DelusionTextFiles>.Instance.GetText("CHAR_PRELUDE"),
            false, null);
    }

    // ACTUAL BEGINNING
    private void CharacterCreateYouth()
    {
        headerText.text = MonoSingleton<DelusionTextFiles>.Instance.GetText("CHAR_YOUTH");
        // The stage must be set before GenerateCoreButtons, because the stat getters read
        // currentCharStoryStage. Only this step opens the creation GUI; Career and Downfall reuse
        // it.
        currentCharStoryStage = CharStoryStage.Youth;
        MonoSingleton<DelusionGUI>.Instance.ActivateCharCreation();
        GenerateCoreButtons();
        charCreateBackBtn.SetActive(false);
    }

    // PART 2
    private void CharacterCreateCareer()
    {
        headerText.text = MonoSingleton<DelusionTextFiles>.Instance.GetText("CHAR_CAREER");
        // Stage set first for the same reason. The active-skill buttons also depend on the Youth
        // choice already stored.
        currentCharStoryStage = CharStoryStage.Career;
        GenerateActiveButtons();
        charCreateBackBtn.SetActive(true);
    }

    // PART 3
    private void CharacterCreateDownfall()
    {
        headerText.text = MonoSingleton<DelusionTextFiles>.Instance.GetText("CHAR_DOWNFALL");
        // The passive buttons also read the Youth choice, not the Career one.
        currentCharStoryStage = CharStoryStage.Downfall;
        GeneratePassiveButtons();
        charCreateBackBtn.SetActive(true);
    }

    // END OF LOOP
    public void EndCharacterCreation()
    {
        // Stat changes are applied from the stored choices first, then the story modifiers are
        // refreshed.
        MonoSingleton<DelusionStats>.Instance.ApplyCharCreationDelusions();
        MonoSingleton<DelusionStats>.Instance.RefreshStoryModifiers();

        currentCharStoryStage = CharStoryStage.Inactive;
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
    }

    public void QuickCreateCharacter(
        CharBackstoryStat youth,
        CharBackstoryStat career,
        CharBackstoryStat downfall)
    {
        // Clears previous delusions before assigning the three choices directly, skipping the
        // button sequence.
        MonoSingleton<DelusionStats>.Instance.ResetDelusions();
        MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth = youth;
        MonoSingleton<DelusionStats>.Instance.characterStats.charStoryCareer = career;
        MonoSingleton<DelusionStats>.Instance.characterStats.charStoryDownfall = downfall;
        // The choices are applied one frame later by the coroutine below, not inside this call.
        StartCoroutine(QuickCharLogic());
    }

    IEnumerator QuickCharLogic()
    {
        // The frame wait means the apply and refresh run after this frame's current code has
        // finished.
        yield return null;
        MonoSingleton<DelusionStats>.Instance.ApplyCharCreationDelusions();
        MonoSingleton<DelusionStats>.Instance.RefreshStoryModifiers();
    }

    #endregion

    //#############################################################################
    #region CHARACTER STORY STUFF

    public void GenerateCoreButtons()
    {
        // MIGHT
        CreateButton(charStoryBtn_1,
            GetCoreStatStory(CharBackstoryStat.Might, true), GetCoreStatStory(CharBackstoryStat.Might, false),
            GetStatTitle(currentCharStoryStage, CharBackstoryStat.Might), GetStatDescription(currentCharStoryStage, CharBackstoryStat.Might),
            GetStatImage(currentCharStoryStage, CharBackstoryStat.Might));
        // GUILE
        CreateButton(charStoryBtn_2,
            GetCoreStatStory(CharBackstoryStat.Guile, true), GetCoreStatStory(CharBackstoryStat.Guile, false),
            GetStatTitle(currentCharStoryStage, CharBackstoryStat.Guile), GetStatDescription(currentCharStoryStage, CharBackstoryStat.Guile),
            GetStatImage(currentCharStoryStage, CharBackstoryStat.Guile));
        // WISDOM
        CreateButton(charStoryBtn_3,
            GetCoreStatStory(CharBackstoryStat.Wisdom, true), GetCoreStatStory(CharBackstoryStat.Wisdom, false),
            GetStatTitle(currentCharStoryStage, CharBackstoryStat.Wisdom), GetStatDescription(currentCharStoryStage, CharBackstoryStat.Wisdom),
            GetStatImage(currentCharStoryStage, CharBackstoryStat.Wisdom));
        // PERSONA
        CreateButton(charStoryBtn_4,
            GetCoreStatStory(CharBackstoryStat.Persona, true), GetCoreStatStory(CharBackstoryStat.Persona, false),
            GetStatTitle(currentCharStoryStage, CharBackstoryStat.Persona), GetStatDescription(currentCharStoryStage, CharBackstoryStat.Persona),
            GetStatImage(currentCharStoryStage, CharBackstoryStat.Persona));
    }

    /// <summary>
    /// Career buttons: the story keys depend on the stored Youth choice and the button's stat,
    /// while title, text and icon come from the Career stage row.
    /// </summary>
    public void GenerateActiveButtons()
    {
        // MIGHT
        CreateButton(charStoryBtn_1, GetActiveSkillStory(CharBackstoryStat.Might, true), GetActiveSkillStory(CharBackstoryStat.Might, false),
            GetStatTitle(currentCharStoryStage, CharBackstoryStat.Might), GetStatDescription(currentCharStoryStage, CharBackstoryStat.Might),
            GetStatImage(currentCharStoryStage, CharBackstoryStat.Might));
        // GUILE
        CreateButton(charStoryBtn_2, GetActiveSkillStory(CharBackstoryStat.Guile, true), GetActiveSkillStory(CharBackstoryStat.Guile, false),
            GetStatTitle(currentCharStoryStage, CharBackstoryStat.Guile), GetStatDescription(currentCharStoryStage, CharBackstoryStat.Guile),
            GetStatImage(currentCharStoryStage, CharBackstoryStat.Guile));
        // WISDOM
        CreateButton(charStoryBtn_3, GetActiveSkillStory(CharBackstoryStat.Wisdom, true), GetActiveSkillStory(CharBackstoryStat.Wisdom, false),
            GetStatTitle(currentCharStoryStage, CharBackstoryStat.Wisdom), GetStatDescription(currentCharStoryStage, CharBackstoryStat.Wisdom),
            GetStatImage(currentCharStoryStage, CharBackstoryStat.Wisdom));
        // PERSONA
        CreateButton(charStoryBtn_4, GetActiveSkillStory(CharBackstoryStat.Persona, true), GetActiveSkillStory(CharBackstoryStat.Persona, false),
            GetStatTitle(currentCharStoryStage, CharBackstoryStat.Persona), GetStatDescription(currentCharStoryStage, CharBackstoryStat.Persona),
            GetStatImage(currentCharStoryStage, CharBackstoryStat.Persona));
    }

    /// <summary>
    /// Downfall buttons: built like the Career ones, with the passive-skill keys in place of the
    /// active ones.
    /// </summary>
    public void GeneratePassiveButtons()
    {
        // MIGHT
        CreateButton(charStoryBtn_1, GetPassiveSkillStory(CharBackstoryStat.Might, true), GetPassiveSkillStory(CharBackstoryStat.Might, false),
            GetStatTitle(currentCharStoryStage, CharBackstoryStat.Might), GetStatDescription(currentCharStoryStage, CharBackstoryStat.Might),
            GetStatImage(currentCharStoryStage, CharBackstoryStat.Might));
        // GUILE
        CreateButton(charStoryBtn_2, GetPassiveSkillStory(CharBackstoryStat.Guile, true), GetPassiveSkillStory(CharBackstoryStat.Guile, false),
            GetStatTitle(currentCharStoryStage, CharBackstoryStat.Guile), GetStatDescription(currentCharStoryStage, CharBackstoryStat.Guile),
            GetStatImage(currentCharStoryStage, CharBackstoryStat.Guile));
        // WISDOM
        CreateButton(charStoryBtn_3, GetPassiveSkillStory(CharBackstoryStat.Wisdom, true), GetPassiveSkillStory(CharBackstoryStat.Wisdom, false),
            GetStatTitle(currentCharStoryStage, CharBackstoryStat.Wisdom), GetStatDescription(currentCharStoryStage, CharBackstoryStat.Wisdom),
            GetStatImage(currentCharStoryStage, CharBackstoryStat.Wisdom));
        // PERSONA
        CreateButton(charStoryBtn_4, GetPassiveSkillStory(CharBackstoryStat.Persona, true), GetPassiveSkillStory(CharBackstoryStat.Persona, false),
            GetStatTitle(currentCharStoryStage, CharBackstoryStat.Persona), GetStatDescription(currentCharStoryStage, CharBackstoryStat.Persona),
            GetStatImage(currentCharStoryStage, CharBackstoryStat.Persona));
    }

    /// <summary>
    /// Returns an icon ID picked by stat and by stage (Youth, Career or Downfall). Example: Guile
    /// in Career gives "IconLockpicks". Inactive or Prelude returns "".
    /// </summary>
    public string GetStatImage(CharStoryStage storyStage, CharBackstoryStat statType)
    {
        string stat = "";

        string[] arrayz = new string[3];
        // The default case leaves every entry null, so an unknown stat returns null for the three
        // story stages.
        switch (statType) // image
        {
            case CharBackstoryStat.Might:
                arrayz[0] = "IconMight";
                arrayz[1] = "IconDamage";
                arrayz[2] = "IconArmour";
                break;
            case CharBackstoryStat.Guile:
                arrayz[0] = "IconGuile";
                arrayz[1] = "IconLockpicks";
                arrayz[2] = "IconAgility";
                break;
            case CharBackstoryStat.Wisdom:
                arrayz[0] = "IconMind";
                arrayz[1] = "IconLore";
                arrayz[2] = "IconCasting";
                break;
            case CharBackstoryStat.Persona:
                arrayz[0] = "IconPersona";
                arrayz[1] = "IconCharm";
                arrayz[2] = "IconBuy";
                break;
            default:
                break;
        }

        // Maps Youth, Career and Downfall to entries 0, 1 and 2; other stages keep "".
        switch (storyStage)
        {
            case CharStoryStage.Youth:
                stat = arrayz[0];
                break;
            case CharStoryStage.Career:
                stat = arrayz[1];
                break;
            case CharStoryStage.Downfall:
                stat = arrayz[2];
                break;
        }

        return stat;
    }

    /// <summary>
    /// Returns display text, not a key. Example: Might in Youth gives statMod followed by
    /// GetText("MIGHT"); Wisdom in Downfall gives skillMod followed by GetText("SPELLCAST").
    /// </summary>
    public string GetStatTitle(CharStoryStage storyStage, CharBackstoryStat statType)
    {
        string stat = "";

        string[] arrayz = new string[3];
        Debug.Log(stat);
        switch (statType) // title
        {
            case CharBackstoryStat.Might:
                arrayz[0] = "MIGHT";
                arrayz[1] = "ATTACK";
                arrayz[2] = "DEFENCE";
                break;
            case CharBackstoryStat.Guile:
                arrayz[0] = "GUILE";
                arrayz[1] = "LOCKPICK";
                arrayz[2] = "AGILITY";
                break;
            case CharBackstoryStat.Wisdom:
                arrayz[0] = "WISDOM";
                arrayz[1] = "LORE";
                arrayz[2] = "SPELLCAST";
                break;
            case CharBackstoryStat.Persona:
                arrayz[0] = "PERSONA";
                arrayz[1] = "CHARM";
                arrayz[2] = "BARTER";
                break;
            default:
                arrayz[0] = "";
                arrayz[1] = "";
                arrayz[2] = "";
                break;
        }

        // Stages outside the three story steps return "" with no prefix.
        switch (storyStage)
        {
            case CharStoryStage.Youth:
                stat = statMod + MonoSingleton<DelusionTextFiles>.Instance.GetText(arrayz[0]);
                break;
            case CharStoryStage.Career:
                stat = skillMod + MonoSingleton<DelusionTextFiles>.Instance.GetText(arrayz[1]);
                break;
            case CharStoryStage.Downfall:
                stat = skillMod + MonoSingleton<DelusionTextFiles>.Instance.GetText(arrayz[2]);
                break;
        }

        return stat;
    }

    /// <summary>
    /// Returns a text key that CreateButton translates later. Example: Persona in Career gives
    /// "SKILL_CHARM"; an unknown stat gives a "_NULL" key.
    /// </summary>
    public string GetStatDescription(CharStoryStage storyStage, CharBackstoryStat statType)
    {
        string stat = "";

        string[] arrayz = new string[3];
        switch (statType) // desc
        {
            case CharBackstoryStat.Might:
                arrayz[0] = "STAT_MIGHT";
                arrayz[1] = "SKILL_ATTACK";
                arrayz[2] = "SKILL_DEFENCE";
                break;
            case CharBackstoryStat.Guile:
                arrayz[0] = "STAT_GUILE";
                arrayz[1] = "SKILL_LOCKPICK";
                arrayz[2] = "SKILL_AGILITY";
                break;
            case CharBackstoryStat.Wisdom:
                arrayz[0] = "STAT_WISDOM";
                arrayz[1] = "SKILL_LORE";
                arrayz[2] = "SKILL_SPELLCAST";
                break;
            case CharBackstoryStat.Persona:
                arrayz[0] = "STAT_PERSONA";
                arrayz[1] = "SKILL_CHARM";
                arrayz[2] = "SKILL_BARTER";
                break;
            default:
                arrayz[0] = "CHAR_YOUTH_NULL";
                arrayz[1] = "CHAR_CAREER_NULL";
                arrayz[2] = "CHAR_DOWNFALL_NULL";
                break;
        }

        switch (storyStage)
        {
            case CharStoryStage.Youth:
                stat = arrayz[0];
                break;
            case CharStoryStage.Career:
                stat = arrayz[1];
                break;
            case CharStoryStage.Downfall:
                stat = arrayz[2];
                break;
        }

        return stat;
    }

    /// <summary>
    /// Returns the Youth story key, with "_T" added for the title variant. Example: Wisdom as a
    /// title gives "CHAR_WISDOM_T".
    /// </summary>
    public string GetCoreStatStory(CharBackstoryStat typeToReturn, bool isTitle)
    {
        string str = "";

        switch (typeToReturn)
        {
            case CharBackstoryStat.Might:
                str = "CHAR_MIGHT";
                break;
            case CharBackstoryStat.Guile:
                str = "CHAR_GUILE";
                break;
            case CharBackstoryStat.Wisdom:
                str = "CHAR_WISDOM";
                break;
            case CharBackstoryStat.Persona:
                str = "CHAR_PERSONA";
                break;
            default:
                str = "CHAR_YOUTH_NULL";
                break;
        }
        if (isTitle) str = str + "_T";

        return str;
    }

    /// <summary>
    /// The row comes from the stored Youth choice and the column from the button's stat. Example:
    /// Youth Guile, Wisdom button, title gives "CHAR_GUILE_LORE_T".
    /// </summary>
    public string GetActiveSkillStory(CharBackstoryStat typeToReturn, bool isTitle)
    {
        string[] statStoryArray = new string[4];
        switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth)
        {
            case CharBackstoryStat.Might:
                statStoryArray[0] = "CHAR_MIGHT_DAM";
                statStoryArray[1] = "CHAR_MIGHT_PICK";
                statStoryArray[2] = "CHAR_MIGHT_LORE";
                statStoryArray[3] = "CHAR_MIGHT_CHARM";
                break;
            case CharBackstoryStat.Guile:
                statStoryArray[0] = "CHAR_GUILE_DAM";
                statStoryArray[1] = "CHAR_GUILE_PICK";
                statStoryArray[2] = "CHAR_GUILE_LORE";
                statStoryArray[3] = "CHAR_GUILE_CHARM";
                break;
            case CharBackstoryStat.Wisdom:
                statStoryArray[0] = "CHAR_WISDOM_DAM";
                statStoryArray[1] = "CHAR_WISDOM_PICK";
                statStoryArray[2] = "CHAR_WISDOM_LORE";
                statStoryArray[3] = "CHAR_WISDOM_CHARM";
                break;
            case CharBackstoryStat.Persona:
                statStoryArray[0] = "CHAR_PERSONA_DAM";
                statStoryArray[1] = "CHAR_PERSONA_PICK";
                statStoryArray[2] = "CHAR_PERSONA_LORE";
                statStoryArray[3] = "CHAR_PERSONA_CHARM";
                break;
            default:
                statStoryArray[0] = "CHAR_YOUTH_NULL";
                statStoryArray[1] = "CHAR_YOUTH_NULL";
                statStoryArray[2] = "CHAR_YOUTH_NULL";
                statStoryArray[3] = "CHAR_YOUTH_NULL";
                break;
        }
        // The title suffix is added to all four keys before one is picked.
        if (isTitle) for (int i = 0; i < statStoryArray.Length; i++) statStoryArray[i] = statStoryArray[i] + "_T";

        switch (typeToReturn)
        {
            case CharBackstoryStat.Might:
                return statStoryArray[0];
            case CharBackstoryStat.Guile:
                return statStoryArray[1];
            case CharBackstoryStat.Wisdom:
                return statStoryArray[2];
            case CharBackstoryStat.Persona:
                return statStoryArray[3];
            default:
                // Any other stat falls back to the Might column.
                return statStoryArray[0];
        }
    }

    /// <summary>
    /// Same lookup as GetActiveSkillStory with the passive keys, still keyed by the Youth choice.
    /// Example: Youth Might, Persona button gives "CHAR_MIGHT_BARTER".
    /// </summary>
    public string GetPassiveSkillStory(CharBackstoryStat typeToReturn, bool isTitle)
    {
        string[] statStoryArray = new string[4];
        switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth)
        {
            case CharBackstoryStat.Might:
                statStoryArray[0] = "CHAR_MIGHT_DEF";
                statStoryArray[1] = "CHAR_MIGHT_AGI";
                statStoryArray[2] = "CHAR_MIGHT_CAST";
                statStoryArray[3] = "CHAR_MIGHT_BARTER";
                break;
            case CharBackstoryStat.Guile:
                statStoryArray[0] = "CHAR_GUILE_DEF";
                statStoryArray[1] = "CHAR_GUILE_AGI";
                statStoryArray[2] = "CHAR_GUILE_CAST";
                statStoryArray[3] = "CHAR_GUILE_BARTER";
                break;
            case CharBackstoryStat.Wisdom:
                statStoryArray[0] = "CHAR_WISDOM_DEF";
                statStoryArray[1] = "CHAR_WISDOM_AGI";
                statStoryArray[2] = "CHAR_WISDOM_CAST";
                statStoryArray[3] = "CHAR_WISDOM_BARTER";
                break;
            case CharBackstoryStat.Persona:
                statStoryArray[0] = "CHAR_PERSONA_DEF";
                statStoryArray[1] = "CHAR_PERSONA_AGI";
                statStoryArray[2] = "CHAR_PERSONA_CAST";
                statStoryArray[3] = "CHAR_PERSONA_BARTER";
                break;
            default:
                statStoryArray[0] = "CHAR_YOUTH_NULL";
                statStoryArray[1] = "CHAR_YOUTH_NULL";
                statStoryArray[2] = "CHAR_YOUTH_NULL";
                statStoryArray[3] = "CHAR_YOUTH_NULL";
                break;
        }
        if (isTitle) for (int i = 0; i < statStoryArray.Length; i++) statStoryArray[i] = statStoryArray[i] + "_T";

        switch (typeToReturn)
        {
            case CharBackstoryStat.Might:
                return statStoryArray[0];
            case CharBackstoryStat.Guile:
                return statStoryArray[1];
            case CharBackstoryStat.Wisdom:
                return statStoryArray[2];
            case CharBackstoryStat.Persona:
                return statStoryArray[3];
            default:
                return statStoryArray[0];
        }
    }

    /// <summary>
    /// Translates both story keys and the stat description; statTitle is used as given because
    /// GetStatTitle already localized it.
    /// </summary>
    private void CreateButton(ButtonCharCreation button, string storyTitle, string storyText, string statTitle, string statText, string spriteRef)
    {
        // TRANSLATE
        storyTitle = MonoSingleton<DelusionTextFiles>.Instance.GetText(storyTitle);
        storyText = MonoSingleton<DelusionTextFiles>.Instance.GetText(storyText);
        statText = MonoSingleton<DelusionTextFiles>.Instance.GetText(statText);

        // The icon ID from GetStatImage becomes a sprite through the item database.
        Sprite sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(spriteRef);

        button.UpdateImage(sprite);
        button.UpdateText(storyTitle, storyText, statTitle, statText);
    }

    /// <summary>
    /// Career goes back to Youth, which reopens the GUI and rebuilds the core buttons; Downfall
    /// goes back to Career. The stored choice stays until the next pick overwrites it.
    /// </summary>
    public void CharStoryBackBtn()
    {
        switch (currentCharStoryStage)
        {
            case CharStoryStage.Career:
                CharacterCreateYouth();
                break;
            case CharStoryStage.Downfall:
                CharacterCreateCareer();
                break;
        }
    }

    // BUTTONS 1 to 4
    public void CharCreateBtn_One()
    {
        // Each of the four buttons passes its fixed stat to the shared progression.
        ProgressCharacterStoryLogic(CharBackstoryStat.Might);
    }
    public void CharCreateBtn_Two()
    {
        ProgressCharacterStoryLogic(CharBackstoryStat.Guile);
    }
    public void CharCreateBtn_Three()
    {
        ProgressCharacterStoryLogic(CharBackstoryStat.Wisdom);
    }
    public void CharCreateBtn_Four()
    {
        ProgressCharacterStoryLogic(CharBackstoryStat.Persona);
    }

    /// <summary>
    /// Stores the pick in the field for the current stage and opens the next step. A Downfall pick
    /// ends creation; Inactive or Prelude ignores the press.
    /// </summary>
    private void ProgressCharacterStoryLogic(CharBackstoryStat statToChoose)
    {
        switch (currentCharStoryStage)
        {
            case CharStoryStage.Youth:
                MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth = statToChoose;
                CharacterCreateCareer();
                break;
            case CharStoryStage.Career:
                MonoSingleton<DelusionStats>.Instance.characterStats.charStoryCareer = statToChoose;
                CharacterCreateDownfall();
                break;
            case CharStoryStage.Downfall:
                MonoSingleton<DelusionStats>.Instance.characterStats.charStoryDownfall = statToChoose;
                EndCharacterCreation();
                break;
        }
    }

    #endregion
}

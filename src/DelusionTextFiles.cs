using System.Collections.Generic;
using System;
using UnityEngine;
using TMPro;

//The singleton to use the text files from the text folder
public class DelusionTextFiles : MonoSingleton<DelusionTextFiles>
{
    public string defaultTextToLoad = "menuText_en.json";

    [Header("General")]
    public TextAsset generalTextData_allLanguages;

    [Header("Dialogue")]
    public TextAsset testDialogue;

    [Header("Books")]
    public TextAsset bookData_allLanguages;

    [Header("Tasks")]
    public TextAsset taskData_allLanguages;

    private Dictionary<string, string> menuTextData;
    private Dictionary<string, BookTextData> bookTextData;
    private Dictionary<string, Task> taskTextData;
    private bool isReady;

    [Header("Text Data", order = 0)]
    public TextDatabase TextDB;

    internal Dictionary<string, string> ParsedTagToText = new Dictionary<string, string>();
   
    //Called by Dialogue Manager to refresh if language changed.
    public event Action RefreshMenuText;

    public override void Init()
    {
        base.Init();
        ParseAllData();
    }
 
    public void ParseAllData()
    {
        //Populates menuTextData
        StartParsingGeneral(generalTextData_allLanguages);

        //Populates bookTextData
        StartParsingBook(bookData_allLanguages);

        //Populates taskTextData
        StartParsingTasks(taskData_allLanguages);

        //Reset the lookup dict. Needed to reload text when language changed.
        ParsedTagToText.Clear();

        //Load NPC/Event Text. Can be called again with new language to reload.
        for (int i = 0; i < TextDB.TaggedAssets.Count; i++)
        {
            LoadTextDBAsset(TextDB.TaggedAssets[i]);
        }
    }

    //Add the text string to the dict based on tags (id and language)
    private void LoadTextDBAsset(TagToTextSet txtAsset)
    {
        //This is what the style set looks like
        string currentSet = txtAsset.Tag;

        string[] assetRows = txtAsset.TxtAsset.text.Split('\n');

        //there is no text, or just the 2 header rows?
        if (assetRows.Length < 3)
        {
            Debug.LogError("Improper text file structure in: " + txtAsset.TxtAsset.name);
            return;
        }

        //get the languages from the first row, we don't use them for anything atm
        string[] languages = assetRows[1].Split('|');

        //iterating textfile
        for (int i = 2; i < assetRows.Length; i++)
        {
            string[] textRow = assetRows[i].Split('|');
            string tag = "<" + currentSet + ">";
            tag += "<" + textRow[0] + ">";

            for (int j = 1; j < textRow.Length; j++)
            {
                // Text columns map to DelusionLanguage by position: column 1 is
                // (DelusionLanguage)0, column 2 is (DelusionLanguage)1, and so on.
                DelusionLanguage parse = (DelusionLanguage)(j - 1);
                string parsedLanguage = parse.ToString();

                string languageTag = tag + "<" + parsedLanguage + ">";

                string dialogue = textRow[j];

                //Replace any <> entries with Unity tags
                dialogue = GenerateTMPTags(dialogue);
                
                // Key format is "<Tag><rowID><Language>", e.g. set "Inn", row "hello" in column 1
                // gives "<Inn><hello><" + name of (DelusionLanguage)0 + ">". A repeated key
                // throws.
                ParsedTagToText.Add(languageTag, dialogue);
            }
        }
    }

    //Get a string and add all the relevant tags for coloring
    public string GenerateTMPTags(string textString)
    {
        //Get all styles
        List<TextStyleSet> allStyles = MonoSingleton<DelusionTextFiles>.Instance.TextDB.TaggedStyles;

        for (int i = 0; i < allStyles.Count; i++)
        {
            textString = textString.Replace(allStyles[i].Tag, allStyles[i].StyleStr);
        }

        //Do replacement for namecolored entries
        string npcColor = "<#2190DE>" + MonoSingleton<DelusionTextFiles>.Instance.GetText("CHARM_DIALOGUE") + " </color>";
        string charmSucess = "<#1AC666>" + MonoSingleton<DelusionTextFiles>.Instance.GetText("CHARM_SUCCESS") + " </color>";
        string charmFail = "<#FF251A>" + MonoSingleton<DelusionTextFiles>.Instance.GetText("CHARM_FAIL") + " </color>";

        textString = textString.Replace("@@", npcColor);
        textString = textString.Replace("%%", charmSucess);
        textString = textString.Replace("&&", charmFail);

        return textString;
    }   

    public string GetTextByTags(string tags)
    {
        if(string.IsNullOrEmpty(tags))
        {
            return "";
        }
        
        // A key of only set and row, such as "<Inn><hello>", gets the current language appended
        // before the second lookup.
        if(!ParsedTagToText.ContainsKey(tags))
        {
            //Needs the language appended, which it isn't in once callout text
            string language = "<" + MonoSingleton<DelusionSettings>.Instance.settings.currentLanguage.ToString() + ">";
            tags += language;
        }

        if(!ParsedTagToText.ContainsKey(tags))
        {
            Debug.LogError("Cannot find parsed text for tag: " + tags);
            // On a miss the tag string itself is returned, so it shows on screen instead of a
            // null.
            return tags;
        }

        return ParsedTagToText[tags];
    }

    /// <summary>
    /// Builds "&lt;npc&gt;&lt;text&gt;&lt;language&gt;" and, if styleTag is set, one more
    /// "&lt;style&gt;" part; languageTag overrides the current language.
    /// </summary>
    public string GetTextByTags(string npcTag, string textTag, string languageTag = null, string styleTag = null)
    {
        string tags = "<" + npcTag + ">";
        tags += "<" + textTag + ">";

        string language = MonoSingleton<DelusionSettings>.Instance.settings.currentLanguage.ToString();
        if(!string.IsNullOrEmpty(languageTag))
        {
            language = languageTag;
        }
        tags += "<" + language + ">";

        if(!string.IsNullOrEmpty(styleTag))
        {
            tags += "<" + styleTag + ">";
        }

        return GetTextByTags(tags);
    }

    //The external function that will get called to return text from the menu text files.
    public string GetText(string key)
    {
        string textToReturn = null;

        if (menuTextData != null)
        {
            if (menuTextData.ContainsKey(key))
            {
                textToReturn = menuTextData[key];
            }
        }
        
        return textToReturn;
    }

    public string GenerateStringForStackables(string startStringKey, int value, string singleKey, string pluralKey)
    {
        string beginning = GetText(startStringKey);
        string word = "";

        // Only values above 1 take the plural; 0 and negatives take the singular. With value 3 the
        // result is start text, " 3 ", then the plural word.
        if(value > 1)
        {
            word = GetText(pluralKey);
        }
        else
        {
            word = GetText(singleKey);
        }

        return beginning + " " + value + " " + word;
    }

    //Ignore the first one as we want to skip the keys. We also subtract 1 so we don't read the last empty line.
    private void PullDataFromLanguageRow(string[] data, int languageColumn)
    {
        // Row 0 is the key header. Stopping at Length - 1 assumes the file ends with a newline;
        // otherwise its last row is skipped.
        for (int i = 1; i < data.Length - 1; i++)
        {
            string[] splitData = data[i].Split('|');
            // A repeated key makes Add throw; column 1 is English, column 2 Voidspeak.
            menuTextData.Add(splitData[0], splitData[languageColumn].Trim());
        }
    }

    public void RefreshText()
    {
        if(RefreshMenuText != null)
        {
            RefreshMenuText();
        }
    }

    /**
     * Parsers
     */
    public void StartParsingGeneral(TextAsset textAsset)
    {
        //For now, menu text doesn't reset unless a new one is loaded. This is different from dialogue.
        if (textAsset == null)
        {
            return;
        }

        menuTextData = new Dictionary<string, string>();

        string[] splitData = textAsset.text.Split('\n');

        //We are supporting only two languages at the moment
        //Incrementing the language index by 1 will get us the English or Voidspeak equivalent elements in the subtitle data.
        switch (MonoSingleton<DelusionSettings>.Instance.settings.currentLanguage)
        {
            case DelusionLanguage.English:
                PullDataFromLanguageRow(splitData, 1);
                break;
            case DelusionLanguage.Voidspeak:
                PullDataFromLanguageRow(splitData, 2);
                break;
            default:
                PullDataFromLanguageRow(splitData, 1);
                break;
        }

        isReady = true;

        if(RefreshMenuText != null)
        {
            RefreshMenuText();
        }
    }

    public void StartParsingTasks(TextAsset textAsset)
    {
        //For now, menu text doesn't reset unless a new one is loaded. This is different from dialogue.
        if (textAsset == null)
        {
            return;
        }

        taskTextData = new Dictionary<string, Task>();

        //Parse the root and stage data...
        string[] splitData = textAsset.text.Split('\n');

        //We are supporting only two languages at the moment
        //Incrementing the language index by 1 will get us the English or Voidspeak equivalent elements in the dialogue data.
        //Each time we reload dialogue, we just increment the language
        switch (MonoSingleton<DelusionSettings>.Instance.settings.currentLanguage)
        {
            case DelusionLanguage.English:
                // Columns 0 to 17 hold IDs, flags, rewards and removals, so the localized title
                // and stage text sit in column 18 (English and default) or 19 (Voidspeak).
                PullDataFromTasks(splitData, 18); //We go one cell to the right of the language flag.
                break;
            case DelusionLanguage.Voidspeak:
                PullDataFromTasks(splitData, 19);
                break;
            default:
                PullDataFromTasks(splitData, 18);
                break;
        }
    }

    //Ignore the first one as we want to skip the keys. We also subtract 1 so we don't read the last empty line.
    private void PullDataFromTasks(string[] taskData, int descriptionLanguage)
    {
        //Build the roots
        for (int i = 2; i < taskData.Length - 1; i++)
        {
            string[] splitTasks = taskData[i].Split('|');

            //Handle dagling empty tasks!
            if(string.IsNullOrEmpty(splitTasks[0].Trim()) || string.IsNullOrEmpty(splitTasks[1].Trim()))
            {
                // This stops the whole root pass at the first row with a blank ID or parent ID, so
                // no root below that row is ever read.
                break;
            }

            // A row whose ID equals its parent ID is a task root; every other row is a stage of
            // the task named in column 1.
            if (splitTasks[0].Trim() == splitTasks[1].Trim())
            {
                Task rootTask = new Task();
                rootTask.taskID = splitTasks[0].Trim();
                rootTask.stages = new List<TaskStage>();

                rootTask.taskSpriteID = splitTasks[2].Trim(); //This is used for displaying the task in popups or menus, etc.

                rootTask.taskTitle = splitTasks[descriptionLanguage].Trim();
                taskTextData.Add(rootTask.taskID, rootTask);
            }          
        }

        //Add stages to roots
        for (int i = 2; i < taskData.Length - 1; i++)
        {
            string[] splitTasks = taskData[i].Split('|');

            //Handle empty cells! (empty stageID/stageText)
            if (string.IsNullOrEmpty(splitTasks[0].Trim()))
            {
                break;
            }

            if (splitTasks[0].Trim() != splitTasks[1].Trim())
            {
                Task rootTask;
                if (!taskTextData.TryGetValue(splitTasks[1].Trim(), out rootTask))
                {
                    Debug.LogError("Could not find parent task for stage: " + splitTasks[0] + " with taskID: " + splitTasks[1]);
                    continue;
                }

                TaskStage stage = new TaskStage();

                int.TryParse(splitTasks[0].Trim(), out stage.stageID);
                stage.stageDescription = splitTasks[descriptionLanguage].Trim(); //This is what allows the dialogue data to be reparsed when the player changes languages
                // Only stage descriptions get style and charm tags; task titles keep raw text.
                stage.stageDescription = GenerateTMPTags(stage.stageDescription);

                //These bools are set as such that if the cell is left blank, it is still accounted for. To make it true, enter X.
                if (string.IsNullOrEmpty(splitTasks[3].Trim())) 
                {
                    stage.canStartTask = false;
                }
                else
                {
                    stage.canStartTask = true;
                }

                if(string.IsNullOrEmpty(splitTasks[4].Trim()))
                {
                    stage.completesQuest = false;
                }
                else
                {
                    stage.completesQuest = true;
                }

                if (string.IsNullOrEmpty(splitTasks[5].Trim()))
                {
                    stage.ignoresStageHeirarchy = false;
                }
                else
                {
                    stage.ignoresStageHeirarchy = true;
                }

                //If the task needs to enter a specific stage to be triggered, we parse it all here.
                if (!string.IsNullOrEmpty(splitTasks[6].Trim()))
                {
                    stage.requiresActiveStage = new List<int>();
                    string[] requires = splitTasks[6].Split(',');               
                    for (int j = 0; j < requires.Length; j++)
                    {
                        // int.TryParse accepts surrounding spaces, so "10, 20" gives 10 and 20; an
                        // entry that does not parse is added as 0.
                        requires[j].Trim();
                        int addValue = 0;
                        int.TryParse(requires[j], out addValue);
                        stage.requiresActiveStage.Add(addValue);
                    }
                }

                //Facts to set true
                if (!string.IsNullOrEmpty(splitTasks[7].Trim()))
                {
                    stage.factsToSetTrue = new List<string>();
                    string[] toSetTrue = splitTasks[7].Split(',');
                    foreach(string s in toSetTrue)
                    {
                        stage.factsToSetTrue.Add(s.Trim());
                    }
                }

                //Facts to set false
                if (!string.IsNullOrEmpty(splitTasks[8].Trim()))
                {
                    stage.factsToSetFalse = new List<string>();
                    string[] toSetFalse = splitTasks[8].Split(',');
                    foreach (string s in toSetFalse)
                    {
                        stage.factsToSetFalse.Add(s.Trim());
                    }
                }

                //Item to give
                if (!string.IsNullOrEmpty(splitTasks[9].Trim()))
                {
                    stage.itemGiven = splitTasks[9].Trim();
                }

                stage.itemRarity = ItemRarity.Poor;
                //Parse item rarity, if any. We set this as poor by default, as per the properties.
                if (!string.IsNullOrEmpty(splitTasks[10].Trim()))
                {
                    int addValue = 0;
                    int.TryParse(splitTasks[10].Trim(), out addValue);

                    // Values 1 to 5 map to a rarity; blank, 0, unparsable or out-of-range values
                    // leave Poor.
                    switch(addValue)
                    {
                        case 1:
                            stage.itemRarity = ItemRarity.Common;
                            break;
                        case 2:
                            stage.itemRarity = ItemRarity.Fine;
                            break;
                        case 3:
                            stage.itemRarity = ItemRarity.Shroomweave;
                            break;
                        case 4:
                            stage.itemRarity = ItemRarity.Clockwork;
                            break;
                        case 5:
                            stage.itemRarity = ItemRarity.Void;
                            break;
                    }
                }

                //Coin to give
                if (!string.IsNullOrEmpty(splitTasks[11].Trim()))
                {
                    int addValue = 0;
                    int.TryParse(splitTasks[11].Trim(), out addValue);
                    stage.coinGiven = addValue;
                }

                //Glimmers to give
                if (!string.IsNullOrEmpty(splitTasks[12].Trim()))
                {
                    int addValue = 0;
                    int.TryParse(splitTasks[12].Trim(), out addValue);
                    stage.glimmersGiven = addValue;
                }

                //Item to remove
                if (!string.IsNullOrEmpty(splitTasks[13].Trim()))
                {
                    stage.needsItem = true;
                }

                // Column 13 only marks the item as needed; this branch clears needsItem again when
                // column 14 is blank, so the flag needs both cells filled.
                if (!string.IsNullOrEmpty(splitTasks[14].Trim()))
                {
                    stage.itemsToRemove = new List<string>();
                    string[] toRemove = splitTasks[14].Split(',');

                    for (int j = 0; j < toRemove.Length; j++)
                    {
                        toRemove[j] = toRemove[j].Trim();
                        stage.itemsToRemove.Add(toRemove[j]);
                    }

                    // itemRemoved is always the first listed item; the needsItem check and
                    // single-item removal only ever look at it.
                    stage.itemRemoved = stage.itemsToRemove[0];
                }
                else
                {
                    stage.needsItem = false;
                }

                stage.removeItemHasRarity = false;
                stage.removedRarity = ItemRarity.Poor;

                //Parse item rarity, if any. We set this as poor by default, as per the properties.
                if (!string.IsNullOrEmpty(splitTasks[15].Trim()))
                {
                    stage.removeItemHasRarity = true;

                    int addValue = 0;
                    int.TryParse(splitTasks[15].Trim(), out addValue);

                    switch (addValue)
                    {
                        case 1:
                            stage.removedRarity = ItemRarity.Common;
                            break;
                        case 2:
                            stage.removedRarity = ItemRarity.Fine;
                            break;
                        case 3:
                            stage.removedRarity = ItemRarity.Shroomweave;
                            break;
                        case 4:
                            stage.removedRarity = ItemRarity.Clockwork;
                            break;
                        case 5:
                            stage.removedRarity = ItemRarity.Void;
                            break;
                    }
                }

                ///Faction name and tier change
                if (!string.IsNullOrEmpty(splitTasks[16].Trim()) && !string.IsNullOrEmpty(splitTasks[17].Trim()))
                {
                    stage.factionsToChange = new Dictionary<string, int>();                  
                    List<string> factionNames = new List<string>();
                    List<int> factionTierChange = new List<int>();

                    string[] names = splitTasks[16].Split(',');
                    for (int j = 0; j < names.Length; j++)
                    {
                        names[j] = names[j].Trim();                      
                        factionNames.Add(names[j]);
                    }

                    string[] values = splitTasks[17].Split(',');
                    for (int j = 0; j < values.Length; j++)
                    {
                        values[j].Trim();
                        int addValue = 0;
                        int.TryParse(values[j], out addValue);
                        factionTierChange.Add(addValue);
                    }

                    // Names and values must have the same count; if not, each name logs an error
                    // and factionsToChange stays an empty, non-null dictionary. A repeated faction
                    // name makes Add throw.
                    for(int j = 0; j < factionNames.Count; j++)
                    {
                        if(factionTierChange.Count == factionNames.Count)
                        {
                            stage.factionsToChange.Add(factionNames[j], factionTierChange[j]);
                        }
                        else
                        {
                            Debug.LogError("Trying to parse Task Factions for " + stage.stageID + " but the faction names and ints do not match up.");
                        }                      
                    }
                }

                rootTask.stages.Add(stage);
            }
        }
    }

    public void StartParsingBook(TextAsset textAsset)
    {
        //For now, menu text doesn't reset unless a new one is loaded. This is different from dialogue.
        if (textAsset == null)
        {
            return;
        }

        bookTextData = new Dictionary<string, BookTextData>();

        string[] splitData = textAsset.text.Split('\n');

        //We are supporting only two languages at the moment
        //Incrementing the language index by 1 will get us the English or Voidspeak equivalent elements in the subtitle data.
        switch (MonoSingleton<DelusionSettings>.Instance.settings.currentLanguage)
        {
            case DelusionLanguage.English:
                PullDataFromBook(splitData, 2, 3);
                break;
            default:
                PullDataFromBook(splitData, 2, 3);
                break;               
        }
    }

    //Ignore the first one as we want to skip the keys. We also subtract 1 so we don't read the last empty line.
    private void PullDataFromBook(string[] bookData, int titleColumn, int textColumn)
    {
        // Row 0 is a header; column 1 is an optional sprite ID, and book IDs must be unique or Add
        // throws.
        for (int i = 1; i < bookData.Length - 1; i++)
        {
            BookTextData newData = new BookTextData();
            string[] splitData = bookData[i].Split('|');
            newData.bookID = splitData[0].Trim();

            //One or two column design, respectively
            if (string.IsNullOrEmpty(splitData[1].Trim()))
            {
                newData.hasSprite = false;
            }
            else
            {
                newData.hasSprite = true;
                newData.bookSpriteID = splitData[1].Trim();
            }

            newData.bookTitle = splitData[titleColumn].Trim();
            newData.bookText = splitData[textColumn].Trim();

            //This is how we add paragraph breaks in the text for writing things out.
            newData.bookText = newData.bookText.Replace("#", "<br>");
            bookTextData.Add(newData.bookID, newData);
        }
    }

    public BookTextData ReturnBook(string bookID)
    {
        BookTextData b;
        if (!bookTextData.TryGetValue(bookID, out b))
        {
            Debug.LogError("Could not find bookID: " + bookID);
            return null;
        }
        return b;
    }

    
    public Task ReturnTask(string taskID)
    {
        Task t;
        // Returns null and logs when the ID is not a root task.
        if (!taskTextData.TryGetValue(taskID, out t))
        {
            Debug.LogError("Could not find taskID: " + taskID);
            return null;
        }

        return t;
    }

    

    //This will be used for tasks that are completed but the Fact isn't there (as happens when making a new character and completing a character-agnosic Task)
    public List<string> ReturnAllTaskIDs()
    {
        List<string> returnValue = new List<string>();

        foreach (KeyValuePair<string, Task> kvp in taskTextData)
        {
            returnValue.Add(kvp.Value.taskID);
        }

        return returnValue;
    }
    

    public bool GetIsReady()
    {
        return isReady;
    }
}

//This is a book only
[System.Serializable]
public class BookTextData
{
    public string bookID;
    public bool hasSprite;
    public string bookSpriteID;
    public string bookTitle;
    public string bookText;
}

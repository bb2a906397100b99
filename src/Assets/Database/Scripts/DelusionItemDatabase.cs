/*
 * Loads all item data at startup. Init first builds a name-to-sprite lookup from the inspector
 * sprite arrays. It then parses pipe-delimited text assets into per-item name and description
 * arrays and into Item objects stored in the assigned ItemDatabaseData, and finally parses alchemy
 * rows into that asset's combo list. The description asset must be read before the master table,
 * because each Item takes its names and descriptions by ID from the dictionaries built in that
 * first pass. Every parser skips the first two lines and the last split element of its asset, and
 * any row whose first cell is empty. ReturnSprite and GetItem serve later lookups, falling back to
 * a default sprite or to null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using XNode;

/// <summary>
/// Holds the source assets and sprite arrays assigned in the inspector, plus lookup dictionaries
/// filled during Init; the parsed items themselves are written into the database asset, not kept on
/// this component.
/// </summary>
public class DelusionItemDatabase : MonoSingleton<DelusionItemDatabase>
{


    //INSPECTOR VARIABLES
    [Header("DATABASE FILES")]
    public ItemDatabaseData database;
    /// <summary>
    /// Pipe-separated master table with columns: 0 ID, 1 category, 2 sub-category, 3
    /// comma-separated sprite IDs, 4 comma-separated stats, 5 stackable flag, 6 buy values, 7 cast
    /// time, 8 not-sellable flag, 9 alchemy flag, 10 rarity flag, 11 sell category.
    /// </summary>
    public TextAsset textDatabaseMaster;
    /// <summary>
    /// Pipe-separated rows of an item ID followed by six name/description pairs, with names in
    /// columns 1 to 11 and descriptions in columns 2 to 12; '#' inside a description marks a
    /// paragraph break.
    /// </summary>
    public TextAsset textItemDescriptions_English;
    /// <summary>
    /// Pipe-separated rows of three ID and rarity pairs in columns 0 to 5, read by
    /// ParseAlchemyComboData.
    /// </summary>
    public TextAsset alchemyComboData;

    [Header("Default Null Sprite")]
    public Sprite defaultSprite;

    [Header("Icon Sprites")]
    public Sprite[] iconSprites;

    [Header("Emblem Sprites")]
    public Sprite[] emblemSprites;

    [Header("Weapon Sprites")]
    public Sprite[] weaponSprites;

    [Header("Armour Sprites")]
    public Sprite[] armourSprites;

    [Header("Accessory Sprites")]
    public Sprite[] accessorySprites;

    [Header("Useable Sprites")]
    public Sprite[] useableSprites;

    [Header("Spell Sprites")]
    public Sprite[] spellSprites;

    [Header("Key Sprites")]
    public Sprite[] keySprites;

    [Header("Factions / Quests")]
    public Sprite[] factionSprites;

    [Header("Big Illustrations")]
    public Sprite[] illuSprites;

    [HideInInspector]
    public ItemUpgradeData itemUpgradeData = new ItemUpgradeData();

    //Item Sprite Dictionary - may come in useful for altering equipped gear
    public Dictionary<string, Sprite> itemSpriteDict = new Dictionary<string, Sprite>();

    //'Text Asset' Imported Item Dictionarys
    public Dictionary<string, string[]> itemDescriptionDict = new Dictionary<string, string[]>();
    /// <summary>
    /// Both dictionaries map an item ID to six strings, one per column pair of the description
    /// asset, and are filled only by ParseItemData.
    /// </summary>
    public Dictionary<string, string[]> itemNameDict = new Dictionary<string, string[]>();

    /// <summary>
    /// Shared by every BuildItemDescription call, which resets it first, so each result must be
    /// turned into a string before the next call.
    /// </summary>
    readonly StringBuilder sb = new StringBuilder();

    //Initialise:
    public override void Init()
    {
        base.Init();
        GenerateSpriteDictionary();
        // Reads the current language from the DelusionSettings singleton, so that component must
        // already have its settings when Init runs.
        ParseLanguageData();
        ParseAlchemyComboData(alchemyComboData);
    }

    IEnumerator DelayedParse()
    {
        yield return 1;
    }

    //DataBase data
    void ParseLanguageData()
    {
        //LANGUAGE FILE TYPES
        DelusionLanguage language = MonoSingleton<DelusionSettings>.Instance.settings.currentLanguage;
        if (language == DelusionLanguage.English)
        {
            ParseItemData(textDatabaseMaster, textItemDescriptions_English);
        }
        else
        {
            //Japanese language not yet functioning
            ParseItemData(textDatabaseMaster, textItemDescriptions_English);
        }
    }

    //Make sure all sprites are added to the sprite dictionary
    void GenerateSpriteDictionary()
    {
        // Cleared first so a repeated call rebuilds the lookup; otherwise AddSprite would ignore
        // the new sprites whose names already exist.
        itemSpriteDict.Clear();

        // Arrays are added in this order and the first sprite with a given name wins, so a weapon
        // sprite shadows an icon or emblem sprite of the same name.
        foreach (Sprite item in weaponSprites)
        {
            AddSprite(item.name, item);
        }
        foreach (Sprite item in armourSprites)
        {
            AddSprite(item.name, item);
        }
        foreach (Sprite item in accessorySprites)
        {
            AddSprite(item.name, item);
        }
        foreach (Sprite item in useableSprites)
        {
            AddSprite(item.name, item);
        }
        foreach (Sprite item in spellSprites)
        {
            AddSprite(item.name, item);
        }
        foreach (Sprite item in keySprites)
        {
            AddSprite(item.name, item);
        }
        foreach (Sprite item in iconSprites)
        {
            AddSprite(item.name, item);
        }
        foreach (Sprite item in emblemSprites)
        {
            AddSprite(item.name, item);
        }
        foreach (Sprite item in illuSprites)
        {
            AddSprite(item.name, item);
        }
        foreach (Sprite item in factionSprites)
        {
            AddSprite(item.name, item);
        }

        Debug.Log("itemSpriteDictionary generated with " + itemSpriteDict.Count + " values.");
    }

    //Add sprites to dictionary to ensure unique key
    void AddSprite(string spriteName, Sprite spriteToAdd)
    {
        // Duplicate names are skipped instead of throwing as Dictionary.Add would, which is why
        // the earliest array in GenerateSpriteDictionary decides which sprite a shared name
        // returns.
        if (!itemSpriteDict.ContainsKey(spriteName))
        {
            itemSpriteDict.Add(spriteName, spriteToAdd);
        }
    }

    //This function copies all data into the item database when the game loads
    public void ParseItemData(TextAsset textDatabase, TextAsset textDescriptions)
    {
        Debug.LogWarning("STARTING PARSING ITEM DATA");

        //Work main database into arrays by line breaks
        //Make dictionaries for item ID and correct name/description
        database.itemDatabaseDictionary.Clear();

        // Lines are split on '\n' only, so any '\r' stays on the last cell of each row; the cells
        // read at the end of a row are trimmed before use, which removes it.
        string[] textLinesMaster = textDatabase.text.Split('\n');
        string[] textLinesDescriptions = textDescriptions.text.Split('\n');


        //Setup dictionaries for the item names and descriptions
        for (int i = 2; i < textLinesDescriptions.Length - 1; i++)
        {
            // A row needs at least 13 cells: index 0 is the ID, names sit at 1, 3 … 11 and
            // descriptions at 2, 4 … 12.
            string[] splitDescriptions = textLinesDescriptions[i].Split('|');

            // Only a truly empty ID cell skips the row; a cell of spaces passes this check and is
            // stored under a blank trimmed ID.
            if (!string.IsNullOrEmpty(splitDescriptions[0]))
            {
                string currentItemID = splitDescriptions[0].Trim();
                string[] names = new string[6];
                string[] descriptions = new string[6];

                names[0] = splitDescriptions[1].Trim();
                names[1] = splitDescriptions[3].Trim();
                names[2] = splitDescriptions[5].Trim();
                names[3] = splitDescriptions[7].Trim();
                names[4] = splitDescriptions[9].Trim();
                names[5] = splitDescriptions[11].Trim();

                // An empty description cell leaves that slot null rather than an empty string, so
                // readers of itemDescriptions must expect null per slot.
                if (!string.IsNullOrEmpty(splitDescriptions[2]))
                {
                    descriptions[0] = BuildItemDescription(splitDescriptions[2]);
                }

                if (!string.IsNullOrEmpty(splitDescriptions[4]))
                {
                    descriptions[1] = BuildItemDescription(splitDescriptions[4]);
                }

                if (!string.IsNullOrEmpty(splitDescriptions[6]))
                {
                    descriptions[2] = BuildItemDescription(splitDescriptions[6]);
                }
                if (!string.IsNullOrEmpty(splitDescriptions[8]))
                {
                    descriptions[3] = BuildItemDescription(splitDescriptions[8]);
                }
                if (!string.IsNullOrEmpty(splitDescriptions[10]))
                {
                    descriptions[4] = BuildItemDescription(splitDescriptions[10]);
                }
                if (!string.IsNullOrEmpty(splitDescriptions[12]))
                {
                    descriptions[5] = BuildItemDescription(splitDescriptions[12]);
                }

                // Dictionary.Add throws on a repeated key, so each ID may appear only once in the
                // description asset.
                itemNameDict.Add(currentItemID, names);
                itemDescriptionDict.Add(currentItemID, descriptions);
            }
        }

        //Create items and assign data to their fields whilst checking for errors
        for (int i = 2; i < textLinesMaster.Length - 1; i++)
        {
            string[] splitMaster = textLinesMaster[i].Split('|');

            if (!string.IsNullOrEmpty(splitMaster[0]))
            {
                //Create the item:
                Item newItem = new Item();

                //AssignID
                newItem.itemID = splitMaster[0].Trim();

                //Assign the Item Sub-Category
                string temp = splitMaster[2].Trim();
                // Sub-category is set before category because the category switch overrides it for
                // Useable, Spell and Key; for example, a row with category Spell and sub-category
                // Weapon ends up with sub-category Spell.
                switch (temp)
                {
                    // usableEquip is written only in the None and Useable cases; every other
                    // sub-category keeps the value a new Item starts with.
                    case "None":
                        newItem.subItemCategory = SubItemCategory.None;
                        newItem.usableEquip = false;
                        break;
                    case "Weapon":
                        newItem.subItemCategory = SubItemCategory.Weapon;
                        break;
                    case "Head":
                        newItem.subItemCategory = SubItemCategory.Head;
                        break;
                    case "Body":
                        newItem.subItemCategory = SubItemCategory.Body;
                        break;
                    case "Useable":
                        newItem.subItemCategory = SubItemCategory.Useable;
                        newItem.usableEquip = true;
                        break;
                    case "Spell":
                        newItem.subItemCategory = SubItemCategory.Spell;
                        break;
                    case "Accessory":
                        newItem.subItemCategory = SubItemCategory.Accessory;
                        break;
                    case "Ring":
                        newItem.subItemCategory = SubItemCategory.Ring;
                        break;
                    default:
                        newItem.subItemCategory = SubItemCategory.None;
                        Debug.LogWarning(newItem.itemID + " had incorrect sub-category when being parsed.");
                        break;
                }

                //Assign the Item Category
                temp = splitMaster[1].Trim();
                switch (temp)
                {
                    case "Equipment":
                        newItem.itemCategory = ItemCategory.EQUIPMENT;
                        break;
                    case "Accessory":
                        newItem.itemCategory = ItemCategory.ACCESSORY;
                        break;
                    case "Useable":
                        newItem.itemCategory = ItemCategory.USEABLE;
                        //Automatically assigns the Sub-category:
                        newItem.subItemCategory = SubItemCategory.Useable;
                        break;
                    case "Spell":
                        newItem.itemCategory = ItemCategory.SPELL;
                        //Automatically assigns the Sub-category:
                        newItem.subItemCategory = SubItemCategory.Spell;
                        break;
                    case "Key":
                        newItem.itemCategory = ItemCategory.KEY;
                        //Automatically assigns the Sub-category:
                        newItem.subItemCategory = SubItemCategory.None;
                        break;
                    // An unknown category falls back to KEY with a warning but, unlike the Key
                    // case, keeps the sub-category chosen above.
                    default:
                        newItem.itemCategory = ItemCategory.KEY;
                        Debug.LogWarning(newItem.itemID + " had incorrect category when being parsed.");
                        break;
                }

                //Assign sprites from the ID array, then format to remove " " spaces
                newItem.spriteIDs = splitMaster[3].Split(',');
                for (int idIndex = 0; idIndex < newItem.spriteIDs.Length; idIndex++)
                {
                    newItem.spriteIDs[idIndex] = newItem.spriteIDs[idIndex].Trim();
                }

                //Assign the Stat Values and format in the loop
                string[] searchStats = splitMaster[4].Split(',');
                // Entry n of the comma list goes into statValues[n]; a value that fails to parse
                // stores 0, because TryParse writes 0 on failure.
                for (int rarityIndex = 0; rarityIndex < searchStats.Length; rarityIndex++)
                {
                    searchStats[rarityIndex].Trim();
                    int.TryParse(searchStats[rarityIndex], out newItem.statValues[rarityIndex]);
                }

                // Any slot after the first that is still 0 copies slot 0, so one value fills every
                // rarity: with four slots, '12' gives 12,12,12,12 and '12,0,20' gives 12,12,20,12.
                for (int rarityIndex = 1; rarityIndex < newItem.statValues.Length; rarityIndex++)
                {
                    if (newItem.statValues[rarityIndex] == 0)
                    {
                        newItem.statValues[rarityIndex] = newItem.statValues[0];
                    }
                }

                //Stackable
                newItem.isStackable = !(string.IsNullOrEmpty(splitMaster[5]));

                //Assign item's base buy value
                if (!string.IsNullOrEmpty(splitMaster[6]))
                {
                    // Same per-rarity rule as the stats: parse each comma entry by index, then
                    // fill zero slots after the first from slot 0.
                    string[] searchBuy = splitMaster[6].Split(',');
                    for (int rarityIndex = 0; rarityIndex < searchBuy.Length; rarityIndex++)
                    {
                        searchBuy[rarityIndex].Trim();
                        int.TryParse(searchBuy[rarityIndex], out newItem.buyValues[rarityIndex]);
                    }

                    for (int rarityIndex = 1; rarityIndex < newItem.buyValues.Length; rarityIndex++)
                    {
                        if (newItem.buyValues[rarityIndex] == 0)
                        {
                            newItem.buyValues[rarityIndex] = newItem.buyValues[0];
                        }
                    }
                }
                else
                {
                    // A blank buy cell prices every rarity at 5.
                    for (int rarityIndex = 0; rarityIndex < newItem.buyValues.Length; rarityIndex++)
                    {
                        newItem.buyValues[rarityIndex] = 5;
                    }
                }


                //Assign Cast Time
                if (!(string.IsNullOrEmpty(splitMaster[7].Trim())))
                {
                    // The invariant culture keeps '1.5' meaning one and a half whatever the
                    // player's locale; on failure TryParse leaves castTime at 0.
                    if (!(float.TryParse(splitMaster[7], NumberStyles.Float, CultureInfo.InvariantCulture, out newItem.castTime)))
                    {
                        Debug.LogError("Can't parse cast time for " + newItem.itemID);
                    }
                }

                if (!(string.IsNullOrEmpty(splitMaster[7].Trim())))
                {
                    if (!(float.TryParse(splitMaster[7], NumberStyles.Float, CultureInfo.InvariantCulture, out newItem.castTime)))
                    {
                        Debug.LogError("Can't parse cast time for " + newItem.itemID);
                    }
                }

                //IS SELLABLE:
                if (string.IsNullOrEmpty(splitMaster[8].Trim()))
                {
                    // Column 8 works inversely: any text there marks the item as not sellable,
                    // while columns 9 and 10 set their flags when they hold text.
                    newItem.isSellable = true;
                }
                else
                {
                    newItem.isSellable = false;
                }

                //IS ALCHEMY INGREDIENT:
                if (string.IsNullOrEmpty(splitMaster[9].Trim()))
                {
                    newItem.isAlchemyIngredient = false;
                }
                else
                {
                    newItem.isAlchemyIngredient = true;
                }

                //HAS RARITY:
                if (string.IsNullOrEmpty(splitMaster[10].Trim()))
                {
                    newItem.hasRarity = false;
                }
                else
                {
                    newItem.hasRarity = true;
                }

                //Assign Sellable Category
                if (!string.IsNullOrEmpty(splitMaster[11].Trim()))
                {
                    temp = splitMaster[11].Trim();
                    // Matching is case-sensitive on the trimmed text; an unrecognised name gives
                    // SellCategory.None, the same as a blank cell.
                    switch (temp)
                    {
                        case "Combat":
                            newItem.sellCategory = SellCategory.Combat;
                            break;
                        case "Clothing":
                            newItem.sellCategory = SellCategory.Clothing;
                            break;
                        case "Alchemy":
                            newItem.sellCategory = SellCategory.Alchemy;
                            break;
                        case "Potions":
                            newItem.sellCategory = SellCategory.Potions;
                            break;
                        case "Drink":
                            newItem.sellCategory = SellCategory.Drink;
                            break;
                        case "Loot":
                            newItem.sellCategory = SellCategory.Loot;
                            break;
                        case "Accessory":
                            newItem.sellCategory = SellCategory.Accessory;
                            break;
                        case "Ring":
                            newItem.sellCategory = SellCategory.Ring;
                            break;
                        case "Crafting":
                            newItem.sellCategory = SellCategory.Crafting;
                            break;
                        default:
                            newItem.sellCategory = SellCategory.None;
                            break;
                    }
                }
                else
                {
                    newItem.sellCategory = SellCategory.None;
                }

                //Assign Item Names and Descriptions for each language
                if (!itemNameDict.TryGetValue(newItem.itemID, out newItem.itemNames))
                {
                    // A missing ID only logs an error; the item is still added, with TryGetValue
                    // having set itemNames to null.
                    Debug.LogError("Cannot find itemID for the 'name' in language text asset: " + newItem.itemID);
                }

                if (!itemDescriptionDict.TryGetValue(newItem.itemID, out newItem.itemDescriptions))
                {
                    Debug.LogError("Cannot find itemID for the 'description' in language text asset: " + newItem.itemID);
                }

                //Add the item to the database
                database.itemDatabaseDictionary.Add(newItem.itemID, newItem);
            }
        }
    }

    /// <summary>
    /// Clears the combo list, then passes each row's six columns to AlchemyCombo in order; the
    /// rarities in columns 3 and 5 also get an accepts-any flag that is true when the cell is
    /// blank, while column 1 gets no such flag.
    /// </summary>
    void ParseAlchemyComboData(TextAsset textDatabase)
    {
        Debug.LogWarning("STARTING PARSING ALCHEMY DATA");

        database.alchemyMasterComboList.Clear();

        string[] textLinesMaster = textDatabase.text.Split('\n');

        // Same row bounds as the item parser: two header lines skipped, last split element
        // ignored.
        for (int i = 2; i < textLinesMaster.Length - 1; i++)
        {
            string[] splitMaster = textLinesMaster[i].Split('|');

            if (!string.IsNullOrEmpty(splitMaster[0]))
            {
                AlchemyCombo newCombo = new AlchemyCombo(
                    splitMaster[0].Trim(),
                    ConvertStringToRarity(splitMaster[1].Trim()),
                    splitMaster[2].Trim(),
                    ConvertStringToRarity(splitMaster[3].Trim()),
                    CheckIfAcceptsAnyRarity(splitMaster[3].Trim()),
                    splitMaster[4].Trim(),
                    ConvertStringToRarity(splitMaster[5].Trim()),
                    CheckIfAcceptsAnyRarity(splitMaster[5].Trim())
                );

                //Add the item to the database
                database.alchemyMasterComboList.Add(newCombo);
            }
        }
    }

    /// <summary>
    /// A blank cell maps to Poor; otherwise the number is cast straight to ItemRarity, so a
    /// non-numeric cell becomes (ItemRarity)0 and a number outside the enum yields an unnamed
    /// value.
    /// </summary>
    ItemRarity ConvertStringToRarity(string rarityNumber)
    {
        if (string.IsNullOrEmpty(rarityNumber))
            return ItemRarity.Poor;

        int rarity = 0;

        int.TryParse(rarityNumber, out rarity);
        return (ItemRarity)rarity;
    }

    /// <summary>
    /// True only for a null or empty cell; callers pass trimmed text, so a cell of spaces also
    /// counts as blank.
    /// </summary>
    bool CheckIfAcceptsAnyRarity(string rarityNumber)
    {
        if (string.IsNullOrEmpty(rarityNumber))
            return true;

        return false;
    }

    /*
     * Format item descriptions to keep paragraphs separate:
     */
    string BuildItemDescription(string itemDescription)
    {
        // Example: 'First.# Second.' becomes 'First.', two line breaks, then 'Second.', leaving
        // one blank line between paragraphs; text without '#' is only trimmed.
        string[] descriptionLines = itemDescription.Split('#');

        //Clear string builder before editing:
        sb.Length = 0;

        sb.Append(descriptionLines[0].Trim());

        for (int i = 1; i < descriptionLines.Length; i++)
        {
            sb.AppendLine();
            sb.AppendLine();
            sb.Append(descriptionLines[i].Trim());
        }

        return sb.ToString();
    }

    //Return sprite using the item's sprite ID
    public Sprite ReturnSprite(string key)
    {
        // An empty key is not logged, so items without sprite IDs show defaultSprite quietly; an
        // unknown key logs an error and returns the same fallback.
        if (string.IsNullOrEmpty(key))
            return defaultSprite;

        Sprite tempSprite;

        if (itemSpriteDict.TryGetValue(key, out tempSprite))
        {
            return tempSprite;
        }

        Debug.LogError("Cannot find Sprite: " + key);
        return defaultSprite;
    }

    //Return item from database
    public Item GetItem(string itemID)
    {
        Item tempItem;

        // Returns the Item object stored in the database itself, so changes a caller makes to it
        // are seen by every later lookup of that ID.
        if (database.itemDatabaseDictionary.TryGetValue(itemID, out tempItem))
        {
            return tempItem;
        }

        // Callers get null for an unknown ID and must check for it.
        Debug.LogError("Cannot find Item in database: " + itemID);

        return null;
    }
}

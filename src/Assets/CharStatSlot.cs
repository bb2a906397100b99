/*
 * Drives one character-panel UI slot that shows a single core stat, skill, backstory stage or
 * status value. RefreshValues picks a handler from charSlotType and the matching typeIf field.
 * Each handler reads the DelusionStats, DelusionEquipment or DelusionBooks singletons, writes the
 * slot's image and texts, and caches a resolved title and description. The slot redraws when
 * enabled and whenever DelusionStats raises OnStatsRefreshed. Hovering passes the cached title and
 * description to the linked InfoContextual, so the tooltip shows the values from the latest
 * refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharStatSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    protected Color normalColour = Color.white;
    /// <summary>
    /// Alpha 0, so an image tinted with this colour is invisible.
    /// </summary>
    protected Color disabledColour = new Color(1f, 1f, 1f, 0f);
    /// <summary>
    /// Alpha 100/255, about 0.39, which weapon slots use as a faded placeholder tint when no weapon
    /// is equipped.
    /// </summary>
    protected Color transparentColour = new Color(1f, 1f, 1f, 100f / 255f);

    public enum CharSlotCategory
    {
        CoreStat,
        Skill,
        Story,
        Status
    }

    // ENUMERATORS
    public enum CharSlotStatType
    {
        Delusions,
        Might,
        Guile,
        Wisdom,
        Persona
    };
    public enum CharSlotSkillType
    {
        Armour,
        Weapon1,
        Weapon2,
        Attack,
        Defence,
        Lockpick,
        Agility,
        Lore,
        Cast,
        Charm,
        Barter
    };
    public enum CharSlotStoryType
    {
        StoryYouth,
        StoryCareer,
        StoryDownfall
    };
    public enum CharSlotStatusType
    {
        Health,
        Mana,
        Stamina,
        Regen
    }

    /// <summary>
    /// Chooses which handler RefreshValues runs. Only the typeIf field that matches this category
    /// is read; the other three are ignored.
    /// </summary>
    public CharSlotCategory charSlotType;
    public CharSlotStatType typeIfStat;
    public CharSlotSkillType typeIfSkill;
    public CharSlotStoryType typeIfStory;
    public CharSlotStatusType typeIfStatus;

    [SerializeField]
    protected Image image;
    [SerializeField]
    protected Slider slider;
    [SerializeField]
    protected Text nameText;
    [SerializeField]
    protected Text amountText;
    [SerializeField]
    protected Button button;
    [SerializeField]
    protected InfoContextual infoContextual;
    [SerializeField]
    protected Sprite nullSprite;

    // cache
    protected string contextTitle;
    /// <summary>
    /// Together with contextTitle, this holds the resolved tooltip text that each handler writes
    /// and that ShowTooltip reads on hover.
    /// </summary>
    protected string contextString;
    protected bool isPointerOver;

    public void Start()
    {
        // Subscribes so that every stats refresh redraws the slot. Unity runs OnEnable before
        // Start, so on a slot that starts enabled, the first draw comes from OnEnable, before this
        // subscription exists.
        MonoSingleton<DelusionStats>.Instance.OnStatsRefreshed += RefreshValues;
    }

    public void OnDestroy()
    {
        // Unsubscribes only when the singleton instance is non-null, so no call is made on a
        // missing instance during teardown.
        if (MonoSingleton<DelusionStats>.Instance != null)
        {
            MonoSingleton<DelusionStats>.Instance.OnStatsRefreshed -= RefreshValues;
        }
    }

    public void OnEnable()
    {
        // Redraws each time the slot becomes enabled, separately from the OnStatsRefreshed event.
        RefreshValues();
    }

    private void NullifyValues()
    {
        contextTitle = "";
        contextString = "";

        if (amountText != null)
        {
            amountText.text = "";
        }
    }

    public void RefreshValues()
    {
        // There is no default branch, so a category outside the four cases leaves the slot
        // untouched.
        switch (charSlotType)
        {
            case CharSlotCategory.CoreStat:
                SetCoreStat();
                break;
            case CharSlotCategory.Skill:
                SetSkillStat();
                break;
            case CharSlotCategory.Story:
                SetStory();
                break;
            case CharSlotCategory.Status:
                SetStatus();
                break;
        }
    }

    private void SetNullSprite()
    {
        image.sprite = nullSprite;
        image.color = disabledColour;
    }

    /// <summary>
    /// Pushes the stage's title key, description key and sprite into the slot through
    /// SetStoryValues, then returns the two keys: the title key at index 0 and the description key
    /// at index 1.
    /// </summary>
    public string[] SetStory()
    {
        Sprite storySprite = null;
        string[] values = new string[2];

        // Outside the CHARPANELS game state the slot is not changed, and the returned array has
        // both entries null.
        if(MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.CHARPANELS)
        {
            return values;
        }

        CharBackstoryStat charBS = CharBackstoryStat.None;
        switch (typeIfStory)
        {
            case CharSlotStoryType.StoryYouth:
                {
                    DelusionBooks.CharStoryStage charStage = DelusionBooks.CharStoryStage.Youth;
                    // Each stage reads its own backstory choice from characterStats and resolves
                    // the sprite through DelusionBooks.GetStatImage and
                    // DelusionItemDatabase.ReturnSprite. It then asks DelusionBooks for the title
                    // key (true) and the description key (false). Youth uses the core stat story,
                    // career uses the active skill story and downfall uses the passive skill
                    // story.
                    charBS = MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth;
                    storySprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(MonoSingleton<DelusionBooks>.Instance.GetStatImage(charStage, charBS));
                    values[0] = MonoSingleton<DelusionBooks>.Instance.GetCoreStatStory(charBS, true);
                    values[1] = MonoSingleton<DelusionBooks>.Instance.GetCoreStatStory(charBS, false);
                    break;
                }
            case CharSlotStoryType.StoryCareer:
                {
                    DelusionBooks.CharStoryStage charStage = DelusionBooks.CharStoryStage.Career;
                    charBS = MonoSingleton<DelusionStats>.Instance.characterStats.charStoryCareer;
                    storySprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(MonoSingleton<DelusionBooks>.Instance.GetStatImage(charStage, charBS));
                    values[0] = MonoSingleton<DelusionBooks>.Instance.GetActiveSkillStory(charBS, true);
                    values[1] = MonoSingleton<DelusionBooks>.Instance.GetActiveSkillStory(charBS, false);
                    break;
                }
            case CharSlotStoryType.StoryDownfall:
                {
                    DelusionBooks.CharStoryStage charStage = DelusionBooks.CharStoryStage.Downfall;
                    charBS = MonoSingleton<DelusionStats>.Instance.characterStats.charStoryDownfall;
                    storySprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(MonoSingleton<DelusionBooks>.Instance.GetStatImage(charStage, charBS));
                    values[0] = MonoSingleton<DelusionBooks>.Instance.GetPassiveSkillStory(charBS, true);
                    values[1] = MonoSingleton<DelusionBooks>.Instance.GetPassiveSkillStory(charBS, false);
                    break;
                }
        }

        // The keys are turned into display text only inside SetStoryValues; the returned array
        // still holds the raw keys.
        SetStoryValues(values[0], values[1], storySprite);
        return values;
    }

    private void SetStatus()
    {
        int value = 0;
        string valueString = "";
        switch (typeIfStatus)
        {
            case CharSlotStatusType.Health:
                // The (int) cast drops any fraction of the current value. For example, if current
                // health holds 37.8 and max is 50, the slot shows "37 / 50".
                value = (int)MonoSingleton<DelusionStats>.Instance.characterStats.currentHealth;
                valueString = value.ToString() + " / " + MonoSingleton<DelusionStats>.Instance.characterStats.maxHealth.GetValue();
                SetStatusValues("HEALTH", "STAT_HEALTH", valueString);
                break;
            case CharSlotStatusType.Mana:
                value = (int)MonoSingleton<DelusionStats>.Instance.characterStats.currentMana;
                valueString = value.ToString() + " / " + MonoSingleton<DelusionStats>.Instance.characterStats.maxMana.GetValue();
                SetStatusValues("MANA", "STAT_MANA", valueString);
                break;
            case CharSlotStatusType.Stamina:
                value = (int)MonoSingleton<DelusionStats>.Instance.characterStats.currentStamina;
                valueString = value.ToString() + " / " + MonoSingleton<DelusionStats>.Instance.characterStats.maxStamina.GetValue();
                SetStatusValues("STAMINA", "STAT_STAMINA", valueString);
                break;
            case CharSlotStatusType.Regen:
                // Regen has no current/max pair, so it shows the stat's single value.
                valueString = MonoSingleton<DelusionStats>.Instance.characterStats.regen.GetValue().ToString();
                SetStatusValues("REGEN", "STAT_REGEN", valueString);
                break;
        }
    }

    private void SetCoreStat()
    {
    }

    private void SetSkillStat()
    {
        // small menu choice buttons for skills
        switch (typeIfSkill)
        {
            case CharSlotSkillType.Armour:
                SetSkillValues("ARMOUR", "SKILL_ARMOUR", MonoSingleton<DelusionStats>.Instance.characterStats.armour);
                break;
            case CharSlotSkillType.Weapon1:
                // Weapon slots are indexed from 0, so Weapon1 reads equipment slot 0 and Weapon2
                // reads slot 1.
                SetWeaponDamage(0);
                break;
            case CharSlotSkillType.Weapon2:
                SetWeaponDamage(1);
                break;
            case CharSlotSkillType.Attack:
                SetSkillValues("ATTACK", "SKILL_ATTACK", MonoSingleton<DelusionStats>.Instance.characterStats.damage);
                break;
            case CharSlotSkillType.Defence:
                SetSkillValues("DEFENCE", "SKILL_DEFENCE", MonoSingleton<DelusionStats>.Instance.characterStats.defence);
                break;
            case CharSlotSkillType.Lockpick:
                SetSkillValues("LOCKPICK", "SKILL_LOCKPICK", MonoSingleton<DelusionStats>.Instance.characterStats.lockpick);
                break;
            case CharSlotSkillType.Agility:
                SetSkillValues("AGILITY", "SKILL_AGILITY", MonoSingleton<DelusionStats>.Instance.characterStats.agility);
                break;
            case CharSlotSkillType.Lore:
                SetSkillValues("LORE", "SKILL_LORE", MonoSingleton<DelusionStats>.Instance.characterStats.lore);
                break;
            case CharSlotSkillType.Cast:
                SetSkillValues("SPELLCAST", "SKILL_SPELLCAST", MonoSingleton<DelusionStats>.Instance.characterStats.casting);
                break;
            case CharSlotSkillType.Charm:
                SetSkillValues("CHARM", "SKILL_CHARM", MonoSingleton<DelusionStats>.Instance.characterStats.charm);
                break;
            case CharSlotSkillType.Barter:
                SetSkillValues("BARTER", "SKILL_BARTER", MonoSingleton<DelusionStats>.Instance.characterStats.barter);
                break;
        }

    }

    private void SetAmountText(int value)
    {
        if (amountText != null)
        {
            amountText.text = value.ToString();
        }
    }

    private string GetText(string key)
    {
        return MonoSingleton<DelusionTextFiles>.Instance.GetText(key);
    }


    private void SetWeaponDamage(int slot)
    {
        // A null result is handled below as unarmed.
        ItemInstance weapon = MonoSingleton<DelusionEquipment>.Instance.ReturnWeaponFromSlot(slot);

        // Slot 1 gets the DAM_2 title and every other slot number, including 0, gets DAM_1. The
        // tooltip text is set before the weapon checks, so it still appears for an empty slot.
        if (slot == 1)
        {
            contextTitle = GetText("DAM_2");
        }
        else
        {
            contextTitle = GetText("DAM_1");
        }
        contextString = GetText("WEAPON_DAMAGE");

        if (weapon == null)
        {
            // unarmed
            if (image != null)
            {
                image.sprite = nullSprite;
                image.color = transparentColour;
            }
            if (amountText != null)
            {
                amountText.text = "";
            }
        }
        else
        {
            // An item with an empty ID or the "Null_Item" ID is shown the same way as no weapon:
            // faded placeholder sprite and blank amount.
            if (string.IsNullOrEmpty(weapon.item.itemID) || weapon.item.itemID == "Null_Item")
            {
                if (image != null)
                {
                    image.sprite = nullSprite;
                    image.color = transparentColour;
                }
                if (amountText != null)
                {
                    amountText.text = "";
                }
                return;
            }

            if (image != null)
            {
                image.sprite = weapon.ReturnItemSprite();
                // Restores full opacity, undoing the faded tint that an earlier empty refresh may
                // have left.
                image.color = normalColour;
            }

            // The shown number is the weapon's own stat value passed through
            // DelusionStats.CalculateFullWeaponDamage, not the raw item value. No buff colouring
            // runs here, so the amount text keeps whatever colour it already had.
            int dam = MonoSingleton<DelusionStats>.Instance.CalculateFullWeaponDamage(weapon.ReturnStatValue());
            SetAmountText(dam);
        }
    }

    /// <summary>
    /// title and context are text keys, not display text. Both are resolved through GetText and
    /// cached for the tooltip.
    /// </summary>
    private void SetSkillValues(string title, string context, Stat stat)
    {
        contextTitle = GetText(title);
        contextString = GetText(context);
        SetAmountText(stat.GetValue());
        if (amountText != null)
        {
            // Colouring needs the Stat itself, so it runs after the number is written and only
            // when there is an amount text to tint.
            BuffColouredText(stat, amountText);
        }
    }

    private void BuffColouredText(Stat stat, Text text)
    {
        // Compares the buffed value with the unbuffed one. For example, 8 against a base of 10
        // turns red, 12 against 10 turns yellow, and 10 against 10 stays white.
        if (stat.GetValue() < stat.GetValueNoBuffs())
        {
            text.color = Color.red;
        }
        else if (stat.GetValue() > stat.GetValueNoBuffs())
        {
            text.color = Color.yellow;
        }
        else
        {
            text.color = Color.white;
        }
    }

    /// <summary>
    /// Unlike SetSkillValues, the prebuilt value string is written unchanged and its colour is
    /// never altered.
    /// </summary>
    private void SetStatusValues(string title, string context, string value)
    {
        contextTitle = GetText(title);
        contextString = GetText(context);
        if (amountText != null)
        {
            amountText.text = value;
        }
    }



    /// <summary>
    /// title is a text key used twice: as the slot's visible name and as the tooltip title. The
    /// sprite is assigned even when it is null, and the image colour is left unchanged.
    /// </summary>
    private void SetStoryValues(string title, string context, Sprite newSprite)
    {
        if (nameText != null)
        {
            nameText.text = GetText(title);
        }
        contextTitle = GetText(title);
        contextString = GetText(context);
        if (image != null)
        {
            image.sprite = newSprite;
        }
    }

    /// <summary>
    /// Editor-time wiring that fills only empty references. image comes from the first child, so
    /// the slot needs at least one child. amountText comes from the first Text on this object or
    /// its children, and button comes from this object.
    /// </summary>
    protected virtual void OnValidate()
    {
        if (image == null)
        {
            image = gameObject.transform.GetChild(0).gameObject.GetComponent<Image>();
        }

        if (amountText == null)
        {
            amountText = GetComponentInChildren<Text>();
        }

        if (button == null)
        {
            button = GetComponent<Button>();
        }
    }

    protected virtual void OnDisable()
    {
        // Passes null because there is no pointer event when the slot is disabled.
        if (isPointerOver)
        {
            OnPointerExit(null);
        }
    }

    public virtual void OnItemChange()
    {
    }

    private void ShowTooltip()
    {
        // Without a linked InfoContextual, hovering does nothing.
        if (infoContextual == null)
        {
            return;
        }

        // Shows whatever the last refresh cached, so stat changes made since then are not
        // reflected until the next refresh.
        infoContextual.ShowGeneralTooltip(contextTitle, contextString);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnSelect(BaseEventData eventData)
    {
    }

    public void OnDeselect(BaseEventData eventData)
    {
    }
}

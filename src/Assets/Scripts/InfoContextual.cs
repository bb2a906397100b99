/*
 * Drives a tooltip panel that shows either an item (sprite, name, stats, description and use
 * button) or a title with body text, for quest tasks and for general callers such as stat slots.
 * Each Show method first calls HideTooltip, which blanks every field and hides both the item and
 * quest sections, then enables only the section it fills. The last item shown is kept in
 * itemInstance so the use button can act on it. Unless isAlwaysActive is set, the panel hides its
 * own GameObject on Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text;

public class InfoContextual : MonoBehaviour
{
    protected Color normalColour = Color.white;
    /// <summary>
    /// Alpha 0, so HideTooltip's tint makes the item image invisible.
    /// </summary>
    protected Color disabledColour = new Color(1, 1, 1, 0f);

    public bool isAlwaysActive;
    public enum InfoContextType
    {
        inventoryItem,
        statsAndNotes,
        questContent
    };

    public InfoContextType infoContextType;
    /// <summary>
    /// Set only by ShowTooltip and read by UseItemButton. HideTooltip does not clear it, so it
    /// still holds the last item after a quest or general tooltip is shown.
    /// </summary>
    public ItemInstance itemInstance;

    public GameObject itemParent;
    public Image itemImage;
    public Text ItemNameText;
    public Text ItemStatsText;
    public Text ItemDescriptionText;
    public GameObject itemUseButton;

    public GameObject questParent;
    public TextMeshProUGUI questDescriptionText;
    /// <summary>
    /// Reused across BuildItemStats calls; its length is reset to 0 at the start of each build.
    /// </summary>
    private readonly StringBuilder sb = new StringBuilder();

    void Awake()
    {
        // A panel that is not always active starts hidden, and each later enable runs OnEnable,
        // which blanks stale content.
        if (!isAlwaysActive)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        HideTooltip();
    }

    public void ShowTooltip(ItemInstance itemInst)
    {
        // A null item leaves the panel as it was, without hiding anything.
        if (itemInst == null) { return; }
        // Hiding first clears the previous content and deactivates both sections, so only the item
        // section is re-enabled below.
        HideTooltip();
        if (itemParent != null)
        {
            itemParent.SetActive(true);
        }
        if (questParent != null)
        {
            questParent.SetActive(false);
        }
        itemInstance = itemInst;

        // These fields are used without the null checks HideTooltip applies, so the item image and
        // texts must be assigned.
        itemImage.sprite = itemInst.ReturnItemSprite();
        itemImage.color = normalColour;
        ItemNameText.text = itemInst.ReturnItemName();
        ItemStatsText.text = BuildItemStats(itemInst);
        ItemDescriptionText.text = BuildItemDescription(itemInst);
    }

    public void ShowQuestTooltip(Task task)
    {
        if (task == null) { return; }
        HideTooltip();
        if (itemParent != null)
        {
            itemParent.SetActive(false);
        }
        if (questParent != null)
        {
            questParent.SetActive(true);
        }

        // Writes the task title into ItemNameText and the active stage's description into
        // questDescriptionText, while the item section stays inactive.
        ItemNameText.text = task.taskTitle;
        questDescriptionText.text = task.activeStage.stageDescription;
    }

    /// <summary>
    /// Uses the same layout as the quest tooltip, but with caller-supplied strings that are written
    /// as given.
    /// </summary>
    public void ShowGeneralTooltip(string title, string description)
    {
        HideTooltip();
        if (itemParent != null)
        {
            itemParent.SetActive(false);
        }
        if (questParent != null)
        {
            questParent.SetActive(true);
        }

        ItemNameText.text = title;
        questDescriptionText.text = description;
    }

    private string BuildItemDescription(ItemInstance itemInst)
    {
        return itemInst.ReturnItemDescription();
    }

    private string GetText(string key)
    {
        return MonoSingleton<DelusionTextFiles>.Instance.GetText(key);
    }

    public void UseItemButton()
    {
        // The failure note appears when no item is stored, the item is not usableEquip, or
        // UseItemFromInv returns false.
        bool used = false;
        if (itemInstance != null)
        {
            if (itemInstance.item.usableEquip)
            {
                // The GUI is closed before the use attempt, so it stays closed even when the
                // attempt fails and the note appears.
                MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                used = MonoSingleton<DelusionPlayerActions>.Instance.UseItemFromInv(itemInstance);
            }
        }

        if(!used)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconDeleteStone", "NOTE_CANT_USE", false);
        }
    }

    private string BuildItemStats(ItemInstance itemInst)
    {
        sb.Length = 0;
        // Only equipment gets a rarity line. A rarity with no matching case still adds an empty
        // line.
        if (itemInst.item.itemCategory == ItemCategory.EQUIPMENT)
        {
            switch (itemInst.rarity)
            {
                case ItemRarity.Poor:
                    sb.Append(GetText("POOR"));
                    break;
                case ItemRarity.Common:
                    sb.Append(GetText("COMMON"));
                    break;
                case ItemRarity.Fine:
                    sb.Append(GetText("FINE"));
                    break;
                case ItemRarity.Shroomweave:
                    sb.Append(GetText("SHROOMWEAVE"));
                    break;
                case ItemRarity.Clockwork:
                    sb.Append(GetText("CLOCKWORK"));
                    break;
                case ItemRarity.Void:
                    sb.Append(GetText("VOIDSTEEL"));
                    break;
            }
            sb.AppendLine();
        }

        // Body and Head items show their stat value as armour, Weapon items show it as damage, and
        // other subcategories get no stat line. For example, a Fine weapon with stat value 12 and
        // a Lore modifier of 3 builds the FINE text, then "12 " plus the DAMAGE text, then "+ 3 "
        // plus the LORE text, each on its own line.
        if (itemInst.item.subItemCategory == SubItemCategory.Body || itemInst.item.subItemCategory == SubItemCategory.Head)
        {
            sb.Append(itemInst.ReturnStatValue() + " " + GetText("ARMOUR"));
            sb.AppendLine();
        }
        if (itemInst.item.subItemCategory == SubItemCategory.Weapon)
        {
            sb.Append(itemInst.ReturnStatValue() + " " + GetText("DAMAGE"));
            sb.AppendLine();
        }

        // Each modifier line has the form "+ <major stat mod> <label>". A SkillType with no
        // matching case adds only a line break.
        if (itemInst.skillModifier != SkillType.None)
        {
            switch (itemInst.skillModifier)
            {
                case SkillType.Health:
                    sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("HEALTH"));
                    break;
                case SkillType.Mana:
                    sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("MANA"));
                    break;
                case SkillType.Stamina:
                    sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("STAMINA"));
                    break;
                case SkillType.Agility:
                    sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("AGILITY"));
                    break;
                case SkillType.Regen:
                    sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("REGEN"));
                    break;
                case SkillType.Casting:
                    sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("SPELLCAST"));
                    break;
                case SkillType.Damage:
                    sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("ATTACK"));
                    break;
                case SkillType.Lockpick:
                    sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("LOCKPICK"));
                    break;
                case SkillType.Charm:
                    sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("CHARM"));
                    break;
                case SkillType.Lore:
                    sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("LORE"));
                    break;
                case SkillType.Defence:
                    sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("DEFENCE"));
                    break;
                case SkillType.Barter:
                    sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("BARTER"));
                    break;
            }
            sb.AppendLine();
        }

        return sb.ToString();
    }

    public void HideTooltip()
    {
        if (itemImage != null)
        {
            itemImage.sprite = null;
        }
        if (itemImage != null)
        {
            itemImage.color = disabledColour;
        }

        if (ItemNameText != null)
        {
            ItemNameText.text = "";
        }

        if (ItemStatsText != null)
        {
            ItemStatsText.text = "";
        }

        if (ItemDescriptionText != null)
        {
            ItemDescriptionText.text = "";
        }

        if (questDescriptionText != null)
        {
            questDescriptionText.text = "";
        }

        // Both sections end inactive; each Show method re-enables the one it needs after this
        // call.
        if (itemParent != null)
        {
            itemParent.SetActive(false);
        }

        if (questParent != null)
        {
            questParent.SetActive(false);
        }
    }
}

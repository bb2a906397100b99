/*
 * Shared base for inventory UI slots that show either an item or a quest. Assigning itemInst
 * redraws the slot through SetNull or SetItem, refreshes an open tooltip and then calls the
 * OnItemChange hook, while SetQuest draws a Task instead. Button clicks call OnUse and
 * right-clicks call OnAlternate, both overridden by subclasses. The price or upgrade material
 * shown depends on the inventory singleton's selection mode at the moment of drawing, and drawing
 * only happens on assignment, so a slot must be reassigned to reflect a mode change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class SlotBase : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IPointerClickHandler
{
    [SerializeField] protected Image image;
    [SerializeField] protected Text amountText;
    [SerializeField] protected Button button;
    [SerializeField] protected InfoContextual infoContextual;

    [SerializeField] protected GameObject coinAmtParent;
    [SerializeField] protected Text itemCost;

    [SerializeField] protected GameObject itemNameParent;
    [SerializeField] protected Text itemName;

    [SerializeField] protected GameObject upgradeMatParent;
    [SerializeField] protected Image upgradeMatImage;
    [SerializeField] protected Text upgradeMatAmt;

    [SerializeField] protected GameObject questNameParent;
    [SerializeField] protected Text questName;

    [SerializeField] protected CanvasGroup canvasGroup;

    /// <summary>
    /// Cleared by ItemSlotInteractible; SlotInventory shows a no-materials note instead of acting
    /// when it is false.
    /// </summary>
    [HideInInspector] public bool canClick = true;
    protected bool isPointerOver = false;

    protected Color normalColour = Color.white;
    /// <summary>
    /// Fully transparent, so an empty slot's icon vanishes without disabling the Image.
    /// </summary>
    protected Color disabledColour = new Color(1f, 1f, 1f, 0f);
    /// <summary>
    /// Half alpha, used for stackable items whose amount is below 1.
    /// </summary>
    protected Color depletedColour = new Color(1f, 1f, 1f, 0.5f);

    protected ItemInstance _itemInst;
    public ItemInstance itemInst
    {
        get { return _itemInst; }
        set
        {
            _itemInst = value;

            if (_itemInst == null)
            {
                SetNull();
            }
            else
            {
                SetItem();
            }

            // Exit then enter rebuilds the tooltip for the new content while the pointer stays
            // over the slot; exit also clears the EventSystem selection.
            if (isPointerOver)
            {
                OnPointerExit(null);
                OnPointerEnter(null);
            }

            // Runs after the redraw, so overrides see the new item and finished visuals.
            OnItemChange();
        }
    }

    /// <summary>
    /// Task shown by SetQuest and used for the tooltip in quest mode; assigning an item does not
    /// clear it.
    /// </summary>
    protected Task _task;


    private void Awake()
    {
        // Runs the setter on the serialized value so the slot starts out drawn.
        itemInst = _itemInst;
    }

    void Start()
    {
        if (button != null)
        {
            // The listener added here is removed in OnDestroy.
            button.onClick.AddListener(OnUse);
        }
        else
        {
            Debug.LogError(gameObject.name + "Button not found.");
        }
    }

    void SetNull()
    {

        // In the quest panel an empty assignment leaves the visuals untouched, so quest graphics
        // from SetQuest remain.
        if (MonoSingleton<DelusionCharPanels>.Instance.activeCharPanel == DelusionCharPanels.ActiveCharacterPanel.quest)
        {
            return;
        }

        image.sprite = null;
        image.color = disabledColour;

        if (amountText != null)
        {
            amountText.enabled = false;
        }

        if (itemCost != null)
        {
            itemCost.text = null;
        }

        if (itemName != null)
        {
            itemName.text = null;
        }

        if (upgradeMatImage != null)
        {
            upgradeMatImage.sprite = null;
            upgradeMatImage.color = disabledColour;
        }

        if (upgradeMatAmt != null)
        {
            upgradeMatAmt.text = null;
        }
    }

    void SetItem()
    {

        image.sprite = _itemInst.ReturnItemSprite();
        image.color = normalColour;

        if (_itemInst.item.isStackable && amountText != null)
        {
            amountText.enabled = true;
            amountText.text = _itemInst.amount.ToString();
        }
        else if (amountText != null)
        {
            amountText.enabled = false;
        }



        // Overrides the colour set above: a stackable item with amount 0 or less shows at alpha
        // 0.5.
        if (_itemInst.item.isStackable && _itemInst.amount < 1)
        {
            image.color = depletedColour;
        }
        else
        {
            image.color = normalColour;
        }


        if (itemCost != null)
        {
            itemCost.text = CalculateValue();
        }

        if (itemName != null)
        {
            itemName.text = itemInst.ReturnItemName();
        }

        if (questNameParent != null)
        {
            questNameParent.SetActive(false);
        }

        if (itemNameParent != null)
        {
            itemNameParent.SetActive(true);
        }



        // Upgrade mode swaps the coin price for the needed material's icon and count; this branch
        // needs upgradeMatImage and upgradeMatAmt assigned whenever upgradeMatParent is.
        if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.UpgradeSelect && upgradeMatParent != null)
        {
            upgradeMatParent.SetActive(true);
            upgradeMatImage.color = normalColour;
            upgradeMatImage.sprite = CalculateUpgradeSprite();
            upgradeMatAmt.text = _itemInst.ReturnUpgradeMatsNeeded().amount.ToString();

            if (coinAmtParent != null)
            {
                coinAmtParent.SetActive(false);
            }
        }
        else if (upgradeMatParent != null)
        {
            if (coinAmtParent != null)
            {
                coinAmtParent.SetActive(true);
            }
            upgradeMatParent.SetActive(false);
        }
    }

    /// <summary>
    /// Only canClick and the group alpha change; the Button itself is not made non-interactable.
    /// </summary>
    public void ItemSlotInteractible(bool isActive)
    {
        if (isActive)
        {
            canClick = true;
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 1f;
            }
        }
        else
        {
            canClick = false;
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 0.5f;
            }
        }
    }


    public void SetQuest(Task newTask)
    {
        _task = newTask;

        if (questNameParent != null)
        {
            questNameParent.SetActive(true);
        }

        if (itemNameParent != null)
        {
            itemNameParent.SetActive(false);
        }

        if (coinAmtParent != null)
        {
            coinAmtParent.SetActive(false);
        }

        if (upgradeMatParent != null)
        {
            upgradeMatParent.SetActive(false);
        }

        if (isPointerOver)
        {
            OnPointerExit(null);
            OnPointerEnter(null);
        }

        SetQuestData();
    }

    private IEnumerator DelayedSetQuest()
    {
        yield return 2;
        SetQuestData();
        Debug.Log("DELAYED SET");
    }

    private void SetQuestData()
    {

        image.sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(_task.taskSpriteID);
        image.color = normalColour;


        // Unlike the item drawing, this line needs amountText assigned.
        amountText.enabled = false;


        if (questName != null)
        {
            questName.text = _task.taskTitle;
        }
    }

    Sprite CalculateUpgradeSprite()
    {
        Debug.Log("Calculating upgr. sprite. checking itemInst: " + _itemInst.ReturnItemName()
            + "Item Needed ID: " + _itemInst.ReturnUpgradeMatsNeeded().itemID
            + "Item Needed Rarity: " + _itemInst.ReturnUpgradeMatsNeeded().rarity);

        // The sprite key is the needed material's item ID followed by its rarity as text, so
        // sprites must be registered under that joined name.
        string itemAndRarityID = _itemInst.ReturnUpgradeMatsNeeded().itemID + _itemInst.ReturnUpgradeMatsNeeded().rarity;
        Sprite itemSprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(itemAndRarityID);

        return itemSprite;
    }


    string CalculateValue()
    {
        // Both prices come from the buy value and barterValue; Sell mode shows the sell price and
        // every other mode the buy price.
        int sellPrice = MonoSingleton<DelusionStats>.Instance.CalculateSellPrice(itemInst.ReturnItemBuyValue(), _itemInst.barterValue);
        int buyPrice = MonoSingleton<DelusionStats>.Instance.CalculateBuyPrice(itemInst.ReturnItemBuyValue(), _itemInst.barterValue);

        if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.Sell)
        {
            return sellPrice.ToString();
        }
        else
        {
            return buyPrice.ToString();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only right-clicks are handled here; left-clicks reach OnUse through the Button listener.
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            OnAlternate();
            Debug.Log("PointerClickRight");
        }
    }


    protected virtual void OnValidate()
    {
        if (image == null)
        {

            // Editor autofill takes the icon from the first child, so the slot needs at least one
            // child when image is unassigned.
            image = gameObject.transform.GetChild(0).gameObject.GetComponent<Image>();
        }

        if (amountText == null)
        {

            // Takes the first Text on this object or its children.
            amountText = GetComponentInChildren<Text>();
        }

        if (button == null)
        {

            button = GetComponent<Button>();
        }
    }

    protected virtual void OnDisable()
    {
        // Hides the tooltip and clears the hover state when the slot is disabled while hovered.
        if (isPointerOver)
        {
            OnPointerExit(null);
        }
    }

    protected virtual void OnDestroy()
    {
        if (button != null)
        {
            button.onClick.RemoveAllListeners();
        }
    }

    public virtual void OnItemChange() { }

    public virtual void OnUse() { }

    public virtual void OnAlternate() { }

    void ShowTooltip()
    {
        if (infoContextual == null)
        {
            return;
        }

        // Quest mode shows the task tooltip; every other mode shows the item tooltip, even for a
        // null item.
        if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.Quests)
        {
            infoContextual.ShowQuestTooltip(_task);
        }
        else
        {
            infoContextual.ShowTooltip(_itemInst);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isPointerOver = true;
        ShowTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isPointerOver = false;

        if (EventSystem.current != null)
        {
            // Clears the EventSystem selection, so leaving with the pointer also deselects
            // whatever was selected.
            EventSystem.current.SetSelectedGameObject(null);
        }

        if (infoContextual != null)
        {
            infoContextual.HideTooltip();
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        // Selection events, as from keyboard or gamepad navigation, show the same tooltip as
        // hovering.
        ShowTooltip();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (infoContextual != null)
        {
            infoContextual.HideTooltip();
        }
    }
}

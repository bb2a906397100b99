/*
 * Holds a header image and four text fields, and lets other code swap the sprite or rewrite all
 * four texts in one call, with desc going to statText.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonCharCreation : MonoBehaviour
{
    public Image headerImage;
    public TextMeshProUGUI storyTitle;
    public TextMeshProUGUI storyText;
    public TextMeshProUGUI statTitle;
    public TextMeshProUGUI statText;

    public void UpdateImage(Sprite newSprite)
    {
        headerImage.sprite = newSprite;
    }

    public void UpdateText(string title, string story, string stat, string desc)
    {
        storyTitle.text = title;
        storyText.text = story;
        statTitle.text = stat;
        statText.text = desc;
    }
}

using UnityEngine;
using UnityEngine.UI;

// The interact icon in the middle of the HUD ("/HUDCanvas/HUD_Toggle/HUD_Central"). PlayerRaycast writes
// useIconMode and skillDifficulty every frame; the icon shows the sprite of the mode (hidden for None),
// and locks and sealed lore also show the sprite of their difficulty.
public class UseIconDisplay : MonoBehaviour
{
    public UseIconDisplayMode useIconMode;
    public SkillDifficulty skillDifficulty;

    [Header("Assignments")]
    public Image useIcon;
    public Image difficultyIcon;

    [Header("Sprites, in UseIconDisplayMode / SkillDifficulty order")]
    public Sprite[] useIconSprites;
    public Sprite[] difficultySprites;

    private void LateUpdate()
    {
        RefreshIcon();
    }

    private void RefreshIcon()
    {
        if (useIconMode == UseIconDisplayMode.None)
        {
            useIcon.enabled = false;
            difficultyIcon.enabled = false;
            return;
        }

        useIcon.enabled = true;
        if ((int)useIconMode < useIconSprites.Length)
        {
            useIcon.sprite = useIconSprites[(int)useIconMode];
        }

        if (useIconMode == UseIconDisplayMode.Lock || useIconMode == UseIconDisplayMode.Lore)
        {
            difficultyIcon.enabled = true;
            if ((int)skillDifficulty < difficultySprites.Length)
            {
                difficultyIcon.sprite = difficultySprites[(int)skillDifficulty];
            }
        }
        else
        {
            difficultyIcon.enabled = false;
        }
    }
}

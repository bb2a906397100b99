/*
 * Fires arrows from a fixed array in turn. All arrows start inactive. Each shot reactivates the
 * next arrow, moves it to the default transform with physics off, and looses it.
 */
using UnityEngine;

public class ArrowPool : MonoBehaviour
{
    public Arrow[] arrowPool;
    public Transform defaultPosition;

    private int currentArrow = 0;

    void Start()
    {
        SetAllArrowsActive(false);
    }

    public void SetAllArrowsActive(bool isActive)
    {
        foreach (Arrow obj in arrowPool)
        {
            obj.gameObject.SetActive(isActive);
        }
    }

    public void SelectNextArrow(ItemRarity rarity, int damage)
    {
        Debug.Log("Arrow pool length: " + arrowPool.Length + " currentArrow: " + currentArrow);
        
        ShootArrow(arrowPool[currentArrow], rarity, damage);

        currentArrow++;

        // With 3 arrows the index runs 0, 1, 2 and then wraps to 0, reusing an arrow that may
        // still be in flight. An empty array throws on the first shot.
        if(currentArrow > arrowPool.Length - 1)
        {
            currentArrow = 0;
        }
    }

    private void ShootArrow(Arrow arrow, ItemRarity rarity, int damage)
    {
        arrow.gameObject.SetActive(true);

        arrow.EnablePhysics(false);

        arrow.gameObject.transform.position = defaultPosition.position;
        arrow.gameObject.transform.rotation = defaultPosition.rotation;

        arrow.LooseArrow(rarity, damage);
    }
}

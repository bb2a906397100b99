using UnityEngine;
using UnityEngine.UI;

// The HUD bar of the enemy the player last hit: DelusionGUI.DisplayEnemyHealth switches it on and it
// shows that enemy's health fraction for displayTime seconds; damage from buffs (poison, burn) only
// updates it while it is already showing that enemy.
public class EnemyHealthBar : MonoBehaviour
{
    public Slider healthSlider;
    public float displayTime = 3f;

    private EnemyStats currentEnemy;
    private float displayTimeLeft;

    public void DisplayEnemyHealthBar(EnemyStats enemyStats)
    {
        currentEnemy = enemyStats;
        displayTimeLeft = displayTime;
        RefreshHealth();
    }

    public void DisplayEnemyHealthBar_BuffDamage(EnemyStats enemyStats)
    {
        if (!gameObject.activeSelf || enemyStats != currentEnemy)
        {
            return;
        }
        RefreshHealth();
    }

    private void RefreshHealth()
    {
        float healthFraction = 0f;
        if (currentEnemy.maxHealth > 0)
        {
            healthFraction = (float)currentEnemy.currentHealth / currentEnemy.maxHealth;
        }
        healthSlider.value = Mathf.Clamp(healthFraction, 0f, 1f);
    }

    private void Update()
    {
        displayTimeLeft -= Time.deltaTime;
        if (displayTimeLeft <= 0f)
        {
            currentEnemy = null;
            gameObject.SetActive(false);
        }
    }
}

using UnityEngine;

[System.Serializable]
public class RespawnTimer
{
    //Checks for if it needs to save
    private bool isChangedFromDefault;
    private bool isActive = true;

    //Start timers
    public float respawnTimer;
    public int daysUntilRespawn;

    //Toggle respawn timers
    public void ToggleActivate(bool newActive)
    {
        isActive = newActive;
        isChangedFromDefault = true;
    }
    public bool IsActive()
    {
        return isActive;
    }

    //Checks if the respawn timer defaults have changed
    public bool CheckDefaultChanged()
    {
        if (isChangedFromDefault)
        {
            return true;
        }
        return false;
    }

    //Change respawn defaults
    public void ChangeRespawnTimer(float newFloat)
    {
        respawnTimer = newFloat;
        isChangedFromDefault = true;
    }
    public void ReduceDaysUntilSpawn()
    {
        // No lower bound; repeated calls go below zero.
        daysUntilRespawn--;
        isChangedFromDefault = true;
    }
    public void OverrideDaysUntilSpawn(int newInt)
    {
        daysUntilRespawn = newInt;
        isChangedFromDefault = true;
    }
}

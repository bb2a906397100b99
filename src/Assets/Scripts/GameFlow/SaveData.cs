/*
 * Serializable holder for one int, one float and one bool value plus an active flag. Every setter,
 * ToggleActivate included, marks the entry as changed from default, and nothing here clears that
 * mark.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[System.Serializable]
public class SaveData
{
    /// <summary>
    /// Read through CheckDefaultChanged. It does not record which of the values was changed.
    /// </summary>
    private bool isChangedFromDefault = false;
    private bool isActive;

    private int saveInt;
    private float saveFloat;
    private bool saveBool;

    public void ToggleActivate(bool newValue)
    {
        isActive = newValue;
        isChangedFromDefault = true;
    }
    public bool IsActive()
    {
        return isActive;
    }

    public bool CheckDefaultChanged()
	{
        if (isChangedFromDefault) return true;
        else return false;
	}

    public void ChangeValue(int newInt)
	{
        saveInt = newInt;
        isChangedFromDefault = true;
	}
    public void ChangeValue(float newFloat)
    {
        saveFloat = newFloat;
        isChangedFromDefault = true;
    }
    public void ChangeValue(bool newBool)
    {
        saveBool = newBool;
        isChangedFromDefault = true;
    }

    public bool ReturnBool()
    {
        return saveBool;
    }
    public int ReturnInt()
    {
        return saveInt;
    }
    public float ReturnFloat()
    {
        return saveFloat;
    }
}

/*
 * When used, forwards messageToSend to objWithScript through Unity's SendMessage, carrying at most
 * one configured parameter.
 */
using UnityEngine;

/// <summary>
/// Used to send a message to an object on activation.
/// ASSIGNMENTS: .
/// </summary>
public class TriggerSendMessage : UsableBase
{
    [Header("Object with script:")]
    public GameObject objWithScript;

    [Header("Message to send:")]
    public string messageToSend;

    [Header("Use only one. Not fully tested:")]
    public float floatParameter;
    public int intParameter;
    public string stringParameter;

    public override void PlayerUse()
    {
        base.PlayerUse();

        // base.PlayerUse has already run, so the base use behaviour happens even when no message
        // is sent.
        if (objWithScript == null || string.IsNullOrEmpty(messageToSend))
        {
            return;
        }

        CheckParamsAndSend();
    }

    private void CheckParamsAndSend()
    {
        // The first nonzero or non-empty value wins: float, then int, then string, else no
        // argument. Example: float 0, int 5 and string "a" send the int 5. A zero number can never
        // be sent.
        if (floatParameter != 0)
        {
            objWithScript.SendMessage(messageToSend, floatParameter);
            return;
        }

        if (intParameter != 0)
        {
            objWithScript.SendMessage(messageToSend, intParameter);
            return;
        }

        if (!string.IsNullOrEmpty(stringParameter))
        {
            objWithScript.SendMessage(messageToSend, stringParameter);
            return;
        }

        objWithScript.SendMessage(messageToSend);
    }
}

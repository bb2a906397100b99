/*
 * Runs skill rolls against a six-sided die: the required face comes from the skill value and a
 * difficulty table, and the outcome is rolled at once. For lockpicking, StartLockpickRoll fills
 * the roll panel and starts a charge bar, which Update fills while the game is in the ROLL state.
 * RollComplete then reveals and colours the result, and EndRollScreen closes the GUI, raises
 * OnDiceRollComplete and applies failure effects. GenerateDiceRoll and CharmLuckySuccess can also
 * be called on their own.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using XNode;

/// <summary>
/// Holds the outcome of one roll; isNearMiss is set only on failures where the roll fell one step
/// short.
/// </summary>
public class DiceResult
{
    public DiceNumber requiredNumber;

    public DiceNumber resultNumber;

    public bool isSuccess;

    public bool isNearMiss;

    public DiceResult(DiceNumber requiredNum, DiceNumber resultNum, bool isSuccess, bool isNearMiss)
    {
        this.requiredNumber = requiredNum;
        this.resultNumber = resultNum;
        this.isSuccess = isSuccess;
        this.isNearMiss = isNearMiss;
    }

}

public class DelusionDiceRoll : MonoSingleton<DelusionDiceRoll> {

    public Events.DiceRollComplete OnDiceRollComplete = new Events.DiceRollComplete();

    Color diceWhite = new Color32(255, 255, 255, 255);
    Color diceGreen = new Color32(0, 255, 38, 255);
    Color diceRed = new Color32(255, 0, 100, 255);


    [Header("GUI assignments")]
    public Image skillIcon;
    public Image diceSprite_Required;
    public GameObject result_object;
    /// <summary>
    /// Init fetches this from result_object, and the lockpick roll writes to it, so result_object
    /// must be assigned.
    /// </summary>
    Image diceSprite_Result;

    public Animator slidingDoor;

    public Slider rollTimerSlider;
    /// <summary>
    /// Charge added per second toward 100; at 100 the bar fills in about one second.
    /// </summary>
    public float chargeOverTime = 100;
    public float endDelay = 1;

    [Header("Dice Roll Data")]
    public bool diceRollActive;
    public float rollCharge;

    //actual roll result
    private DiceResult currentResult;
    private SkillRollType currentRollType;

    /// <summary>
    /// Each table holds five skill thresholds. Index 0 is never read. Indices 1 to 4 are the gates
    /// below which the required face is six, five, four and three; at or above the last gate the
    /// requirement is two.
    /// </summary>
    [Header("Easy Requirements")]
    int[] EasyTable = new int[] { 0, 0, 10, 20, 35 };
    [Header("Medium Requirements")]
    int[] MediumTable = new int[] { 0, 15, 30, 45, 65 };
    [Header("Hard Requirements")]
    int[] HardTable = new int[] { 50, 60, 70, 80, 90 };
    [Header("Brutal Requirements")]
    int[] BrutalTable = new int[] { 80, 85, 90, 95, 100 };

    public override void Init()
    {
        base.Init();
        if (result_object != null)
        {
            diceSprite_Result = result_object.GetComponent<Image>();
        }
    }
    
    private void Update()
    {
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.ROLL)
            return;

        if (diceRollActive)
        {
            // The result was already chosen in StartLockpickRoll; the bar only times the reveal.
            rollCharge += Time.deltaTime * chargeOverTime;
            rollCharge = Mathf.Clamp(rollCharge, 0, 100);
            rollTimerSlider.value = rollCharge;

            if (rollCharge > 99)
            {
                diceRollActive = false;
                rollTimerSlider.value = 100;
                RollComplete();
            }
        }
        else
        {
            // Keeps the charge at zero between rolls while the game stays in the ROLL state.
            rollCharge = 0;
        }
    }
    
    public DiceNumber SimpleDiceRoll()
    {
        // Random.Range with floats can return its maximum, so the floor may be 6; the clamp keeps
        // the value within 0 to 5.
        return (DiceNumber)Mathf.Clamp(Mathf.FloorToInt(UnityEngine.Random.Range(0f, 6f)), 0, 5);
    }

    public bool StartLockpickRoll(SkillDifficulty diff)
    {
        // With no picks left, a note is shown, nothing else changes, and the caller gets false.
        if (MonoSingleton<DelusionStats>.Instance.characterStats.picks < 1)
        {
            Sprite icon = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("iconsLock");
            string noteText = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_PICKS_EMPTY");
            MonoSingleton<DelusionNote>.Instance.StartNewNote(icon, noteText, false);
            return false;
        }
        slidingDoor.SetBool("open", false);
        currentRollType = SkillRollType.lockpick;

        MonoSingleton<DelusionGUI>.Instance.ToggleCharPanelCanvas(DelusionGUI.GamePanelState.activeRoll);

        bool usesEasyBuff = MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("lockbug");
            
        // The outcome is decided here, before the bar starts charging.
        currentResult = GenerateDiceRoll(MonoSingleton<DelusionStats>.Instance.characterStats.lockpick.GetValue(), diff, usesEasyBuff);
        skillIcon.sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("iconsLock");

        // Sprite names are built as "dice" plus the enum value plus one.
        int reqNum = (int)currentResult.requiredNumber + 1;
        diceSprite_Required.sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("dice" + reqNum);

        int resNum = (int)currentResult.resultNumber + 1;
        diceSprite_Result.sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("dice" + resNum);

        result_object.SetActive(false);

        StartRolling();

        return true;
    }

    void StartRolling()
    {
        rollCharge = 0;
        diceRollActive = true;
    }

    void RollComplete()
    {
        result_object.SetActive(true);
        if (currentResult.isSuccess)
        {
            diceSprite_Result.color = diceGreen;
        }
        else
        {
            diceSprite_Result.color = diceRed;
        }
        slidingDoor.SetBool("open", true);
        StartCoroutine(EndRollScreen());
    }

    IEnumerator EndRollScreen()
    {
        // The GUI closes and listeners hear the result only after endDelay seconds, so the
        // coloured result stays visible for that long.
        yield return new WaitForSeconds(endDelay);
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
        diceRollActive = false;

        if (OnDiceRollComplete != null)
        {
            OnDiceRollComplete.Invoke(currentResult.isSuccess);
        }

        if (!currentResult.isSuccess)
        {
            RollFailed(currentResult.isNearMiss);
        }
    }

    void RollFailed(bool isNearMiss)
    {
        switch (currentRollType)
        {
            case SkillRollType.lockpick:
                // A near miss with the superPick buff keeps the pick; any other lockpick failure
                // costs one pick.
                if (isNearMiss && MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("superPick"))
                {
                    MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconLuck", "NOTE_PICK_NEAR_MISS");
                }
                else
                {
                    MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconLargeLock", "NOTE_PICK_FAIL");
                    MonoSingleton<DelusionStats>.Instance.ChangePicks(-1);
                }
                break;
            // Lore and charm failures carry no penalty here.
            case SkillRollType.lore:
            case SkillRollType.charm:
                break;
        }


    }


    public DiceResult GenerateDiceRoll(int skillNum, SkillDifficulty diff, bool usesEasyBuff)
    {
        DiceNumber requiredRoll = CalculateRequiredRoll(skillNum, diff);

        // The lockbug buff lowers the requirement by one face but never below two: two stays two
        // and six becomes five.
        if (usesEasyBuff)
        {
            requiredRoll = ReduceDiceNumber(requiredRoll);
        }

        DiceNumber actualRoll = SimpleDiceRoll();
        bool success = false;
        bool nearMiss = false;
        int actualResult = (int)actualRoll + 1;
        // A roll succeeds when it meets or beats the required value. It is a near miss when its
        // value plus one equals the required value: with a required value of 4, a rolled 3 is a
        // near miss and a rolled 2 is a plain failure.
        if (actualRoll >= requiredRoll)
        {
            success = true;
        }
        else if (actualResult == (int)requiredRoll)
        {
            nearMiss = true;
        }
        return new DiceResult(requiredRoll, actualRoll, success, nearMiss);
    }

    DiceNumber CalculateRequiredRoll(int skillNum, SkillDifficulty diff)
    {
        // veryEasy has its own rule, and every difficulty without its own case uses MediumTable.
        switch (diff)
        {
            case SkillDifficulty.veryEasy:
                return VeryEasyCalc(skillNum);
            case SkillDifficulty.easy:
                return CalcRollBase(skillNum, EasyTable[1], EasyTable[2], EasyTable[3], EasyTable[4]);
            case SkillDifficulty.hard:
                return CalcRollBase(skillNum, HardTable[1], HardTable[2], HardTable[3], HardTable[4]); 
            case SkillDifficulty.brutal:
                return CalcRollBase(skillNum, BrutalTable[1], BrutalTable[2], BrutalTable[3], BrutalTable[4]);
            default:
                return CalcRollBase(skillNum, MediumTable[1], MediumTable[2], MediumTable[3], MediumTable[4]);
        }
    }
    
    /// <summary>
    /// Example with MediumTable gates 15, 30, 45 and 65: skill 10 needs six, 40 needs four and 70
    /// needs two. With HardTable, skill 40 is below 60 and needs six.
    /// </summary>
    DiceNumber CalcRollBase(int skillNum, int gate5, int gate4, int gate3, int gate2)
    {
        if (skillNum < gate5)
        {
            return DiceNumber.six;
        }
        else if (skillNum < gate4)
        {
            return DiceNumber.five;
        }
        else if (skillNum < gate3)
        {
            return DiceNumber.four;
        }
        else if (skillNum < gate2)
        {
            return DiceNumber.three;
        }
        return DiceNumber.two;
    }

    DiceNumber VeryEasyCalc(int skillNum)
    {
        if (skillNum < 30)
        {
            return DiceNumber.three;
        }
        return DiceNumber.two;
    }
    
    DiceNumber ReduceDiceNumber(DiceNumber diceNum)
    {
        // The default branch returns three for any value outside the six named faces.
        switch (diceNum)
        {
            case DiceNumber.one:
                return DiceNumber.one;
            case DiceNumber.two:
                return DiceNumber.two;
            case DiceNumber.three:
                return DiceNumber.two;
            case DiceNumber.four:
                return DiceNumber.three;
            case DiceNumber.five:
                return DiceNumber.four;
            case DiceNumber.six:
                return DiceNumber.five;
            default:
                return DiceNumber.three;
        }
    }

    public bool CharmLuckySuccess()
    {
        // This needs the perfume buff and then succeeds with a 25% chance; the random number is
        // drawn only when the buff is present.
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("perfume") && UnityEngine.Random.value < 0.25f)
        {
            return true;
        }
        return false;
    }

}

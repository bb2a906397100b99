using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#region NOTIFICATION
public struct Notification
{
	public Sprite noteSprite;  // The sprite to display for the note
	public string noteText;    // The text to display for the note
}
#endregion

public class DelusionNote : MonoSingleton<DelusionNote>
{
	/// <summary>
	/// Holds a rolling three-line console: index 0 is the newest line and index 2 the oldest.
	/// </summary>
	string[] consoleStrings = new string[3];
	public GameObject noteObject;
	public CanvasGroup noteCanvasGroup;  // The canvas group for controlling the visibility and alpha of the notification
	public Image displaySprite;          // UI Image to display the sprite
	public Text displayText;             // UI Text to display the text
	public float noteFadeTime;           // Time duration for the fade effect
	public float noteStayTime;           // Time duration for the note to remain visible
	public Sprite defaultSprite;		// Default sprite for our notes
	public bool noteIsDisplaying;		// Indicates if we are currently displaying a note
	private int charmValueNeeded;         // Charm value needed for opening item bags
	private Queue<Notification> noteQueue = new Queue<Notification>();  // Queue to hold notifications

	public GameObject consoleObject;	// Debug note canvas
	public CanvasGroup consoleCanvasGroup;
	public Text consoleText;
	#region INITIALIZATION
	public override void Init()
	{
		base.Init();
		noteCanvasGroup.alpha = 0;
		consoleCanvasGroup.alpha = 0;
	}
	#endregion
	#region CONSOLE NOTE - For Debugging

	
	public void ConsoleLine(string newText)
	{
		// Lines shift 1→2 before 0→1. Reversing this order would copy the newest line into both
		// slots.
		ConsoleMoveQueue(1);
		ConsoleMoveQueue(0);
		consoleStrings[0] = newText;

		// The oldest line is shown on top and the newest at the bottom.
		string textToShow = consoleStrings[2] + "\n" + consoleStrings[1] + "\n" + consoleStrings[0];
		consoleText.text = textToShow;
	}
	void ConsoleMoveQueue(int num)
	{
		// Clamping keeps ogNum at 1 or 2, inside the three-element array. A null source becomes ""
		// and is not copied.
		num = Mathf.Clamp(num, 0, 1);
		int ogNum = num + 1;

		if (consoleStrings[num] != null)
		{
			consoleStrings[ogNum] = consoleStrings[num];
		}
		else
		{
			consoleStrings[num] = "";
		}
	}
	#endregion
	#region MAIN FUNCTIONS
	// Start a new note with the specified sprite and text
	public void StartNewNote(Sprite newSprite, string newText, bool isStackable)
	{
		// A non-stackable note is dropped, not queued, while another note is showing.
		if (isStackable == false && noteIsDisplaying == true)
		{
			return;
		}
		Notification newMessage = CreateNotification(newSprite, newText);
		// Struct equality compares sprite and text, so an identical note is queued only once. The
		// note on screen has already been dequeued and can be queued again.
		if (noteQueue.Contains(newMessage) == false)
		{
			noteQueue.Enqueue(newMessage);
		}

		CheckQueue();
	}
	public void SetCharmInt(int charmNeeded)
	{
		// Store the charm value plus one to display it as starting at '1' and not '0'
		charmValueNeeded = charmNeeded + 1;
		return;
	}
	public void StartCharmNote(bool isSuccess, bool isStackable, bool isLuckyWin)
	{
		// This is where we start our distinct functions/variables
		Sprite displayedSprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconCharm");
		string newText = null;

		// Special success note
		if (isLuckyWin == true)
		{
			// Create text string
			newText = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_CHARM_LUCK");
			displayedSprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("perfume");
		}
		else if (isSuccess == true)
		{
			// Create text string
			newText = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_CHARM_SUCCESS");
		}
		else
		{
			// Create text string
			newText = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_CHARM_FAIL");
		}


		string extraText = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_NEEDED");
		string combinedText = newText + " " + extraText + " " + charmValueNeeded.ToString() + ".";

		// note start
		StartNewNote(displayedSprite, combinedText, isStackable);
		return;
	}

	public void StartSimpleNote(string spriteLookupRef, string textLookupRef, bool isStackable = false)
	{
		// A null lookup leaves the sprite null, and CreateNotification replaces it with
		// defaultSprite.
		Sprite spriteToUse = null;
		if (spriteLookupRef != null)
		{
			spriteToUse = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(spriteLookupRef);

		}
		StartNewNote(spriteToUse, MonoSingleton<DelusionTextFiles>.Instance.GetText(textLookupRef), isStackable);
		return;
	}
	public void StartSimpleNoteDblString(string spriteLookupRef, string textLookupRef, string extraText, bool isStackable)
	{
		StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(spriteLookupRef), MonoSingleton<DelusionTextFiles>.Instance.GetText(textLookupRef) + " " + extraText, isStackable);
		return;
	}
	// Check if there are queued notifications and display them
	private void CheckQueue()
	{
		// Only one note shows at a time. The next one is pulled from NoteFadeOff once the current
		// note has faded.
		if (noteQueue.Count > 0 && noteIsDisplaying == false)
		{
			DisplayNotification(noteQueue.Dequeue());
		}
	}

	// Create a new notification with the specified sprite and text
	private Notification CreateNotification(Sprite newSprite, string newText)
	{
		Notification newNotification = new Notification();
		if (newSprite != null)
		{
			newNotification.noteSprite = newSprite;
		}
		else
		{
			newNotification.noteSprite = defaultSprite;
		}
		
		newNotification.noteText = newText;

		return newNotification;
	}

	// Display the given notification
	private void DisplayNotification(Notification note)
	{
		// Stop any existing coroutines
		StopAllCoroutines();

		// Assign the new values to the notification elements
		noteObject.SetActive(true);
		noteIsDisplaying = true;
		displaySprite.sprite = note.noteSprite;
		displayText.text = note.noteText;

		// Start the fade-on coroutine to display the notification
		StartCoroutine(NoteFadeOn());
	}

	// Coroutine for fading on the notification
	private IEnumerator NoteFadeOn()
	{
		noteCanvasGroup.alpha = 0f;
		// Alpha was just set to 0, so speed is 1 / noteFadeTime. For example, 0.5 s gives 2 alpha
		// per second. Unscaled time keeps the fade moving while the game is paused.
		float fadeSpeed = Mathf.Abs(noteCanvasGroup.alpha - 1f) / noteFadeTime;

		while (!Mathf.Approximately(noteCanvasGroup.alpha, 1f))
		{
			noteCanvasGroup.alpha = Mathf.MoveTowards(noteCanvasGroup.alpha, 1f, fadeSpeed * Time.unscaledDeltaTime);

			yield return null;
		}

		StartCoroutine(NoteStay());
	}

	// Coroutine for displaying the note for a specified duration
	private IEnumerator NoteStay()
	{
		yield return new WaitForSecondsRealtime(noteStayTime);
		StartCoroutine(NoteFadeOff());

	}

	// Coroutine for fading off the notification
	private IEnumerator NoteFadeOff()
	{
		// Speed comes from the current alpha, so the fade-off always lasts noteFadeTime, whatever
		// alpha it starts from.
		float fadeSpeed = Mathf.Abs(noteCanvasGroup.alpha - 0f) / noteFadeTime;

		if (noteCanvasGroup != null)
		{
			while (!Mathf.Approximately(noteCanvasGroup.alpha, 0f))
			{
				noteCanvasGroup.alpha = Mathf.MoveTowards(noteCanvasGroup.alpha, 0f, fadeSpeed * Time.unscaledDeltaTime);

				yield return null;
			}
		}

		// The flag clears only after the fade-off finishes. The on, stay and off chain then shows
		// the next queued note.
		noteIsDisplaying = false;
		CheckQueue();
	}
	#endregion
}

/*
 * Plays one background music track at a time through a single AudioSource, fading through silence
 * whenever the requested clip changes. Init starts the default clip and subscribes to world-state
 * changes, while region, sub-region, menu and stop requests from elsewhere all funnel into
 * PlayMusic or StopMusic. Those two own the fade coroutines: each cancels whatever fade is running
 * before starting its own, so the latest request wins. requestedClip is the shared state that
 * turns repeated requests for the same clip into no-ops.
 */
using System.Collections;
using UnityEngine;

public class DelusionMusic : MonoSingleton<DelusionMusic>
{
	public bool restartMusic;
	bool inCombat;
	float maxVol = 1;
	/// <summary>
	/// Last clip asked for, not necessarily the one audible yet; PlayMusic compares against it to
	/// ignore repeats, and StopMusic clears it so the same clip can be requested again after a
	/// stop.
	/// </summary>
	AudioClip requestedClip;

	public AudioSource musicLayer;

	public AudioClip menuAmbience;

	public AudioClip hallowMusic;
	public AudioClip hallowTownMusic;
	public AudioClip endlessMusic;
	public AudioClip endlessTownMusic;
	public AudioClip clockworkMusic;
	public AudioClip clockworkTownMusic;

	public AudioClip charCreation;
	public AudioClip sadSong;
	public AudioClip battleMusic;

	#region INITIALIZATION
	public override void Init()
	{
		base.Init();
		PlayMusic(hallowMusic);
		MonoSingleton<DelusionManager>.Instance.OnWorldStateChange += MusicOnWorldStateChange;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (MonoSingleton<DelusionManager>.Instance != null)
		{
			MonoSingleton<DelusionManager>.Instance.OnWorldStateChange -= MusicOnWorldStateChange;
		}
	}
	void OnEnable()
	{
		// Polls the player's combat state every 2 seconds after a 2-second delay; OnDisable
		// cancels the polling.
		InvokeRepeating("CheckInCombat", 2, 2);
	}
	void OnDisable()
	{
		CancelInvoke();
	}
	#endregion

	#region STATE CHECKS
	public void ResetMusic()
	{
		PlayMusic(menuAmbience);
	}

	void CheckInCombat()
	{
		if (MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerInCombat())
		{
			inCombat = true;
		}
		else
		{
			inCombat = false;
		}
	}
	void MusicOnWorldStateChange()
	{
		CharWorldState worldState = MonoSingleton<DelusionManager>.Instance.GetWorldState();

		switch (worldState)
		{
			case CharWorldState.NewGame:
				// Play character creation music
				PlayMusic(charCreation);
				break;
			case CharWorldState.InqCell:

				// Play character creation music
				PlayMusic(charCreation);
				break;
			case CharWorldState.Tutorial:
				// Play Hallowshire music
				PlayMusic(hallowMusic);
				break;
		}
	}
	public void MainRegionMusic(DreadMasterRegions newMasterRegion)
	{
		switch (newMasterRegion)
		{
			case DreadMasterRegions.Hallowshire:
				PlayMusic(hallowMusic);
				break;
			case DreadMasterRegions.Endless:
				PlayMusic(endlessMusic);
				break;
			case DreadMasterRegions.Clockwork:
				PlayMusic(clockworkMusic);

				break;
			case DreadMasterRegions.Starting:
				PlayMusic(hallowMusic);
				break;
		}
	}

	public void SubRegionMusic(DreadSubRegions newSubRegion)
	{
		switch (newSubRegion)
		{
			case (DreadSubRegions.None):
				// Leaving a sub-region falls back to whatever track MainRegionMusic maps the
				// current master region to.
				MainRegionMusic(MonoSingleton<DelusionRegions>.Instance.currentMasterRegion);
				break;
			case (DreadSubRegions.HallowTown):
				PlayMusic(hallowTownMusic);
				break;
			case (DreadSubRegions.EndlessTown):
				PlayMusic(endlessTownMusic);
				break;
			case (DreadSubRegions.ClockworkTown):
				PlayMusic(clockworkTownMusic);
				break;

		}
	}
	#endregion
	#region MUSIC PLAYING

	public void PlayMusic(AudioClip newClip)
	{
		if (requestedClip == newClip)
			return;
		requestedClip = newClip;
		// Cancels any fade in progress, including a SwitchMusicTrack fade-down and the FadeInMusic
		// it may already have started, so two fades do not fight over the volume.
		StopAllCoroutines();

		if (musicLayer.isPlaying == false)
		{
			StartCoroutine(FadeInMusic(musicLayer, newClip));
			return;
		}

		StartCoroutine(SwitchMusicTrack(musicLayer, newClip));
	}
	public void StopMusic()
	{
		requestedClip = null;
		StopAllCoroutines();
		StartCoroutine(FadeDownMusic(musicLayer));
	}

	IEnumerator FadeInMusic(AudioSource source, AudioClip clip)
	{
		source.volume = 0;
		source.clip = clip;
		source.Play();

		float t = 0;
		// Volume climbs by the frame's delta time, so with maxVol at 1 the fade lasts about one
		// second; e.g. at 60 fps each frame adds roughly 0.017.
		while (t < maxVol)
		{
			t += Time.deltaTime;
			source.volume = t;
			yield return 0;
		}
	}
	IEnumerator SwitchMusicTrack(AudioSource source, AudioClip clip)
	{
		float t = maxVol;
		while (t > 0)
		{
			t -= Time.deltaTime;
			source.volume = t;
			yield return new WaitForSeconds(0);
		}

		source.volume = 0;
		// The new clip is only assigned once the old one has faded to silence, so the track change
		// is not an audible cut.
		StartCoroutine(FadeInMusic(source, clip));
	}

	IEnumerator FadeDownMusic(AudioSource source)
	{
		float t = maxVol;
		while (t > 0)
		{
			t -= Time.deltaTime;
			source.volume = t;
			yield return new WaitForSeconds(0);
		}

		source.volume = 0;
		// With restartMusic set, the source keeps playing silently instead of stopping.
		if (restartMusic == false)
			source.Stop();
	}
	#endregion
}

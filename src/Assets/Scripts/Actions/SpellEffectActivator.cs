using UnityEngine;

// The screen effects of the player's spells (DelusionPlayerSpell.spellEffects): each one is switched on
// for the spell's duration in seconds and switched off again when that time has passed.
public class SpellEffectActivator : MonoBehaviour
{
	[Header("Effects")]
	public GameObject speedStars;
	public GameObject spiral;
	public GameObject glyphs;
	public GameObject vignette;

	float speedStarsTimeLeft;
	float spiralTimeLeft;
	float glyphsTimeLeft;
	float vignetteTimeLeft;

	void Awake()
	{
		speedStars.SetActive(false);
		spiral.SetActive(false);
		glyphs.SetActive(false);
		vignette.SetActive(false);
	}

	void Update()
	{
		speedStarsTimeLeft = CountDownEffect(speedStars, speedStarsTimeLeft);
		spiralTimeLeft = CountDownEffect(spiral, spiralTimeLeft);
		glyphsTimeLeft = CountDownEffect(glyphs, glyphsTimeLeft);
		vignetteTimeLeft = CountDownEffect(vignette, vignetteTimeLeft);
	}

	// Speed spell: stars for the agility buff's duration.
	public void ActivateSpeedStars(float duration)
	{
		speedStars.SetActive(true);
		speedStarsTimeLeft = duration;
	}

	// Regen spell: spiral for the regen buff's duration.
	public void ActivateSpiral(int duration)
	{
		spiral.SetActive(true);
		spiralTimeLeft = duration;
	}

	// Dispel spell: glyphs for a moment.
	public void ActivateGlyphs(int duration)
	{
		glyphs.SetActive(true);
		glyphsTimeLeft = duration;
	}

	// Fade spell: vignette for the fade buff's duration.
	public void ActivateVignette(float duration)
	{
		vignette.SetActive(true);
		vignetteTimeLeft = duration;
	}

	float CountDownEffect(GameObject effect, float timeLeft)
	{
		if (!effect.activeSelf)
		{
			return 0;
		}

		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0)
		{
			effect.SetActive(false);
			return 0;
		}
		return timeLeft;
	}
}

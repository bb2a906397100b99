/*
 * Drives the first-person view models (weapons, spellbook, held items and spell effects) on behalf
 * of other player systems. Start hides every item, spell, weapon and spell effect, and callers
 * then turn pieces on through CalculateActiveWeapon, TriggerUseAnimation, the cast methods and
 * ToggleEffect. The active weapon is tracked as a type plus a rarity. ReturnParentAnimator, called
 * by each SetWeapon helper, caches that weapon's Animator in currentActiveAnimator, and each
 * Update feeds it the attackCharge, inactive and running bools, doing nothing until that cache is
 * set. Attack effects dispatch on the active type to hit colliders, particles and projectile
 * pools.
 */
using System.Collections;
using UnityEngine;

public class PlayerAnimations : MonoBehaviour
{
    // Active Weapon
    public ActiveWeaponType activeWeaponType = ActiveWeaponType.Sword;
    /// <summary>
    /// Set by CalculateActiveWeapon from the equipped item; it selects the blue sword particles and
    /// is passed to the arrow and bullet pools.
    /// </summary>
    public ItemRarity activeWeaponRarity;
    public enum ActiveWeaponType
    {
        Sword,
        Dagger,
        Greatsword,
        Bow
    }

    // Active Spell
    public ActiveSpellType activeSpellType = ActiveSpellType.Fireball;
    public enum ActiveSpellType
    {
        Fireball,
        Lightning
    }

    [Header("Item Camera")]
    public Camera itemCamera;

    [Header("Camera Shake")]
    public CameraShake camShakeScript;

    [Header("Equipment Gameobjects")]
    public GameObject compass;

    public GameObject scope;
    public GameObject map;

    [Header("Spell GameObjects")]
    public GameObject spellBook;

    /// <summary>
    /// Fetched from the spellbook in Start; the cast methods and CastingBoolFalse rely on it.
    /// </summary>
    private Animator spellAnims;
    public SpriteRenderer spellSprite;
    public MissilePool fireballPool;
    public MissilePool lightningPool;
    public ExplosionPool slowExplosionPool;

    [Header("Item GameObjects")]
    public GameObject potionHealth;

    public GameObject potionBottle;
    public GameObject potionBeer;

    [Header("Effect GameObjects")]
    public GameObject effectParent;

    public ParticleSystem[] spellCast;
    public ParticleSystem[] spellFire;
    public ParticleSystem[] speedStars;
    public ParticleSystem[] damageBlood;
    public GameObject spellVignette;
    public GameObject spellWall;
    public GameObject spellSpiral;
    public GameObject spellSpiralGlyphs;
    public GameObject spellWallGlyphs;

    [Header("Sword  GameObjects")]
    public PlayerWpn swordWeapon;

    public GameObject swordCLIP;
    public GameObject swordCwkCLIP;
    public ParticleSystem swordParticles;
    public ParticleSystem cwkDualBladeParticles;
    public ParticleSystem swordParticlesBlue;

    [Header("Bow  GameObjects")]
    public PlayerWpn bowWeapon;

    public GameObject bowCwkCLIP;
    public ParticleSystem bowCwkParticles;
    public ArrowPool arrowPool;

    public ArrowPool bulletPool;

    [Header("Dagger  GameObjects")]
    public PlayerWpn daggerWeapon;

    public GameObject daggerCLIP;
    public ParticleSystem daggerParticles;
    public ParticleSystem[] daggerCwkParticles;

    [Header("Greatsword  GameObjects")]
    public PlayerWpn gswordWeapon;

    public GameObject gswordCLIP;
    public ParticleSystem gswordParticles;
    public ParticleSystem[] gswordCwkParticles;

    // Weapon Charge Effect
    private float weaponLayerTimer;

    // Weapon Animator
    private Animator currentActiveAnimator;

    private void Start()
    {
        // The effect parent is switched on first so its children can later be shown one at a time;
        // the Disable calls below then hide each piece.
        effectParent.SetActive(true);

        spellAnims = spellBook.GetComponent<Animator>();
        if (spellAnims == null)
        {
            Debug.LogError("Can't find animator on spellbook.");
        }

        DisableAllItems();
        DisableAllSpells();
        DisableAllWeapons();
        DisableAllSpellEffects();
    }

    private void Update()
    {
        WeaponAttackCharge();
        WeaponMovement();
    }

    public bool ScreenShake(float time)
    {
        // A new shake starts only when the running one has 0.1 seconds or less left, so a longer
        // shake is neither cut short nor extended; the return value tells whether the request was
        // taken.
        if (camShakeScript.shakeDuration <= 0.1f)
        {
            camShakeScript.shakeDuration = time;
            return true;
        }

        return false;
    }

    public void EnableItemCamera(bool isActive)
    {
        // Adds or removes the ItemCamera layer bit: for layer 8 the bit is 1 << 8 = 256, OR sets
        // it and AND with its complement clears it, leaving other layers untouched and repeat
        // calls harmless.
        if (isActive == true)
            itemCamera.cullingMask |= 1 << LayerMask.NameToLayer("ItemCamera");
        else
            itemCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("ItemCamera"));
    }

    private void WeaponAttackCharge()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerActive() == false)
        {
            return;
        }

        if (currentActiveAnimator == null)
        {
            return;
        }

        // The charge pose holds only while attack is held and the weapon system reports a current
        // attack other than None.
        if (MonoSingleton<DelusionInput>.Instance.isPressingAttack && MonoSingleton<DelusionPlayerWeapons>.Instance.currentAttack != DelusionPlayerWeapons.AttackType.None)
        {
            currentActiveAnimator.SetBool("attackCharge", true);
        }
        else
        {
            currentActiveAnimator.SetBool("attackCharge", false);
        }
    }

    private void WeaponMovement()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerActive() == false)
        {
            return;
        }

        if (currentActiveAnimator == null)
        {
            return;
        }

        // The weapon animator is told it is inactive while a spell is being cast or an item is in
        // use.
        if (MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.CastingSpell || MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.UsingItem)
        {
            currentActiveAnimator.SetBool("inactive", true);
        }
        else
        {
            currentActiveAnimator.SetBool("inactive", false);
        }

        // Standing still and walking backwards both count as not running; every other move state
        // plays the running motion.
        if (MonoSingleton<DelusionPlayerActions>.Instance.moveState == DelusionPlayerActions.MoveState.still ||
            MonoSingleton<DelusionPlayerActions>.Instance.moveState == DelusionPlayerActions.MoveState.movingBackwards)
        {
            currentActiveAnimator.SetBool("running", false);
        }
        else
        {
            currentActiveAnimator.SetBool("running", true);
        }
    }

    // Use Animations.
    public void TriggerUseAnimation(GameObject gameObj, string triggerOverride)
    {
        // The object is activated before its Animator is read and triggered.
        gameObj.SetActive(true);

        Animator anim = gameObj.GetComponent<Animator>();
        if (anim == null)
        {
            Debug.LogWarning(gameObj.name + " has no animation.");
            return;
        }

        // A null override fires the default use trigger; any other string, including an empty one,
        // is used as the trigger name.
        if (triggerOverride == null)
        {
            anim.SetTrigger("use");
            return;
        }

        anim.SetTrigger(triggerOverride);
    }

    // sfx
    public void StartParticles(ParticleSystem[] particles)
    {
        if (particles == null)
        {
            return;
        }

        foreach (ParticleSystem ps in particles)
        {
            if (ps == null) continue;
            // Each system's object is activated first so Play takes effect; null entries are
            // skipped.
            ps.gameObject.SetActive(true);
            ps.Play();
        }
    }

    public void StopParticles(ParticleSystem[] particles)
    {
        if (particles == null)
        {
            return;
        }

        foreach (ParticleSystem ps in particles)
        {
            if (ps == null) continue;
            // Only the systems are stopped; their objects stay active.
            ps.Stop();
        }
    }

    public void ToggleEffect(GameObject effect, bool isActive)
    {
        Debug.Log("TOGGLE EFFECT: " + (effect != null ? effect.name : "null") + " isActive: " + isActive);
        if (effect != null)
        {
            effect.SetActive(isActive);
        }
    }

    // Spell Animation
    public void ChangeSpellSprite(string spriteName)
    {
        spellSprite.sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(spriteName);
    }

    public void DisableAllItems()
    {
        potionHealth.SetActive(false);
        potionBottle.SetActive(false);
        potionBeer.SetActive(false);
        compass.SetActive(false);
        scope.SetActive(false);
        map.SetActive(false);
    }

    public void DisableAllSpells()
    {
        spellBook.SetActive(false);
    }

    public void DisableAllSpellEffects()
    {
        // The shared parent of the vignette is switched on while each spell effect under it is
        // switched off, so ToggleEffect can later show a single one.
        spellVignette.transform.parent.gameObject.SetActive(true);
        spellVignette.SetActive(false);
        spellWall.SetActive(false);
        spellSpiral.SetActive(false);
        spellSpiralGlyphs.SetActive(false);
        spellWallGlyphs.SetActive(false);
    }

    public void DisableAllWeapons()
    {
        // Sword and bow must be assigned; dagger and greatsword are optional and skipped when
        // missing.
        swordWeapon.DisableAllWeapons();
        swordWeapon.gameObject.SetActive(false);
        bowWeapon.DisableAllWeapons();
        bowWeapon.gameObject.SetActive(false);
        if (daggerWeapon != null)
        {
            daggerWeapon.DisableAllWeapons();
        }
        if (daggerWeapon != null)
        {
            daggerWeapon.gameObject.SetActive(false);
        }
        if (gswordWeapon != null)
        {
            gswordWeapon.DisableAllWeapons();
        }
        if (gswordWeapon != null)
        {
            gswordWeapon.gameObject.SetActive(false);
        }
    }

    // Attack animations
    public void StartCastAnim()
    {
        spellBook.SetActive(true);
        // Play with normalized time 0 restarts the open state from its beginning on layer 0, even
        // if the book was already open.
        spellAnims.Play("open", 0, 0.0f);
        spellAnims.SetBool("casting", true);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.pageTurn);
        StartParticles(spellCast);
        MonoSingleton<DelusionAudio>.Instance.SpellCasting(true);
    }

    public void CancelCastAnim()
    {
        spellBook.SetActive(true);
        spellAnims.SetBool("casting", false);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.pageBack);
        StopParticles(spellCast);
        MonoSingleton<DelusionAudio>.Instance.SpellCasting(false);
    }

    public void CastFireAnim()
    {
        spellBook.SetActive(true);
        // casting is cleared 0.1 seconds after the cast trigger is set, so for that short span
        // both are set together.
        StartCoroutine(CastingBoolFalse());
        spellAnims.SetTrigger("cast");
        StartParticles(spellFire);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.spellTeleport);
        StopParticles(spellCast);
        MonoSingleton<DelusionAudio>.Instance.SpellCasting(false);
    }

    public void FireSpellMissile(ActiveSpellType activeSpell, int missileDamage, int explosionDamage, int burnTimer, int poisonTimer)
    {
        // Each spell type fires from its own pool with the given damage and status timers.
        switch (activeSpell)
        {
            case ActiveSpellType.Fireball:

                fireballPool.SelectNextMissile(missileDamage, explosionDamage, burnTimer, poisonTimer);
                break;
            case ActiveSpellType.Lightning:
                lightningPool.SelectNextMissile(missileDamage, explosionDamage, burnTimer, poisonTimer);
                break;
        };
    }

    public void FireSlowExplosion(int explosionDamage, float slowAmount)
    {
        slowExplosionPool.SelectNextExplosion(explosionDamage, slowAmount);
    }


    IEnumerator CastingBoolFalse()
    {
        yield return new WaitForSeconds(0.1f);
        spellAnims.SetBool("casting", false);
    }

    // Weapon Animations
    private void TriggerWeaponDamage(GameObject weaponClip, int damage)
    {
        // Every clip object passed here must carry a WeaponCollider.
        WeaponCollider col = weaponClip.GetComponent<WeaponCollider>();

        weaponClip.SetActive(true);
        col.damage = damage;
        // Clearing the hit list lets the new swing damage targets that were struck by the previous
        // one.
        col.ClearHitList();
    }

    public void EnableWeaponEffects(int damage)
    {
        switch (activeWeaponType)
        {
            case ActiveWeaponType.Sword:
                TriggerWeaponDamage(swordCLIP, damage);
                // Void and Shroomweave swords use the blue particle trail instead of the normal
                // one.
                if (activeWeaponRarity == ItemRarity.Void || activeWeaponRarity == ItemRarity.Shroomweave)
                {
                    swordParticlesBlue.Play();
                }
                else
                {
                    swordParticles.Play();
                }
                break;
            case ActiveWeaponType.Dagger:
                TriggerWeaponDamage(daggerCLIP, damage);
                daggerParticles.Play();
                break;
            case ActiveWeaponType.Greatsword:
                TriggerWeaponDamage(gswordCLIP, damage);
                gswordParticles.Play();
                break;
            case ActiveWeaponType.Bow:
                // The bow has no hit clip; instead it fires the next arrow from its pool, carrying
                // rarity and damage.
                arrowPool.SelectNextArrow(activeWeaponRarity, damage);
                break;
        }
    }

    public void EnableClockworkTransformEffects(int damage)
    {
        // The clockwork form swaps attack kinds: sword and bow use hit clips, while dagger and
        // greatsword fire from the shared bullet pool.
        switch (activeWeaponType)
        {
            case ActiveWeaponType.Sword:
                TriggerWeaponDamage(swordCwkCLIP, damage);
                swordParticles.Play();
                cwkDualBladeParticles.Play();
                break;
            case ActiveWeaponType.Dagger:
                bulletPool.SelectNextArrow(activeWeaponRarity, damage);
                foreach (ParticleSystem p in daggerCwkParticles)
                {
                    p.Play();
                }
                break;
            case ActiveWeaponType.Greatsword:
                bulletPool.SelectNextArrow(activeWeaponRarity, damage);
                foreach (ParticleSystem p in gswordCwkParticles)
                {
                    p.Play();
                }
                break;
            case ActiveWeaponType.Bow:
                TriggerWeaponDamage(bowCwkCLIP, damage);
                bowCwkParticles.Play();
                break;
        }
    }

    public void DisableAllWeaponClips()
    {
        // Turns off every hit collider whatever the active weapon is; all five clips must be
        // assigned.
        swordCLIP.SetActive(false);
        swordCwkCLIP.SetActive(false);
        daggerCLIP.SetActive(false);
        gswordCLIP.SetActive(false);
        bowCwkCLIP.SetActive(false);
    }

    // Weapon Animation
    public Animator ReturnParentAnimator()
    {
        // Refreshing the cache here keeps the animator driven by Update in step with the active
        // weapon type.
        switch (activeWeaponType)
        {
            case (ActiveWeaponType.Sword):
                currentActiveAnimator = swordWeapon.gameObject.GetComponent<Animator>();
                break;
            case (ActiveWeaponType.Dagger):
                currentActiveAnimator = daggerWeapon.gameObject.GetComponent<Animator>();
                break;
            case (ActiveWeaponType.Greatsword):
                currentActiveAnimator = gswordWeapon.gameObject.GetComponent<Animator>();
                break;
            case (ActiveWeaponType.Bow):
                currentActiveAnimator = bowWeapon.gameObject.GetComponent<Animator>();
                break;
        }

        // A missing Animator on the weapon object leaves the cache null, which also stops the
        // per-frame updates.
        if (currentActiveAnimator == null)
        {
            Debug.LogWarning("No animation.");
        }

        return currentActiveAnimator;
    }

    public void SetWeaponBool(string boolName, bool isTrue)
    {
        Animator parentAnimator = ReturnParentAnimator();
        if (parentAnimator == null)
        {
            return;
        }
        parentAnimator.SetBool(boolName, isTrue);
    }

    public void SetWeaponTrigger(string triggerName)
    {
        Animator parentAnimator = ReturnParentAnimator();
        if (parentAnimator == null)
        {
            return;
        }
        parentAnimator.SetTrigger(triggerName);
    }

    public void SetWeaponAnimation(string animName)
    {
        Animator parentAnimator = ReturnParentAnimator();
        if (parentAnimator == null)
        {
            return;
        }
        parentAnimator.Play(animName, 0, 0);
    }

    public void SetWeaponLayer(int layerNum, float value)
    {
        Animator parentAnimator = ReturnParentAnimator();
        if (parentAnimator == null)
        {
            return;
        }
        parentAnimator.SetLayerWeight(layerNum, value);
    }

    public string GetWeaponAnimationClipName()
    {
        Animator parentAnimator = ReturnParentAnimator();
        if (parentAnimator == null)
        {
            return null;
        }
        int layerIndex = 0;
        // Reads the first clip on layer 0, so at least one clip must be playing there.
        AnimatorClipInfo[] clips = parentAnimator.GetCurrentAnimatorClipInfo(layerIndex);
        return clips[0].clip.name;
    }

    public void CalculateActiveWeapon(ItemInstance equippedWeapon)
    {
        if (equippedWeapon == null)
        {
            Debug.LogError("Calculating weapon but ItemInstance is null");
            return;
        }

        string wpnID = equippedWeapon.item.itemID;
        // Rarity is stored before the ID is checked, so it changes even when the ID is
        // unrecognised.
        activeWeaponRarity = equippedWeapon.rarity;

        // IDs are matched exactly and case-sensitively; only the matched weapon is switched on and
        // becomes the active type, while an unknown ID leaves the type unchanged and logs an
        // error.
        if (wpnID == "sword")
        {
            swordWeapon.ToggleWeaponParent(true);
            swordWeapon.EnableWeapon(activeWeaponRarity);
            activeWeaponType = ActiveWeaponType.Sword;
            return;
        }
        else if (wpnID == "dagger")
        {
            daggerWeapon.ToggleWeaponParent(true);
            daggerWeapon.EnableWeapon(activeWeaponRarity);
            activeWeaponType = ActiveWeaponType.Dagger;
            return;
        }
        else if (wpnID == "greatsword")
        {
            gswordWeapon.ToggleWeaponParent(true);
            gswordWeapon.EnableWeapon(activeWeaponRarity);
            activeWeaponType = ActiveWeaponType.Greatsword;
            return;
        }
        else if (wpnID == "bow")
        {
            bowWeapon.ToggleWeaponParent(true);
            bowWeapon.EnableWeapon(activeWeaponRarity);
            activeWeaponType = ActiveWeaponType.Bow;
            return;
        }

        Debug.LogError("Calculating weapon but " + wpnID + " is wrong itemID for this weapon.");
    }
}

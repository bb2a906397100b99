// The player of the main and debug scenes, as the scene's prefab holds it: "DreadPlayer" (controller, movement,
// animations, footsteps, hurtbox, region probe) with its camera rig ("CameraShake" → "PlayerCamera": look, use
// raycast, the items and spell book in view) and its weapons, weapon colliders and ammo pools. Each animated
// object carries PlayerAnimationEvents beside its Animator, where its clips' events arrive (Host.ClipEvents).
using UnityEngine;

public static class ScenePlayer
{
    /// <summary>The ground texture that has its own footsteps (a world builder lays it), and those footsteps.</summary>
    public static Texture2D StoneTexture;
    public static AudioClip StoneStep, DefaultStep;

    public static GameObject Build()
    {
        var player = new GameObject("DreadPlayer") { tag = "Player" };
        player.AddComponent<CharacterController>();
        var move = player.AddComponent<PlayerMove>();
        var anims = player.AddComponent<PlayerAnimations>();
        Footsteps(player.AddComponent<PlayerFootsteps>());
        var probe = Child("RegionProbe", player, Vector3.zero);
        probe.tag = "RegionTrigger";
        probe.AddComponent<SphereCollider>().isTrigger = true;
        var hurtbox = Child("PlayerHurtbox", player, Vector3.zero);
        hurtbox.tag = "PlayerDamage";
        hurtbox.AddComponent<CapsuleCollider>().isTrigger = true;

        var rig = Child("CameraShake", player, Vector3.zero);
        anims.camShakeScript = rig.AddComponent<CameraShake>();
        anims.camShakeScript.camTransform = rig.transform;
        var camera = Child("PlayerCamera", rig, new Vector3(0, 1.6f, 0));
        camera.AddComponent<Camera>();
        var look = move.playerLook = camera.AddComponent<PlayerLook>();
        look.playerBody = player.transform;
        look.defaultPos = Child("DefaultPos", rig, new Vector3(0, 1.6f, 0)).transform;
        look.crouchPos = Child("CrouchPos", rig, new Vector3(0, 0.8f, 0)).transform;
        camera.AddComponent<PlayerRaycast>();

        anims.compass = Animated("Compass", camera, "equipment");
        anims.scope = Animated("Scope", camera, "equipment");
        anims.map = Animated("Map", camera, "equipment");
        anims.potionHealth = Animated("PotionHealth", camera, "potion");
        anims.potionBottle = Animated("PotionBottle", camera, "potion");
        anims.potionBeer = Animated("PotionBeer", camera, "potion");
        anims.spellBook = Animated("SpellBook", camera, "closed");

        anims.swordWeapon = Weapon("Sword", camera);
        anims.daggerWeapon = Weapon("Dagger", camera);
        anims.gswordWeapon = Weapon("Greatsword", camera);
        anims.bowWeapon = Weapon("Bow", camera);
        anims.swordCLIP = Clip("SwordClip", player);
        anims.swordCwkCLIP = Clip("SwordCwkClip", player);
        anims.daggerCLIP = Clip("DaggerClip", player);
        anims.gswordCLIP = Clip("GreatswordClip", player);
        anims.bowCwkCLIP = Clip("BowCwkClip", player);

        anims.arrowPool = Arrows("ArrowPool", player);
        anims.bulletPool = Arrows("BulletPool", player);
        anims.fireballPool = Missiles("FireballPool", player);
        anims.lightningPool = Missiles("LightningPool", player);
        var slow = anims.slowExplosionPool = Child("SlowExplosionPool", player, Vector3.zero).AddComponent<ExplosionPool>();
        slow.defaultPosition = Child("SlowExplosionPoint", player, new Vector3(0, 0, 2)).transform;
        slow.explosionPool = new[] { SlowExplosion(slow.gameObject) };
        return player;
    }

    static GameObject Child(string name, GameObject parent, Vector3 localPosition)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>An object whose Animator starts in that state and whose clips' events PlayerAnimationEvents hands on.</summary>
    static GameObject Animated(string name, GameObject parent, string state)
    {
        var go = Child(name, parent, new Vector3(0.3f, -0.3f, 0.6f));
        go.AddComponent<Animator>().Play(state);
        go.AddComponent<PlayerAnimationEvents>();
        return go;
    }

    /// <summary>A weapon in view: its own parent object and a model per rarity (the bow's second one is its nocked arrow).</summary>
    static PlayerWpn Weapon(string name, GameObject parent)
    {
        var go = Animated(name, parent, "away");
        var wpn = go.AddComponent<PlayerWpn>();
        wpn.weaponParent = new[] { go };
        GameObject[] Models(string rarity) => new[] { Child(name + rarity, go, Vector3.zero), Child(name + rarity + "Arrow", go, Vector3.zero) };
        wpn.rusty = Models("Rusty"); wpn.steel = Models("Steel"); wpn.fine = Models("Fine");
        wpn.clockwork = Models("Clockwork"); wpn.voidsteel = Models("Void"); wpn.shroom = Models("Shroom");
        return wpn;
    }

    /// <summary>A weapon's damage volume in front of the player, switched on by the swing's animation event.</summary>
    static GameObject Clip(string name, GameObject player)
    {
        var go = Child(name, player, new Vector3(0, 0, 1.2f));
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1.5f);
        go.AddComponent<WeaponCollider>().weaponOwner = WeaponColliderBase.WeaponOwner.Player;
        go.SetActive(false);
        return go;
    }

    static ArrowPool Arrows(string name, GameObject player)
    {
        var pool = Child(name, player, Vector3.zero).AddComponent<ArrowPool>();
        pool.defaultPosition = Child(name + "Point", pool.gameObject, new Vector3(0.2f, 0, 0.8f)).transform;
        pool.arrowPool = new Arrow[3];
        for (int i = 0; i < pool.arrowPool.Length; i++)
        {
            pool.arrowPool[i] = Arrow(Child(name + "Arrow" + i, pool.gameObject, Vector3.zero));
        }
        return pool;
    }

    /// <summary>An arrow as its prefab is: rigidbody, trigger box and the collider that hits with it.</summary>
    public static Arrow Arrow(GameObject go)
    {
        var arrow = go.AddComponent<Arrow>();
        arrow.thisRigidBody = go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.6f);
        arrow.arrowCollider = go.AddComponent<ArrowCollider>();
        arrow.arrowCollider.arrow = arrow;
        return arrow;
    }

    static MissilePool Missiles(string name, GameObject player)
    {
        var pool = Child(name, player, Vector3.zero).AddComponent<MissilePool>();
        pool.defaultPosition = Child(name + "Point", pool.gameObject, new Vector3(0, 0, 0.8f)).transform;
        pool.missilePool = new MagicMissile[3];
        for (int i = 0; i < pool.missilePool.Length; i++)
        {
            pool.missilePool[i] = Missile(Child(name + "Missile" + i, pool.gameObject, Vector3.zero));
        }
        return pool;
    }

    /// <summary>A magic missile as its prefab is: weightless rigidbody, trigger sphere, its collider (which ends its flight) and its explosion.</summary>
    public static MagicMissile Missile(GameObject go)
    {
        var missile = go.AddComponent<MagicMissile>();
        missile.thisRigidBody = go.AddComponent<Rigidbody>();
        missile.thisRigidBody.useGravity = false;
        go.AddComponent<SphereCollider>().isTrigger = true;
        missile.missileCollider = go.AddComponent<ArrowCollider>();
        missile.missileCollider.magicMissile = missile;
        missile.missileCollider.disableTimer = missile.selfDestructTime;   // its collider switches the missile off: it flies for its self-destruct time
        missile.explosionAnim = go.AddComponent<Animator>();
        missile.explosionCollider = ExplosionVolume(go);
        return missile;
    }

    static Explosion SlowExplosion(GameObject pool)
    {
        var go = Child("SlowExplosion", pool, Vector3.zero);
        var explosion = go.AddComponent<Explosion>();
        explosion.explosionAnim = go.AddComponent<Animator>();
        explosion.explosionCollider = ExplosionVolume(go);
        return explosion;
    }

    static WeaponCollider ExplosionVolume(GameObject parent)
    {
        var go = Child("ExplosionVolume", parent, Vector3.zero);
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        var volume = go.AddComponent<WeaponCollider>();
        volume.weaponOwner = WeaponColliderBase.WeaponOwner.Explosion;
        go.SetActive(false);
        return volume;
    }

    /// <summary>Footstep sounds: the default set, and the stone set for ground with the stone texture.</summary>
    static void Footsteps(PlayerFootsteps footsteps)
    {
        StoneTexture = new Texture2D { name = "stone" };
        StoneStep = new AudioClip { name = "stepStone" };
        DefaultStep = new AudioClip { name = "stepDefault" };
        footsteps.defaultFootsteps = ScriptableObject.CreateInstance<FootstepTextures>();
        footsteps.defaultFootsteps.footsteps = new[] { DefaultStep };
        var stone = ScriptableObject.CreateInstance<FootstepTextures>();
        stone.footsteps = new[] { StoneStep };
        stone.textures = new[] { StoneTexture };
        footsteps.footTexs = new[] { stone };
    }
}

// HOST-SIDE API of the engine stand-in (not Unity's API; Unity can't be had here): what the example program and the
// tests use to drive frames, build scenes, reset the engine between tests and plug in logs and resources.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandInHost
    {
        /// <summary>Seconds of unscaled time one Frame() advances.</summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>Where Debug.Log and friends go (and logged exceptions, prefixed "Exception: ").</summary>
        public static Action<string> Log = Console.WriteLine;

        /// <summary>Builds a scene's objects by name (called inside a scene build, when the scene is loaded).</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Scene names in build order: their index is Scene.buildIndex.</summary>
        public static readonly List<string> BuildScenes = new List<string>();

        /// <summary>The folder Resources.Load reads text assets from (default: "Resources" beside the program).</summary>
        public static string ResourcesRoot = DefaultResourcesRoot;
        static string DefaultResourcesRoot => System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>CharacterController.isGrounded when its bottom is at or below this height (it can't sink lower).</summary>
        public static float GroundHeight;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        /// <summary>Runs one frame of 1/60 s unscaled time: Destroys asked for between frames, Start of new behaviours, the
        /// fixed steps now due (FixedUpdate, then Rigidbodies and trigger/collision messages), Start again, Update,
        /// NavMeshAgents, due coroutines, due Invokes, LateUpdate, then this frame's Destroys and the scene loads asked
        /// for before this frame.</summary>
        public static void Frame() => Engine.Frame(FrameTime);

        /// <summary>Until EndSceneBuild, new and activated behaviours are not yet awoken; EndSceneBuild then calls every
        /// Awake, then every OnEnable (Start follows in the next frame).</summary>
        public static void BeginSceneBuild() => Engine.suspended++;
        public static void EndSceneBuild() { if (Engine.suspended > 0 && --Engine.suspended == 0) Engine.Sweep(); }

        /// <summary>A GameObject outside the scene, as a prefab asset: no life cycle, not found by Find; Instantiate it.</summary>
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            Engine.MakeAsset(go);
            return go;
        }

        /// <summary>Enters (sets the Animator's current state on that layer) or exits a state: calls OnStateEnter/OnStateExit
        /// of the StateMachineBehaviours added with AddStateBehaviour.</summary>
        public static void AnimatorStateEnter(Animator animator, string state, int layer = 0) => animator.StateEvent(state, layer, true);
        public static void AnimatorStateExit(Animator animator, string state, int layer = 0) => animator.StateEvent(state, layer, false);

        /// <summary>Called after every Animator parameter or trigger the game sets (animator, parameter name): lets the host
        /// move states the way the controller's transitions would.</summary>
        public static Action<Animator, string> AnimatorParameterSet;

        /// <summary>Adds a StateMachineBehaviour to an Animator's controller, on one state or (null) on all of them
        /// (AnimatorStateEnter/Exit call it).</summary>
        public static void AddStateBehaviour(Animator animator, StateMachineBehaviour behaviour, string state = null) => animator.stateBehaviours.Add((state, behaviour));

        /// <summary>Every AudioSource.Play/PlayDelayed/PlayOneShot (source, clip).</summary>
        public static Action<AudioSource, AudioClip> AudioPlayed;

        /// <summary>Application.persistentDataPath (PlayerPrefs are re-read from the new folder).</summary>
        public static string PersistentDataPath { get => Application.persistentDataPath; set => Application.SetDataPath(value); }

        /// <summary>Reseeds UnityEngine.Random.</summary>
        public static void Seed(int seed) => Random.rng = new System.Random(seed);

        /// <summary>Destroys every object (DontDestroyOnLoad ones too) and clears the stand-in's static state: time, scenes,
        /// physics contacts, PlayerPrefs cache, screen/cursor/render settings, Random. The host's hooks and settings
        /// (Log, SceneBuilder, BuildScenes, ResourcesRoot, GroundHeight, persistentDataPath) are kept.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Physics.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reset();
            Time.Reset();
            Application.Reset();
            QuitRequested = false;
            Random.rng = new System.Random();
        }
    }
}

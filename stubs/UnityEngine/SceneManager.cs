// Stand-in for UnityEngine.SceneManagement (Unity can't be had here): a scene is the set of root objects created while
// it was built by StandInHost.SceneBuilder. Loads complete at the end of the next frame (LoadScene outside a frame at
// once): single mode destroys every object not kept with DontDestroyOnLoad; the new scene's objects are all awoken
// and enabled before the AsyncOperation completes, and Start follows in the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes are kept as Info records found by integer handle, and the Scene struct holds only
    /// that handle, so a Scene whose handle is unknown or unloaded gives a null name, build index
    /// -1 and isLoaded false. Requested loads and unloads wait as Pending entries stamped with the
    /// frame they were asked in.
    /// </summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int handle;
        internal Scene(int handle) { this.handle = handle; }
        internal SceneManager.Info info => SceneManager.Find(handle);
        public string name => info?.name;
        public int buildIndex => info?.buildIndex ?? -1;
        public bool isLoaded => info != null && info.loaded;
    }

    public static class SceneManager
    {
        internal sealed class Info { internal int handle; internal string name; internal int buildIndex; internal bool loaded; }
        sealed class Pending { internal AsyncOperation op; internal string name; internal LoadSceneMode mode; internal int unload = -1; internal int frame; }

        static readonly List<Info> scenes = new List<Info>();
        static readonly List<Pending> pending = new List<Pending>();
        static readonly Info dontDestroy = new Info { handle = -1, name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
        static int nextHandle = 1, active, building;

        static SceneManager() => Reset();

        internal static Scene DontDestroyScene => new Scene(-1);
        internal static Scene SceneForNewObjects => new Scene(building != 0 ? building : active);
        internal static Info Find(int handle) => handle == -1 ? dontDestroy : scenes.FirstOrDefault(s => s.handle == handle);

        internal static void Reset()
        {
            scenes.Clear(); pending.Clear(); building = 0;
            scenes.Add(new Info { handle = nextHandle, name = "Untitled", buildIndex = -1, loaded = true });
            active = nextHandle++;
        }

        public static int sceneCount => scenes.Count;
        public static Scene GetActiveScene() => new Scene(active);
        public static Scene GetSceneAt(int index) => new Scene(scenes[index].handle);
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.name == name)?.handle ?? 0);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.handle == -1) return false;
            active = scene.handle;
            return true;
        }

        /// <summary>Loads at once when called outside a frame, else at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            var p = Request(sceneName, LoadSceneMode.Single);
            if (p != null && !Engine.inFrame) { pending.Remove(p); Load(p); }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Request(sceneName, mode)?.op;

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            var s = scenes.FirstOrDefault(x => x.buildIndex == sceneBuildIndex && x.loaded);
            if (s == null) { Debug.LogError($"Scene with build index {sceneBuildIndex} is not loaded"); return null; }
            if (scenes.Count == 1) { Debug.LogError("Unloading the last loaded scene is not supported"); return null; }
            var p = new Pending { op = new AsyncOperation(), unload = s.handle, frame = Time.frameCount };
            pending.Add(p);
            return p.op;
        }

        static Pending Request(string name, LoadSceneMode mode)
        {
            // Unity refuses any scene missing from the build settings; here, once a SceneBuilder
            // is set, every name is accepted, and one that is not in BuildScenes gets build index
            // -1.
            if (!StandInHost.BuildScenes.Contains(name) && StandInHost.SceneBuilder == null)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var p = new Pending { op = new AsyncOperation(), name = name, mode = mode, frame = Time.frameCount };
            pending.Add(p);
            return p;
        }

        /// <summary>End of frame: runs the loads and unloads asked for before this frame.</summary>
        internal static void ProcessPending()
        {
            foreach (var p in pending.Where(x => x.frame < Time.frameCount).ToList())
            {
                pending.Remove(p);
                if (p.unload >= 0) Unload(p); else Load(p);
            }
        }

        static void Unload(Pending p)
        {
            var s = Find(p.unload);
            if (s != null)
            {
                Engine.DestroyScene(g => g.scene.handle == s.handle);
                scenes.Remove(s);
                if (active == s.handle) active = scenes.Count > 0 ? scenes[0].handle : 0;
            }
            p.op.Complete();
        }

        static void Load(Pending p)
        {
            if (p.mode == LoadSceneMode.Single)
            {
                Engine.ProcessDestroys();
                Engine.DestroyScene(g => g.scene.handle != -1);
                scenes.Clear();
            }
            var info = new Info { handle = nextHandle++, name = p.name, buildIndex = StandInHost.BuildScenes.IndexOf(p.name) };
            scenes.Add(info);
            if (p.mode == LoadSceneMode.Single) active = info.handle;
            int previous = building;
            building = info.handle;
            StandInHost.BeginSceneBuild();
            try { StandInHost.SceneBuilder?.Invoke(p.name); }
            catch (Exception e) { Engine.LogException(e); }
            info.loaded = true;
            StandInHost.EndSceneBuild();
            building = previous;
            p.op.Complete();
        }
    }
}

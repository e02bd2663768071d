// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built by functions that the player registers
// (RegisterScene); a load happens at the start of the next frame, an unload at once.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>The scene's builder, run in load mode: new objects go to the scene and get no message until
        /// the whole scene is built; then Awake and OnEnable go out in creation order.</summary>
        public static void RegisterScene(int index, Action build) { Engine.sceneBuilders[index] = build; }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.pendingLoads.Add((sceneBuildIndex, mode == LoadSceneMode.Single, op));
            return op;
        }

        /// <summary>Unloads every loaded scene, then builds this one, at the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

        /// <summary>Destroys the scene's objects now; false if it is not loaded.</summary>
        public static bool UnloadScene(int sceneBuildIndex)
        {
            var scene = Engine.loaded.Find(s => s.index == sceneBuildIndex);
            if (scene == null) return false;
            Engine.Unload(scene);
            return true;
        }
    }
}

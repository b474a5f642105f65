// Plain stand-in for the engine's scene loading, written from the callers in src/: scenes by build
// index, from the build list that the start sets, each made by the start's builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static List<(string name, Action build)> buildScenes = new List<(string name, Action build)>();
        static Scene activeScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => activeScene;

        // Every object not kept by DontDestroyOnLoad leaves, the scene's builder makes its objects
        public static void LoadScene(int sceneBuildIndex)
        {
            activeScene = new Scene { name = buildScenes[sceneBuildIndex].name, buildIndex = sceneBuildIndex };
            Engine.DestroyNow(o => !o.kept);
            buildScenes[sceneBuildIndex].build();
            sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
        }
    }
}

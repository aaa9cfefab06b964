// Stand-in for UnityEngine.SceneManagement: scenes are not written, a loaded scene starts empty.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single exists here; Unity's LoadSceneMode also has Additive, and every load in this
    /// stub replaces the active scene.
    /// </summary>
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }

        public string name => SceneManager.NameOf(handle);
        public int buildIndex => SceneManager.IndexOf(name);
        public bool IsValid() => handle != 0;
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = -1;
        internal static Scene s_Active = new Scene(1);
        static string s_ActiveName = "Setup";
        static int s_NextHandle = 2;
        static string s_Pending;                 // LoadScene: switch at the end of the frame
        static AsyncOperation s_PendingOp;       // LoadSceneAsync
        static bool s_OpLoaded;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // build order: Setup, Menu, then the stages (Stage_<n> at n + 1)
        internal static int IndexOf(string name)
        {
            if (name == "Setup") return 0;
            if (name == "Menu") return 1;
            if (name != null && name.StartsWith("Stage_") && int.TryParse(name.Substring(6), out int n)) return n + 1;
            return -1;
        }

        static string NameAt(int index) => index == 0 ? "Setup" : index == 1 ? "Menu" : "Stage_" + (index - 1);

        internal static string NameOf(int handle) =>
            handle == s_Active.handle ? s_ActiveName : handle == DontDestroyOnLoadHandle ? "DontDestroyOnLoad" : null;

        public static Scene GetActiveScene() => s_Active;

        public static Scene GetSceneByName(string name) => name == s_ActiveName ? s_Active : default;

        /// <summary>
        /// No scene content is loaded: Process only clears the old scene and starts an empty one,
        /// and an unknown name still switches, while Unity logs an error and loads nothing.
        /// </summary>
        public static void LoadScene(string sceneName) { s_Pending = sceneName; }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameAt(sceneBuildIndex));

        // loading takes one frame; with allowSceneActivation false it stays at 0.9 until allowed
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            s_Pending = sceneName;
            s_PendingOp = new AsyncOperation();
            s_OpLoaded = false;
            return s_PendingOp;
        }

        // end of frame: a pending scene switch
        internal static void Process()
        {
            if (s_Pending == null) return;
            if (s_PendingOp != null)
            {
                if (!s_OpLoaded) { s_OpLoaded = true; s_PendingOp.m_Progress = 0.9f; return; }
                if (!s_PendingOp.allowSceneActivation) return;
            }
            string name = s_Pending;
            var op = s_PendingOp;
            s_Pending = null;
            s_PendingOp = null;
            EngineLoop.DestroyScene(s_Active.handle);
            s_Active = new Scene(s_NextHandle++);
            s_ActiveName = name;
            if (op != null) { op.m_Progress = 1f; op.m_IsDone = true; }
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try { handler(s_Active, LoadSceneMode.Single); }
                catch (Exception ex) { Debug.LogException(ex); }   // Unity logs it and goes on
            }
        }

        internal static void Reset()
        {
            s_Active = new Scene(1);
            s_ActiveName = "Setup";
            s_NextHandle = 2;
            s_Pending = null;
            s_PendingOp = null;
            sceneLoaded = null;
        }
    }
}

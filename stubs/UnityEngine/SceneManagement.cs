// Stand-in for the Unity engine: scene loading, which asks the host to build the scene of that name.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the start of the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) { Host.ScheduleScene(sceneName); }
    }
}

// Stand-in for UnityEngine.SceneManagement (Unity engine): the active scene is the last level loaded through EngineHost.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string m_Name;
        readonly int m_BuildIndex;
        internal Scene(string name, int buildIndex) { m_Name = name; m_BuildIndex = buildIndex; }
        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_BuildIndex; } }
        public bool isLoaded { get { return m_Name != null && m_Name.Length > 0; } }
        public bool IsValid() { return isLoaded; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(Application.loadedLevelName, Application.loadedLevel); }
    }
}

// Stand-in for Unity's SceneManager: a scene load takes place at the end of the frame, via Engine.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
    }
}

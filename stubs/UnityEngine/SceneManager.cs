// Stand-in for the Unity engine's scene manager (UnityEngine.SceneManagement): the active scene's name, and loading a scene, which destroys every object of the current one.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "MainScene" };

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string name)
        {
            active = new Scene { name = name };
            foreach (GameObject gameObject in EngineHost.scene.ToArray())
            {
                if (gameObject.transform.parent is null)
                {
                    EngineHost.DestroyNow(gameObject);
                }
            }
        }
    }
}

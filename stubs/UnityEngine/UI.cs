// A plain stand-in for Unity UI, TextMeshPro and Unity's scene loading, not those rebuilt: only the members that the
// scripts, the example and the tests call.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color;
        public float fillAmount = 1;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Loads at once; Unity loads next frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
    }
}

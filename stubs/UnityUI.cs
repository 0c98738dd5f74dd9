/*
 * Stand-in for the Unity engine's UI components (UnityEngine.UI): the values they hold.
 */
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn, interactable = true;
    }
}

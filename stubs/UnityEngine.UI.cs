// Stand-in for the Unity engine's UI (UnityEngine.UI): the members that the scripts call.
namespace UnityEngine.UI;

public class Text : MonoBehaviour
{
    public string text = "";
}

public class Slider : MonoBehaviour
{
    public float value;
}

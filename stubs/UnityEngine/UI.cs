// Stand-in for the engine's UnityEngine.UI and UnityEngine.EventSystems namespaces: the scripts import them but use none of their types, so each holds one base type.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}

// Stand-in for the engine's Camera (UnityEngine): state and Camera.main.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in Object.FindObjectsOfType<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                // With no MainCamera tag this returns the first enabled camera, where Unity
                // returns null.
                return first;
            }
        }
    }
}

// Stand-in for the Thor sprite blaster effect (Thor.SpriteBlaster): a blast of sprite pieces, rendering being state only.
using UnityEngine;

namespace Thor
{
    public class SpriteBlaster : MonoBehaviour
    {
        static SpriteBlaster current;

        public static SpriteBlaster instance => current ? current : (current = new GameObject("SpriteBlaster").AddComponent<SpriteBlaster>());

        void Awake()
        {
            if (!current) current = this;
        }

        public void Blast(Sprite sprite, Matrix4x4 localToWorld)
        {
            Debug.Log("SpriteBlaster: blast " + (sprite ? sprite.name : "sprite") + " at " + localToWorld.MultiplyPoint3x4(Vector3.zero));
        }
    }
}

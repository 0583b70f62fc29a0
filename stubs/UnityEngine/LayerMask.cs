// Stand-in for the engine's LayerMask (UnityEngine) with the project's named layers.
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        /// <summary>
        /// Layer names are fixed here, while Unity reads them from the project's layer settings.
        /// </summary>
        static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; names[8] = "Ships"; names[9] = "Asteroids"; names[10] = "Border"; }
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        public static int NameToLayer(string name) => name == null ? -1 : System.Array.IndexOf(names, name);
        public static int GetMask(params string[] layers)
        {
            int m = 0;
            foreach (var n in layers) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}

// Stand-in for UnityEngine.LayerMask with the project's fixed layer table.

namespace UnityEngine
{
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        // Unity's built-in layers and the ones the game uses (SnakeStage is 9 and LineStage 13 in the code)
        static readonly string[] s_Layers = new string[32];
        static LayerMask()
        {
            s_Layers[0] = "Default"; s_Layers[1] = "TransparentFX"; s_Layers[2] = "Ignore Raycast";
            s_Layers[4] = "Water"; s_Layers[5] = "UI"; s_Layers[8] = "StageUI";
            s_Layers[9] = "SnakeStage"; s_Layers[13] = "LineStage";
        }

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => System.Array.IndexOf(s_Layers, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}

// Stand-in for Unity's LayerMask: real maths, only what the game calls.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly object s_lock = new object();
        private static readonly string[] s_names = CreateTable();

        private int m_Mask;

        private static string[] CreateTable()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        // Stand-in: an unknown name gets the first free slot from 8 to 31, then keeps it; -1 when full or empty.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_lock)
            {
                for (int i = 0; i < 32; i++)
                    if (s_names[i] == layerName) return i;
                for (int i = 8; i < 32; i++)
                {
                    if (s_names[i] == null)
                    {
                        s_names[i] = layerName;
                        return i;
                    }
                }
                return -1;
            }
        }
    }
}

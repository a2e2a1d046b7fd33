using System;
using UMA;

namespace Beldavik.Customization
{
    /// <summary>
    /// The body and face proportions of an avatar.
    /// </summary>
    [Serializable]
    public class AvatarDNA
    {
        public UMADnaHumanoid humanoidDNA = new UMADnaHumanoid();
    }
}

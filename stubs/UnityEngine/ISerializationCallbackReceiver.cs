// Stand-in for Unity's ISerializationCallbackReceiver: the callbacks Unity's serializer calls before it writes an
// object and after it reads one back. The stand-in has no serializer pass of its own, so nothing calls them here.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

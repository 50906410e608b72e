/*
 * Serializer plugin contract that converts objects to and from strings, each direction also having
 * an overload with an untyped settings object.
 */
using PlayFab.Internal;

namespace PlayFab
{
    public interface IPlayFabSerializerPlugin : IPlayFabPlugin
    {
        T DeserializeObject<T>(string serializedObject);
        T DeserializeObject<T>(string serializedObject, object extraSettings);
        string SerializeObject(object obj);
        string SerializeObject(object obj, object extraSettings);
    }
}

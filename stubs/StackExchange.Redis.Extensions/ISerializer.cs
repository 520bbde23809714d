// Stand-in for StackExchange.Redis.Extensions 1.x (Core): the serializer contract the cache client
// stores values with. Only the members the project's callers reach are here.
namespace StackExchange.Redis.Extensions.Core
{
    public interface ISerializer
    {
        byte[] Serialize(object item);

        T Deserialize<T>(byte[] serializedObject);
    }
}

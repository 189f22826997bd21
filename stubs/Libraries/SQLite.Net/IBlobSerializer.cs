// Stands in for SQLite.Net-PCL's SQLite.Net.IBlobSerializer (turns objects stored as blobs into
// bytes and back). The code only carries a serializer from a config to a connection.
using System;

namespace SQLite.Net
{
    public interface IBlobSerializer
    {
        byte[] Serialize<T>(T obj);

        object Deserialize(byte[] data, Type type);

        bool CanDeserialize(Type type);
    }
}

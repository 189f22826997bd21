// Stands in for SQLite.Net-PCL's contract resolver (creates the objects a query returns). The code
// only carries a resolver from a config to a connection string.
using System;

namespace SQLite.Net
{
    public interface IContractResolver
    {
        object CreateObject(Type type, object[] constructorArgs = null);
    }
}

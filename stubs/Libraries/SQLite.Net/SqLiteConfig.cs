// Stands in for the SqLiteConfig of the SQLite.Net-PCL connection-factory pattern: the settings one
// database is opened with (name, date storage, blob serializer, contract resolver, open flags).
using SQLite.Net.Interop;

namespace SQLite.Net
{
    public class SqLiteConfig
    {
        public SqLiteConfig(string databaseName, bool storeDateTimeAsTicks = true, IBlobSerializer blobSerializer = null, IContractResolver contractResolver = null, SQLiteOpenFlags openFlags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create)
        {
            DatabaseName = databaseName;
            StoreDateTimeAsTicks = storeDateTimeAsTicks;
            BlobSerializer = blobSerializer;
            ContractResolver = contractResolver;
            OpenFlags = openFlags;
        }

        public string DatabaseName { get; private set; }

        public bool StoreDateTimeAsTicks { get; private set; }

        public IBlobSerializer BlobSerializer { get; private set; }

        public IContractResolver ContractResolver { get; private set; }

        public SQLiteOpenFlags OpenFlags { get; private set; }
    }
}

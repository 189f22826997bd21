// Stands in for MvvmCross 6.4: MvvmCross.Base.IMvxTextSerializer (namespace MvvmCross.Base).
using System;

namespace MvvmCross.Base
{
    public interface IMvxTextSerializer
    {
        T DeserializeObject<T>(string inputText);

        string SerializeObject(object toSerialise);

        object DeserializeObject(Type type, string inputText);
    }
}

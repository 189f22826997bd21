/*
 * Collects field values per nested-collection key. The first value for a key creates its
 * FieldValueObject, and later values for that key are added to the same object under their field
 * order.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Operation.FormOperation
{
public class NestedCollections : Dictionary<string, FieldValueObject>
{
    public NestedCollections(ParsedFieldValue pfv, string value)
    {
        InsertFieldValue(pfv, value);
    }
    public void InsertFieldValue(ParsedFieldValue pfv, string value)
    {
        // Locking makes the key check and the Add one step, so two concurrent inserts for a new
        // key cannot both try to Add it, which would throw on the duplicate key.
        lock (this)
        {
            if (ContainsKey(pfv.NestedCollectionIndices))
            {
                this[pfv.NestedCollectionIndices].AddValue(pfv.FieldOrder, value);
            }
            else
            {
                Add(pfv.NestedCollectionIndices, new FieldValueObject(pfv.FieldOrder, value));
            }
        }
    }

}
}

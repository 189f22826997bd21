// Stands in for Firebase App Indexing (Xamarin.Firebase.AppIndexing): the on-device search index
// and its indexable items. Plain stand-in: the index is kept in memory only (nothing reaches the
// device's search), and every call hands back a task that has already succeeded.
using System;
using System.Collections.Generic;
using Android.Gms.Tasks;

namespace Firebase.AppIndexing
{
    /// <summary>An item for the on-device index.</summary>
    public interface IIndexable
    {
    }

    /// <summary>Builders of indexable items.</summary>
    public static class Indexables
    {
        public static Builders.DigitalDocumentBuilder DigitalDocumentBuilder ()
        {
            return new Builders.DigitalDocumentBuilder ("DigitalDocument");
        }

        public static Builders.DigitalDocumentBuilder NoteDigitalDocumentBuilder ()
        {
            return new Builders.DigitalDocumentBuilder ("NoteDigitalDocument");
        }
    }

    /// <summary>The app's on-device index.</summary>
    public sealed class FirebaseAppIndex : Java.Lang.Object
    {
        private static readonly FirebaseAppIndex s_instance = new FirebaseAppIndex ();

        private readonly Dictionary<string, IIndexable> _items = new Dictionary<string, IIndexable> ();

        private FirebaseAppIndex ()
        {
        }

        public static FirebaseAppIndex Instance => s_instance;

        public Task Update (params IIndexable[] indexables)
        {
            if (indexables == null)
                throw new ArgumentNullException (nameof (indexables));
            lock (_items) {
                foreach (IIndexable item in indexables) {
                    if (item is Builders.IndexableItem indexable && indexable.Url != null)
                        _items[indexable.Url] = item;
                }
            }
            return Task.FromResult (null);
        }

        public Task Remove (params string[] urls)
        {
            if (urls == null)
                throw new ArgumentNullException (nameof (urls));
            lock (_items) {
                foreach (string url in urls)
                    _items.Remove (url);
            }
            return Task.FromResult (null);
        }

        public Task RemoveAll ()
        {
            lock (_items)
                _items.Clear ();
            return Task.FromResult (null);
        }
    }
}

namespace Firebase.AppIndexing.Builders
{
    /// <summary>An item built by a builder: its type and properties.</summary>
    internal sealed class IndexableItem : IIndexable
    {
        public IndexableItem (string type, string url, IDictionary<string, string> properties)
        {
            Type = type;
            Url = url;
            Properties = new Dictionary<string, string> (properties);
        }

        public string Type { get; }

        public string Url { get; }

        public IReadOnlyDictionary<string, string> Properties { get; }
    }

    /// <summary>Builds a digital-document item.</summary>
    public class DigitalDocumentBuilder : Java.Lang.Object
    {
        private readonly string _type;
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string> ();
        private string _url;

        internal DigitalDocumentBuilder (string type)
        {
            _type = type;
        }

        public DigitalDocumentBuilder SetName (string name)
        {
            _properties["name"] = name;
            return this;
        }

        public DigitalDocumentBuilder SetText (string text)
        {
            _properties["text"] = text;
            return this;
        }

        public DigitalDocumentBuilder SetImage (string url)
        {
            _properties["image"] = url;
            return this;
        }

        public DigitalDocumentBuilder SetUrl (string url)
        {
            _url = url;
            return this;
        }

        public IIndexable Build ()
        {
            if (_url == null)
                throw new Java.Lang.IllegalStateException ("The item needs a URL.");
            return new IndexableItem (_type, _url, _properties);
        }
    }
}

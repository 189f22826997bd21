// Stands in for Mono.Android's Android.OS.Storage.StorageManager (storage volumes); 002 only imports
// the namespace. The device has its one shared storage volume.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS.Storage
{
    [Register ("android/os/storage/StorageManager", DoNotGenerateAcw = true)]
    public class StorageManager : Java.Lang.Object
    {
        internal StorageManager ()
        {
        }

        public IList<StorageVolume> StorageVolumes => new List<StorageVolume> { new StorageVolume () };
    }

    [Register ("android/os/storage/StorageVolume", DoNotGenerateAcw = true)]
    public sealed class StorageVolume : Java.Lang.Object
    {
        internal StorageVolume ()
        {
        }

        public bool IsPrimary => true;
        public bool IsRemovable => false;
        public bool IsEmulated => true;
        public string State => Environment.MediaMounted;
    }
}

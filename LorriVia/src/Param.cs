/*
 * Wraps a native parameter set as a string-keyed store: the public constructor asks native code
 * for a new set, each method passes UnsafePointer to a NativeMethods call, and ReleaseHandle
 * destroys the set when the handle is released. paramName is validated before each native call.
 */
using System;
using System.Text;

namespace LorriVia
{
    public sealed class Param : TalbeNixCommon.ParamHandle, TalbeNixCommon.IParam
    {
        public Param() : base(NativeMethods.CreateParams())
        {           
        }

        /// <summary>
        /// Wraps an existing native set; its release goes through the same ReleaseHandle as sets
        /// made by the public constructor.
        /// </summary>
        internal Param(IntPtr ptr) : base(ptr)
        {
        }

        public void Add(string paramName, string paramValue)
        {
            ValidationUtility.ThrowIfStringNullOrEmpty(paramName, "paramName");
            
            NativeMethods.ParamsAdd(this.UnsafePointer, paramName, paramValue);
        }

        public bool ContainsKey(string paramName)
        {
            ValidationUtility.ThrowIfStringNullOrEmpty(paramName, "paramName");
            
            bool retVal = NativeMethods.ParamsContains(this.UnsafePointer, paramName);

            return retVal;
        }

        /// <summary>
        /// Uses two native calls, a contains check then a get, so a missing key gives false and a
        /// null value without reading any bytes. Values are decoded as ASCII, so any byte above 127
        /// becomes a question mark.
        /// </summary>
        public bool TryGetValue(string paramName, out string paramValue)
        {
            ValidationUtility.ThrowIfStringNullOrEmpty(paramName, "paramName");
            
            // check if key exists...
            bool foundKey = NativeMethods.ParamsContains(this.UnsafePointer, paramName);
               
            if(!foundKey)
            {
                paramValue = null;
                return false;
            }                

            // get param value...
            using(var byteArray = new ByteArray(NativeMethods.ParamsGet(this.UnsafePointer, paramName)))
            {
                paramValue = Encoding.ASCII.GetString(byteArray.GetAllBytes());
                return true;  
            }
        }

        public void Remove(string paramName)
        {
            ValidationUtility.ThrowIfStringNullOrEmpty(paramName, "paramName");
            
            NativeMethods.ParamsRemove(this.UnsafePointer, paramName);
        }
        
        protected override void ReleaseHandle(IntPtr ptr)
        {
            NativeMethods.DestroyParams(ptr);
        }

    }
}

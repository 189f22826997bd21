using System;

namespace Obnevio.Mobile.Core.Model
{
    public static class ExceptionExtention
    {
        /// <summary>
        /// if given exception is an aggregate exception, get its inner most exception
        /// </summary>
        public static Exception GetInnerestException(this Exception exception)
        {
            var ex = exception;
            while (ex.InnerException != null)
                ex = ex.InnerException;
            return ex;
        }
    }
}

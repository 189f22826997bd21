using System;

namespace Obnevio.Mobile.Core.Network
{
    /// <summary>
    /// The outcome of SendAsync. SendAsync completes with HasError, so a bool converts to this
    /// type: false (no error) is Success.
    /// </summary>
    public struct HttpOperationResult : IEquatable<HttpOperationResult>
    {
        /// <summary>
        /// The call completed without an error.
        /// </summary>
        public static readonly HttpOperationResult Success = new HttpOperationResult(false);

        HttpOperationResult(bool hasError)
        {
            HasError = hasError;
        }

        public bool HasError { get; }

        public static implicit operator HttpOperationResult(bool hasError)
        {
            return new HttpOperationResult(hasError);
        }

        public static bool operator ==(HttpOperationResult left, HttpOperationResult right)
        {
            return left.HasError == right.HasError;
        }

        public static bool operator !=(HttpOperationResult left, HttpOperationResult right)
        {
            return left.HasError != right.HasError;
        }

        public bool Equals(HttpOperationResult other)
        {
            return HasError == other.HasError;
        }

        public override bool Equals(object obj)
        {
            return obj is HttpOperationResult && Equals((HttpOperationResult)obj);
        }

        public override int GetHashCode()
        {
            return HasError.GetHashCode();
        }

        public override string ToString()
        {
            return HasError ? "Error" : "Success";
        }
    }
}

using System;

namespace BradaRio.Exceptions
{
    /// <summary>
    /// Sign-in failed for a reason other than the user cancelling it.
    /// </summary>
    public class InvalidCredentialsException : Exception
    {
        public InvalidCredentialsException() { }

        public InvalidCredentialsException(string message) : base(message) { }

        public InvalidCredentialsException(Exception innerException) : base(innerException.Message, innerException) { }
    }
}

using System;

namespace BradaRio
{
    /// <summary>
    /// An action the demo cannot do; its message is shown to the user as a warning.
    /// </summary>
    public class DemoModeException : Exception
    {
        public DemoModeException(string message) : base(message) { }
    }
}

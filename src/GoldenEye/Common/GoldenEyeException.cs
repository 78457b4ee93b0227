namespace GoldenEye.Common
{
    using System;

    /// <summary>
    /// Thrown when a file cannot be loaded. The message is a user-facing text that callers such as
    /// SaveGoldenEyeXml display as is.
    /// </summary>
    public class GoldenEyeException : Exception
    {
        public GoldenEyeException(string message)
            : base(message)
        {
        }
    }
}

namespace GoldenEye.Common
{
    public static class Constants
    {
        /// <summary>
        /// Starts a property such as ${Context} in a TcxID or a search property.
        /// </summary>
        public const string PropertyStartMarker = "${";

        public const string UnmanagedWalkerIpcChannelService = "UnmanagedWalker";
    }
}

namespace GoldenEye.Unmanaged
{
    public enum CaptureMode
    {
        /// <summary>
        /// None stops a capture before any progress window opens.
        /// </summary>
        None,
        Managed,
        Unmanaged
    }
}

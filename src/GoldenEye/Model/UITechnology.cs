namespace GoldenEye.Model
{
    /// <summary>
    /// The UI Automation API a node was captured through; saved as its ProviderType.
    /// </summary>
    public enum UITechnology
    {
        MicrosoftUIAutomation11,
        MicrosoftUIAutomationAPI
    }
}

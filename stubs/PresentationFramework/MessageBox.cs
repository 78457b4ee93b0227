// Stand-in for WPF's MessageBox (PresentationFramework), which Mono lacks: writes the message to standard
// output and answers OK. Copied beside what runs under Mono, never compiled against.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxImage
    {
        None,
        Warning
    }

    public enum MessageBoxResult
    {
        None,
        OK
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Console.WriteLine("MessageBox {0}: {1}", caption, messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

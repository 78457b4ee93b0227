// Stand-in for the control types of Windows' UIAutomationTypes assembly, which Mono lacks: only what
// GoldenEye reads. Copied beside what runs under Mono, never compiled against.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("UIAutomationClient")]

namespace System.Windows.Automation
{
    public class AutomationIdentifier
    {
        internal AutomationIdentifier(string programmaticName)
        {
            this.ProgrammaticName = programmaticName;
        }

        public string ProgrammaticName { get; private set; }
    }

    public class ControlType : AutomationIdentifier
    {
        internal ControlType(string name)
            : base("ControlType." + name)
        {
        }
    }
}

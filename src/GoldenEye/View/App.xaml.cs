namespace GoldenEye.View
{
    using System;
    using System.Windows;

    using GoldenEye.Model;
    using GoldenEye.Unmanaged;

    using interop.UIAutomationCore;

    public partial class App : Application
    {
        /// <summary>
        /// CLSID of the Windows UI Automation COM object, CUIAutomation.
        /// </summary>
        private static readonly Guid CUIAutomationClsid = new Guid("ff48dba4-60ef-4201-aa87-54103eef594e");

        /// <summary>
        /// Serves the unmanaged walker over the Windows UI Automation COM object, then shows the main window.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var automation = (IUIAutomation)Activator.CreateInstance(Type.GetTypeFromCLSID(CUIAutomationClsid));
            UnmanagedWalker.RegisterIpcChannelService(automation);
            new MainWindow(new TreeDataModel(), automation).Show();
        }
    }
}

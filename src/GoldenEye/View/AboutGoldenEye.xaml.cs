/*
 * Code-behind for an about window that fills three labels with the running assembly's version, the
 * operating system version and the runtime version, closes when its button is clicked, and hands a
 * clicked hyperlink's target to Process.Start.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Diagnostics;
using MahApps.Metro.Controls;

namespace GoldenEye.View
{
    /// <summary>
    /// Interaction logic for AboutGoldenEye.xaml
    /// </summary>
    public partial class AboutGoldenEye : MetroWindow
    {
        public AboutGoldenEye()
        {
            InitializeComponent();
            var assyVer = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            AssemblyVersion.Content = assyVer.ToString();
            labelOsVer.Content      = Environment.OSVersion;
            labelDotNetVer.Content = Environment.Version;
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Hyperlink_Click(Object sender, RoutedEventArgs e)
        {
            var link = sender as Hyperlink;
            // Only a Hyperlink sender is acted on, and any other sender is ignored.
            if (link != null)
                Process.Start(link.NavigateUri.ToString());
        }


    }
}

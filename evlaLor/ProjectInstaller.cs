/*
 * Installs the program as a Windows service named evlaLor, running under the LocalSystem account,
 * with its display name and description set in InitializeComponent.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace evlaLor
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil find and run this class when the
    /// assembly is installed.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private System.ComponentModel.IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller evlaLorInstaller;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            serviceProcessInstaller1 = new ServiceProcessInstaller();
            evlaLorInstaller = new ServiceInstaller();
            serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            serviceProcessInstaller1.Password = null;
            serviceProcessInstaller1.Username = null;
            evlaLorInstaller.Description = "Selmeria SeRial Interface Control service";
            evlaLorInstaller.DisplayName = "evlaLor";
            evlaLorInstaller.ServiceName = "evlaLor";
            Installers.AddRange(new Installer[] { serviceProcessInstaller1, evlaLorInstaller });
        }
    }
}

/*
 * Installs the assembly by registering it for COM once the installer framework's own install step
 * has run, and unregisters it on uninstall. RunInstaller(true) lets install tools discover and run
 * the class.
 */
using System.Collections.Generic;
using ESRI.ArcGIS;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Configuration.Install;
using System.Collections;

namespace ERG2012
{
    [RunInstaller(true)]
    public class ERG2012Installer1 : Installer
    {
        private System.ComponentModel.IContainer components;

        public ERG2012Installer1()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            RegistrationServices regAsm = new System.Runtime.InteropServices.RegistrationServices();
            // SetCodeBase records the assembly's file path in the registry, so COM clients can
            // load it from where it is installed.
            regAsm.RegisterAssembly(GetType().Assembly, AssemblyRegistrationFlags.SetCodeBase);
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            RegistrationServices regAsm = new System.Runtime.InteropServices.RegistrationServices();
            // Removes the COM registry entries added during Install.
            regAsm.UnregisterAssembly(GetType().Assembly);
        }
    }
}

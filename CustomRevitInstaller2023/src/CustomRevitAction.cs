using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;
using Autodesk.RevitAddIns;

namespace CustomRevitInstaller2023
{
    [RunInstaller(true)]
    public partial class CustomRevitAction : Installer
    {
        #region Constructor

        public CustomRevitAction()
        {
            InitializeComponent();
        }

        #endregion

        #region Base Class Member Overrides

        public override void Install(IDictionary stateSaver)
        {
            try
            {
                // Call the base class
                base.Install(stateSaver);

                // Create the Revit AddInManifest
                RevitAddInManifest revitAddInManifest = new RevitAddInManifest();

                // Normal usage with only a single application
                FileInfo fi = new FileInfo(Context.Parameters["TARGETDIR"] + "\\Dlls\\" + addinDLL);
                // A fresh Guid is generated on every install, so reinstalling writes a manifest
                // with a different add-in id.
                RevitAddInApplication application = new RevitAddInApplication(applicationName, fi.FullName,
                    Guid.NewGuid(), "LanmeRex.QuaterexFlatRoofExternalApp", "DorraVel");

                // Add to manifest
                revitAddInManifest.AddInApplications.Add(application);

                // Save to disk
                string allUsersFolder = "";

                List<RevitProduct> installedProducts = RevitProductUtility
                    .GetAllInstalledRevitProducts();
                foreach (RevitProduct product in installedProducts)
                {
                    // No break, so if several installed products match the version, the last one
                    // listed supplies the folder.
                    if (product.Version == revitVersion)
                        allUsersFolder = product.AllUsersAddInFolder;
                }

                // Without an installed product of the version there is no add-in folder to write
                // to.
                if (string.IsNullOrEmpty(allUsersFolder))
                    throw new InstallException(string.Format("{0} is not installed.", revitVersion));
                fi = new FileInfo(allUsersFolder + "\\" + manifestName);
                revitAddInManifest.SaveAs(fi.FullName);
            }
            catch (Exception ex)
            {
                // The error is shown, then thrown on so that the setup fails instead of reporting
                // success without a manifest.
                System.Windows.Forms.MessageBox.Show(string.Format(
                    "Error performing installer tasks: {0}", ex.Message));
                throw;
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                string allUsersFolder = "";

                List<RevitProduct> installedProducts = RevitProductUtility
                    .GetAllInstalledRevitProducts();
                foreach (RevitProduct product in installedProducts)
                {
                    if (product.Version == revitVersion)
                        allUsersFolder = product.AllUsersAddInFolder;
                }

                // Uses the same folder lookup as Install, so the path matches the one written
                // there only while the same products are installed.
                string addinFullName = allUsersFolder + "\\" + manifestName;

                // Delete files if they exist
                if (File.Exists(addinFullName))
                    File.Delete(addinFullName);

                // Call base class
                base.Uninstall(savedState);
            }
            catch (Exception ex)
            {
                // The error is shown, then thrown on so that the setup does not report success
                // with the manifest left and base.Uninstall skipped.
                MessageBox.Show(string.Format(
                    "Error performing uninstaller task: {0}", ex.Message));
                throw;
            }
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}

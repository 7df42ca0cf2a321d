/*
 * Runs the installer's custom action against a temporary ProgramData folder and checks that
 * Install writes a Revit 2023 add-in manifest pointing at the dll under the target folder and that
 * Uninstall deletes it again.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Xml.Linq;
using CustomRevitInstaller2023;
using Xunit;

namespace LanmeRex.Tests
{
    public class SetupActionTests
    {
        [Fact]
        public void InstallWritesTheManifestForRevit2023AndUninstallDeletesIt()
        {
            // Redirecting ProgramData to a fresh random folder keeps the machine's own add-in
            // folders untouched; the 2023 Addins folder is created first so the manifest has
            // somewhere to go.
            var programData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var addinFolder = Directory.CreateDirectory(Path.Combine(programData, "Autodesk", "Revit", "Addins", "2023")).FullName;
            var targetDir = Path.Combine(programData, "lanmerex");
            var manifestPath = Path.Combine(addinFolder, "LanmeRex2023.addin");
            Environment.SetEnvironmentVariable("ProgramData", programData);
            try
            {
                // TARGETDIR is passed as an install-context parameter; the expected assembly path
                // below is built from it.
                var action = new CustomRevitAction { Context = new InstallContext(null, new[] { "TARGETDIR=" + targetDir }) };
                // The same state table is given to Install and to Uninstall.
                var state = new Hashtable();

                action.Install(state);

                var addIn = XDocument.Load(manifestPath).Root.Element("AddIn");
                Assert.Equal("Application", addIn.Attribute("Type").Value);
                Assert.Equal(Path.Combine(targetDir, "Dlls", "LanmeRex2023.dll"), addIn.Element("Assembly").Value);
                Assert.Equal("LanmeRex.QuaterexFlatRoofExternalApp", addIn.Element("FullClassName").Value);
                Assert.Equal("DorraVel", addIn.Element("VendorId").Value);

                action.Uninstall(state);

                Assert.False(File.Exists(manifestPath));
            }
            finally
            {
                // Runs even when an assertion fails, so the variable is cleared and the temporary
                // tree removed.
                Environment.SetEnvironmentVariable("ProgramData", null);
                Directory.Delete(programData, true);
            }
        }
    }
}

// Stand-in for Revit's RevitAddInUtility.dll, part of the Revit host, which is not served here.
// It holds only what the setup action calls: it writes add-in manifests and finds the installed
// Revit versions by their add-in folders (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.RevitAddIns
{
    public enum RevitVersion
    {
        Revit2023
    }

    public class RevitProduct
    {
        internal RevitProduct(RevitVersion version, string allUsersAddInFolder)
        {
            Version = version;
            AllUsersAddInFolder = allUsersAddInFolder;
        }

        public RevitVersion Version { get; }
        public string AllUsersAddInFolder { get; }
    }

    public static class RevitProductUtility
    {
        /// <summary>
        /// One product per Autodesk/Revit/Addins/&lt;year&gt; folder under ProgramData (as on
        /// Windows), else under the common application data folder. Years with no known version
        /// are left out.
        /// </summary>
        public static List<RevitProduct> GetAllInstalledRevitProducts()
        {
            var programData = Environment.GetEnvironmentVariable("ProgramData");
            if (string.IsNullOrEmpty(programData))
                programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var addinsFolder = new DirectoryInfo(Path.Combine(programData, "Autodesk", "Revit", "Addins"));
            if (!addinsFolder.Exists)
                return new List<RevitProduct>();
            return addinsFolder.GetDirectories()
                .Where(d => Enum.IsDefined(typeof(RevitVersion), "Revit" + d.Name))
                .Select(d => new RevitProduct((RevitVersion)Enum.Parse(typeof(RevitVersion), "Revit" + d.Name), d.FullName))
                .ToList();
        }
    }

    public class RevitAddInApplication
    {
        public RevitAddInApplication(string name, string assemblyName, Guid addInId, string fullClassName, string vendorId)
        {
            Name = name;
            AssemblyName = assemblyName;
            AddInId = addInId;
            FullClassName = fullClassName;
            VendorId = vendorId;
        }

        public string Name { get; }
        public string AssemblyName { get; }
        public Guid AddInId { get; }
        public string FullClassName { get; }
        public string VendorId { get; }
    }

    public class RevitAddInManifest
    {
        public List<RevitAddInApplication> AddInApplications { get; } = new List<RevitAddInApplication>();

        /// <summary>
        /// Writes the manifest XML that Revit reads at startup.
        /// </summary>
        public void SaveAs(string fileName)
        {
            new XDocument(new XElement("RevitAddIns", AddInApplications.Select(a => new XElement("AddIn",
                new XAttribute("Type", "Application"),
                new XElement("Name", a.Name),
                new XElement("Assembly", a.AssemblyName),
                new XElement("AddInId", a.AddInId),
                new XElement("FullClassName", a.FullClassName),
                new XElement("VendorId", a.VendorId))))).Save(fileName);
        }
    }
}

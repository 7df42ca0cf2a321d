// Example of the two hosts that start LanmeRex, for trying it by hand (see README):
//   install <folder> / uninstall <folder>  the setup host's part, as an MSI would do it: gives the
//                                          custom action TARGETDIR and calls Install or Uninstall;
//   start                                  Revit's part, on the Revit stand-in: reads the manifest,
//                                          loads the add-in, calls OnStartup, clicks the first
//                                          ribbon button and calls OnShutdown.
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.RevitAddIns;
using CustomRevitInstaller2023;

namespace Host
{
    static class Program
    {
        static int Main(string[] args)
        {
            switch (args.FirstOrDefault())
            {
                case "install":
                case "uninstall":
                    var action = new CustomRevitAction { Context = new InstallContext(null, new[] { "TARGETDIR=" + args[1] }) };
                    if (args[0] == "install")
                        action.Install(new Hashtable());
                    else
                        action.Uninstall(new Hashtable());
                    Console.WriteLine(args[0] + " done");
                    return 0;
                case "start":
                    return Start();
                default:
                    Console.Error.WriteLine("usage: Host.exe install <folder> | uninstall <folder> | start");
                    return 2;
            }
        }

        /// <summary>
        /// A model with three roofs, each a 20 ft square falling 2.5%, in the active 3D view.
        /// </summary>
        static Document BuildModel()
        {
            var document = new Document(Path.Combine(Path.GetTempPath(), "LanmeRex example.rvt"));
            var level = new Level(document, "Roof");
            var layers = new[] { new CompoundStructureLayer(0.5, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) };
            var type = new RoofType(document, "Warm roof", new CompoundStructure(layers), 5.0);
            for (var x = 0; x < 90; x += 30)
                new RoofBase(document, type, level.Id, new Face[]
                {
                    new PlanarFace(new[] { new XYZ(x, 0, 10), new XYZ(x + 20, 0, 10.5), new XYZ(x + 20, 20, 10.5), new XYZ(x, 20, 10) })
                });
            return document;
        }

        static int Start()
        {
            var addinFolder = RevitProductUtility.GetAllInstalledRevitProducts().Single(p => p.Version == RevitVersion.Revit2023).AllUsersAddInFolder;
            var addIn = XDocument.Load(Path.Combine(addinFolder, "LanmeRex2023.addin")).Root.Element("AddIn");
            Console.WriteLine("Loading " + addIn.Element("FullClassName").Value + " from " + addIn.Element("Assembly").Value);
            var uiApplication = new UIApplication(BuildModel());
            var controlledApplication = new UIControlledApplication();
            try
            {
                var application = (IExternalApplication)Assembly.LoadFrom(addIn.Element("Assembly").Value)
                    .CreateInstance(addIn.Element("FullClassName").Value);
                Console.WriteLine("OnStartup: " + application.OnStartup(controlledApplication));

                var button = controlledApplication.GetRibbonPanels().SelectMany(p => p.GetItems()).OfType<PushButton>().First();
                var command = (IExternalCommand)Assembly.LoadFrom(button.AssemblyName).CreateInstance(button.ClassName);
                var message = string.Empty;
                Console.WriteLine(button.ClassName + ": " + command.Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet()));

                Console.WriteLine("OnShutdown: " + application.OnShutdown(controlledApplication));
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Stopped: " + ex.GetBaseException().GetType().Name + ": " + ex.GetBaseException().Message);
                return 1;
            }
        }
    }
}

namespace CustomRevitInstaller2023
{
    partial class CustomRevitAction
    {
        #region Component Designer generated Code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #region Private fields

        private readonly Autodesk.RevitAddIns.RevitVersion revitVersion = Autodesk.RevitAddIns.RevitVersion.Revit2023;
        private readonly string addinDLL = "LanmeRex2023.dll";
        private readonly string applicationName = "Quaterex Flat Roof Designer";
        private readonly string manifestName = "LanmeRex2023.addin";

        #endregion

        #endregion
    }
}

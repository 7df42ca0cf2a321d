/*
 * Forwarding external-event handler: Execute passes Revit's call to whichever handler is assigned
 * to ExecuteAction, which has to be set before the event runs.
 */
using Autodesk.Revit.UI;

namespace LanmeRex.Handlers
{
    internal class SGExternalEventHandler : IExternalEventHandler
    {
        public IExternalEventHandler ExecuteAction { get; set; }

        public void Execute(UIApplication app)
        {
            ExecuteAction.Execute(app);
        }

        public string GetName() => "Roof Designer " + RevitClientInfo.RevitVersion;
    }
}

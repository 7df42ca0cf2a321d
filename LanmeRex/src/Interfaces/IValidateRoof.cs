using System.Collections.ObjectModel;
using LanmeRex.UI.ViewModels;

namespace LanmeRex.Interfaces
{
    /// <summary>
    /// One roof check. The payload carries the check's input values, when it has any.
    /// </summary>
    public interface IValidateRoof
    {
        ValidationStatus ValidateRoof(int roofId, object payload = null);

        ValidationStatus ValidateRoof(RoofViewModel roofViewModel, object payload = null);

        void ValidateRoofs(ObservableCollection<RoofViewModel> roofList, bool validateOnlyChecked = true, object payload = null);
    }
}

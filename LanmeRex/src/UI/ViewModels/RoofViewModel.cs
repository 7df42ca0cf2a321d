/*
 * Bindable state for one roof in a list: its name, type, level and element id, whether it is
 * checked, and the results of three checks (slope, drain area and U-value). Setters raise
 * PropertyChanged so bound views refresh. Unchecking a roof sets all three results back to None,
 * and the roof counts as exportable only while all three are Valid.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace LanmeRex.UI.ViewModels
{
    public class RoofViewModel : INotifyPropertyChanged
    {
        #region Private fields
        private bool checkedRoof;
        private string roofName;
        private ValidationStatus roofSlopeValid = ValidationStatus.None;
        private ValidationStatus drainAreaValid = ValidationStatus.None;
        private ValidationStatus uValueValid = ValidationStatus.None;
        private string levelName;
        private string typeName;
        #endregion

        // property to check if roof has valid slope, drain area and uvalue
        public bool RoofIsValidForExport => this.roofSlopeValid == ValidationStatus.Valid && 
            this.drainAreaValid == ValidationStatus.Valid && this.uValueValid == ValidationStatus.Valid;
        #region Public properties
        public bool Checked
        {
            get
            {
                return checkedRoof;
            }
            set
            {
                checkedRoof = value;
                // Unchecking resets the three results, each raising its own notification if it
                // changes; Checked is notified even when the value is the same.
                if (!value)
                {
                    ResetRoofValidationState();
                }
                OnPropertyChanged("Checked");
            }
        }

        public string RoofName
        {
            get
            {
                return roofName;
            }
            set
            {
                // RoofName and the three results notify only on a real change, while LevelName and
                // TypeName notify on every set.
                if (value != roofName)
                {
                    roofName = value;
                    OnPropertyChanged("RoofName");
                }
            }
        }
        public ValidationStatus RoofSlopeValid
        {
            get
            {
                return roofSlopeValid;
            }
            set
            {
                if (value != roofSlopeValid)
                {
                    roofSlopeValid = value;
                    OnPropertyChanged("RoofSlopeValid");
                }
            }
        }
        public ValidationStatus DrainAreaValid
        {
            get
            {
                return drainAreaValid;
            }
            set
            {
                if (value != drainAreaValid)
                {
                    drainAreaValid = value;
                    OnPropertyChanged("DrainAreaValid");
                }
            }
        }
        public ValidationStatus UValueValid
        {
            get
            {
                return uValueValid;
            }
            set
            {
                if (value != uValueValid)
                {
                    uValueValid = value;
                    OnPropertyChanged("UValueValid");
                }
            }
        }

        /// <summary>
        /// A plain property with no notification, like RoofTooltipText, which is rebuilt from the
        /// other properties on each read.
        /// </summary>
        public int RoofId { get; set; }
        public string LevelName
        {
            get
            {
                return levelName;
            }
            set
            {
                levelName = value;
                OnPropertyChanged("LevelName");
            }
        }
        public string TypeName
        {
            get
            {
                return typeName;
            }
            set
            {
                typeName = value;
                OnPropertyChanged("TypeName");
            }
        }
        public string RoofTooltipText
        {
            get
            {
                return $"Roof name: {RoofName}\nRoof type: {TypeName}\nLevel: {LevelName}\nElementId: {RoofId}";
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called without an argument, CallerMemberName fills in the calling member's name; the
        /// setters here pass their names as literals instead.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        public void ResetRoofValidationState()
        {
            RoofSlopeValid = ValidationStatus.None;
            DrainAreaValid = ValidationStatus.None;
            UValueValid = ValidationStatus.None;
        }
        public bool RoofPreselectedInRevit { get; set; } = false;
        /// <summary>
        /// Roofs with the same RoofId hash alike, but Equals is not overridden, so separate
        /// instances stay distinct in sets and dictionaries.
        /// </summary>
        public override int GetHashCode()
        {
            return RoofId;
        }
    }
}

/*
 * Hosts the roof validation window. The caller supplies a roof list, a validator factory and a
 * starting validation. The constructor fills the visible roof list and opens the tab for the
 * chosen validation. Loading the window fills the threshold boxes from the saved user settings,
 * and the Cancel button writes them back. The left buttons switch between the slope, drainage and
 * U-value panels. Validate passes the listed roofs and the active panel's input data to the
 * factory's validator. Add To Project exports views of the checked roofs through a model event and
 * then uploads the created files to a new or an existing project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LanmeRex.API;
using LanmeRex.Helpers;
using LanmeRex.Interfaces;
using LanmeRex.UI.UserControls;
using LanmeRex.UI.ViewModels;
using RevitShared.Helpers;
using System.Diagnostics;
using RestSharp;
using LanmeRex.API.RequestBodies;
using System.IO;
using LanmeRex.API.Responses;
using LanmeRex.Handlers;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.Windows.Controls;

namespace LanmeRex.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for MainValidationDialog.xaml
    /// </summary>
    public partial class MainValidationDialog : Window, IDisposable, INotifyPropertyChanged
    {
        readonly RoofSlopeValidationUC roofSlopeValidationUC = new RoofSlopeValidationUC();

        readonly DrainageAreaCheckUC drainageAreaCheckUC = new DrainageAreaCheckUC();

        readonly UValueCheckUC uValueCheckUC;
        /// <summary>
        /// Holds the U-value input from the last U-value validation run. It stays null until one
        /// has run, and the selection handler reads it to show the Dmin value for the selected
        /// roof.
        /// </summary>
        UValueData uValue;

        /// <summary>
        /// The tab that is currently active. Validate uses it to choose which validator to call and
        /// which input data to pass.
        /// </summary>
        Validation activeValidation = Validation.Slope;

        private readonly IValidationFactory validationFactory;

        /// <summary>
        /// The full roof list passed to the constructor. Unlike RoofList it is never filtered, so
        /// the add-roofs button can restore any roof removed from the view.
        /// </summary>
        List<RoofViewModel> AllRoofs { get; set; } = new List<RoofViewModel>();

        public ObservableCollection<RoofViewModel> RoofList { get; private set; } = new ObservableCollection<RoofViewModel>();

        private bool showFilterPopup;
        private bool showMenuPopup;
        /// <summary>
        /// Stays null until the Loaded handler runs. The Cancel handler writes into it before
        /// saving.
        /// </summary>
        private UserSettings userSettings;
        public bool ShowMenuPopup
        {
            get { return showMenuPopup; }
            set
            {
                // Returns early when the value is unchanged, so bindings are notified only on a
                // real change.
                if (showMenuPopup == value)
                {
                    return;
                }

                showMenuPopup = value;
                this.OnPropertyChanged();
            }
        }
        public bool ShowFilterPopup
        {
            get
            {
                return showFilterPopup;
            }
            set
            {
                // Same guard as in ShowMenuPopup: a change notification is raised only on a real
                // change.
                if (showFilterPopup == value)
                {
                    return;
                }

                showFilterPopup = value;
                this.OnPropertyChanged();
            }
        }

        public ICommand SortListCommand { get; private set; }

        public bool IsDialogClosed { get; set; } = false;
        public MainValidationDialog(List<RoofViewModel> roofList, IValidationFactory validationFactory, Validation validation)
        {
            SortListCommand = new RelayCommand(FilterRoofsDelegate);
            // DataContext is set before InitializeComponent, so the XAML bindings to RoofList, the
            // popup flags and SortListCommand find this window as their source when they are
            // created.
            this.DataContext = this;
            InitializeComponent();

            this.Loaded += MainValidationDialog_Loaded;

            AllRoofs = roofList;
            this.validationFactory = validationFactory;

            // If any roof was preselected in the model, only the preselected roofs are listed. For
            // example, with 5 roofs of which 2 are preselected, RoofList starts with 2 roofs,
            // while AllRoofs still holds all 5.
            if (roofList.Any(x => x.RoofPreselectedInRevit))
            {
                roofList.ForEach(x =>
                {
                    if (x.RoofPreselectedInRevit)
                        RoofList.Add(x);
                });
            }
            else
            {
                roofList.ForEach(x => RoofList.Add(x));
            }

            // Built after InitializeComponent because its constructor needs the model data from
            // the factory.
            uValueCheckUC = new UValueCheckUC(validationFactory.RevitModelData);

            // Starts the window in add-roofs mode. Validate and Add To Project refuse to run while
            // this button is checked.
            AddRoofListButton.IsChecked = true;
            activeValidation = validation;
            ActivateTab();
        }

        private void MainValidationDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Settings are loaded here rather than in the constructor. The text boxes are filled
            // from the stored strings, and the stored roof selection is cleared. Cancel later
            // rebuilds that selection from the current list.
            userSettings = SettingsHelper.GetUserSettings(validationFactory.RevitModelData);
            drainageAreaCheckUC.pmax.Text = userSettings.Pmax;
            drainageAreaCheckUC.pmin.Text = userSettings.Pmin;
            uValueCheckUC.uMin.Text = userSettings.Umin;

            userSettings.SelectedRoofs.Clear();
        }

        internal void OnClosedCallBack(EventArgs e)
        {
            EnableControls(true);
        }

        void ActivateTab()
        {
            // Checks the tab button and sets the panel that match the requested validation. A
            // value with no matching case leaves the default content in place.
            switch (activeValidation)
            {
                case Validation.Slope:
                    {
                        TabContentControl.Content = roofSlopeValidationUC;
                        SlopeValidationButton.IsChecked = true;
                        break;
                    }
                case Validation.Drainage:
                    {
                        DrainageAreaCheckButton.IsChecked = true;
                        TabContentControl.Content = drainageAreaCheckUC;
                        break;
                    }
                case Validation.Uvalue:
                    {
                        UvalueValidationButton.IsChecked = true;
                        TabContentControl.Content = uValueCheckUC;
                        break;
                    }
            }
        }

        public void Dispose()
        {
            this.Close();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Lets the user drag the window with the left button anywhere outside the tab panel.
            // The event is marked handled in every case.
            if (TabContentControl.IsMouseOver == false && e.ChangedButton == MouseButton.Left)
                this.DragMove();

            e.Handled = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            this.IsDialogClosed = true;
            base.OnClosed(e);
        }

        #region Roof List Events
        private void ListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Runs only on the U-value tab, and only after a U-value validation has stored its
                // input.
                if (uValue != null && activeValidation == Validation.Uvalue)
                {
                    ListBox l = sender as ListBox;
                    object selectedValue = l.SelectedValue;

                    if (selectedValue != null && uValue.MinHeights != null)
                    {
                        List<int> roofIds = new List<int>();
                        RoofViewModel selectedRoof = (RoofViewModel)selectedValue;

                        // Collects the element ids that have a minimum-height entry. The selected
                        // roof then shows its Dmin value, or "-" when its id has no entry.
                        foreach (var minHeight in uValue.MinHeights)
                        {
                            roofIds.Add(minHeight.ElementID);
                        }

                        if (roofIds.Contains(selectedRoof.RoofId))
                        {
                            uValueCheckUC.txtDMin.Text = uValue.MinHeights.Where(n => n.ElementID == selectedRoof.RoofId).First().Dmin;
                        }
                        else
                            uValueCheckUC.txtDMin.Text = "-";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while the value is looked up is shown as an error message
                // instead of being propagated.
                MessageHelper.ShowError(ex.Message);
            }
        }

        private void ShowRoofListItem_Click(object sender, RoutedEventArgs e)
        {
            // An index of -1 means nothing is selected, so there is no element to show in the
            // model.
            if (RoofListContentControl.SelectedIndex == -1)
                return;

            var roof = RoofListContentControl.SelectedItem as RoofViewModel;

            SelectionHelper.ShowAndSelectElement(validationFactory.RevitModelData, roof.RoofId);
        }
        #endregion

        public void EnableControls(bool enable)
        {
            // The grid is written only when its state would change.
            if (MainDialogContentGrid.IsEnabled != enable)
                MainDialogContentGrid.IsEnabled = enable;
        }

        #region Main UI Events
        #region Left Panel buttons
        private void SlopeValidationButton_Click(object sender, RoutedEventArgs e)
        {
            // The three tab buttons act like radio buttons: clicking one unchecks the others and
            // keeps the clicked one checked.
            EnsureOneTabButtonChecked(SlopeValidationButton);
            activeValidation = Validation.Slope;
            TabContentControl.Content = roofSlopeValidationUC;
        }

        private void DrainageAreaCheckButton_Click(object sender, RoutedEventArgs e)
        {
            EnsureOneTabButtonChecked(DrainageAreaCheckButton);
            activeValidation = Validation.Drainage;
            TabContentControl.Content = drainageAreaCheckUC;
        }

        private void UvalueValidationButton_Click(object sender, RoutedEventArgs e)
        {
            EnsureOneTabButtonChecked(UvalueValidationButton);
            activeValidation = Validation.Uvalue;
            TabContentControl.Content = uValueCheckUC;
        }

        private void EnsureOneTabButtonChecked(ToggleButton toggleButton)
        {
            var toggleButtons = new List<ToggleButton> { SlopeValidationButton, DrainageAreaCheckButton, UvalueValidationButton };
            toggleButtons.ForEach(x =>
            {
                if (x != toggleButton)
                    x.IsChecked = false;
            });

            // A click on a button that is already checked toggles it off. This puts it back on, so
            // one tab always stays selected.
            if (toggleButton != null && toggleButton.IsChecked == false)
            {
                toggleButton.IsChecked = true;
            }
        }

        private void AddRoofListButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (var roof in AllRoofs)
            {
                // Re-adds every roof from the full list that is missing from the view, without
                // creating duplicates.
                if (!RoofList.Contains(roof))
                    RoofList.Add(roof);
            }
        }

        private void TrashListButton_Click(object sender, RoutedEventArgs e)
        {
            // Passing false removes the unchecked roofs, so only the checked roofs remain in the
            // list.
            RemoveRoofsFromList(false);
        }

        private void FilterListButton_Click(object sender, RoutedEventArgs e)
        {
            ShowFilterPopup = true;
        }

        private void AddRoofsToListBox_Click(object sender, RoutedEventArgs e)
        {
            // At least one roof must be checked. The handler then leaves add-roofs mode by
            // unchecking both buttons and drops the unchecked roofs from the list.
            if (RoofList.FirstOrDefault(x => x.Checked) != null)
            {
                AddRoofListButton.IsChecked = false;
                AddRoofsToListBox.IsChecked = false;
                RemoveRoofsFromList(false);
            }
            else
            {
                MessageHelper.ShowInformation("Please, check at least one roof!");
            }
        }

        private void CheckAllRoofsButton_Click(object sender, RoutedEventArgs e)
        {
            CheckRoofs(true);
        }

        private void CheckNoneRoofsButton_Click(object sender, RoutedEventArgs e)
        {
            CheckRoofs(false);
        }
        #endregion
        #region Bottom buttons
        private void AddToProjectButton_Click(object sender, RoutedEventArgs e)
        {
            if (AddRoofListButton.IsChecked == true)
            {
                MessageHelper.ShowInformation("Please add roofs first!");
                return;
            }

            // Captured on the UI thread here, so the async upload callback can later show its
            // messages through this dispatcher.
            var dispatcher = Dispatcher.CurrentDispatcher;

            AddProjectWindow addProjectWindow = new AddProjectWindow(new ProjectInfoViewModel(validationFactory.RevitModelData));
            addProjectWindow.ShowDialog();

            // Ok is false when the project window is cancelled. In that case nothing is exported
            // or uploaded.
            if (addProjectWindow.Ok)
            {
                // Only the checked roofs are exported. The handler runs through the external
                // event, and after the view files are created it calls
                // ExecuteActionAfterCreatingFiles.
                SGExportViewsHandler handler = new SGExportViewsHandler(validationFactory.RevitModelData, RoofList.Where(x => x.Checked).ToList());
                QuaterexFlatRoofExternalApp.SGExternalEventHandler.ExecuteAction = handler;
                handler.ExecuteActionAfterCreatingFiles = async () =>
                {
                    List<FileInfo> files = ExportViewHelper.GetCreatedFiles();

                    string errors = string.Empty;
                    var successfullyUploaded = 0;
                    string projectId = string.Empty;

                    IRestResponse<ProjectResponse> response = null;

                    // An empty id means the user chose a new project, so one is created first. If
                    // creating it fails, the error is shown and nothing is uploaded.
                    if (string.IsNullOrEmpty(addProjectWindow.ProjectResponse._id))
                    {
                        response = SGRestClient.Instance.CreateProject(
                    new CreateProjectRequestBody(addProjectWindow.ProjectResponse).DynamicRequestObject());
                        if (response.IsSuccessful)
                        {
                            projectId = response.Data._id;
                        }
                        else
                        {
                            dispatcher.Invoke(new Action(() =>
                            {
                                MessageHelper.ShowError("Creating new project failed!" + "\n" + response.ErrorMessage);
                            }));

                            return;
                        }
                    }
                    else
                    {
                        projectId = addProjectWindow.ProjectResponse._id;
                    }

                    // Files are uploaded one after another, with 1-based positions. A failure is
                    // recorded and the loop moves on. For example, if 1 of 3 uploads fails, the
                    // summary reads 2/3 and lists that file's error.
                    for (int i = 0; i < files.Count; i++)
                    {
                        var result = await SGRestClient.Instance.UploadFileToProject(projectId, i + 1, files[i]);
                        if (!result.IsSuccessful)
                        {
                            errors += ("There was an error while uploading file " + files[i].Name + ".\nError:" + result.ErrorMessage + "\n");
                        }
                        else
                            successfullyUploaded++;
                    }

                    dispatcher.Invoke(new Action(() =>
                    {
                        MessageHelper.ShowInformation(string.Format("File upload completed! {0}/{1} files uploaded successfully!\n{2}", successfullyUploaded, files.Count, errors));
                    }));
                };

                // The event is raised and then pushed to run as soon as possible, so the export
                // starts without waiting for the next idle cycle of the application.
                QuaterexFlatRoofExternalApp.ExternalEvent.Raise();

                RaiseExternalEventASAP.RaiseExternalEvent(validationFactory.RevitModelData.UiApplication);
            }
        }

        /// <summary>
        /// Every roof in the visible list is passed to the validator, not only the checked ones.
        /// Each tab supplies its own input: drainage sends the P limits, U-value sends the Umin
        /// data, and slope sends null.
        /// </summary>
        private void ValidateButton_Click(object sender, RoutedEventArgs e)
        {
            if (AddRoofListButton.IsChecked == true)
            {
                MessageHelper.ShowInformation("Please add roofs first!");
            }
            else if (activeValidation == Validation.Drainage)
            {
                if (!drainageAreaCheckUC.InputedValuesAreValid)
                {
                    MessageHelper.ShowInformation("Please, input values for Pmin and Pmax!");
                }
                else
                {
                    DrainageAreaData drainageAreaData = drainageAreaCheckUC.GetMinAndMaxPvalue();
                    validationFactory.GetValidator(activeValidation).ValidateRoofs(RoofList, true, drainageAreaData);
                }

            }
            else if (activeValidation == Validation.Uvalue)
            {
                if (!(uValueCheckUC.uMin.Text.Length > 0))
                {
                    MessageHelper.ShowInformation("Please, input value for Umin!");
                }
                else
                {
                    // The U-value input is stored in the field so the selection handler can later
                    // show Dmin for each roof.
                    uValue = uValueCheckUC.GetUMin();
                    validationFactory.GetValidator(Validation.Uvalue).ValidateRoofs(RoofList, true, uValue);
                }
            }
            else
            {
                validationFactory.GetValidator(activeValidation).ValidateRoofs(RoofList, true, null);
            }
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("www.vendor.example");
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // This is the only place settings are saved, so they persist only when the dialog is
            // closed with this button.
            userSettings.ModelName = RevitModelReader.GetProjectName(validationFactory.RevitModelData);
            userSettings.Pmax = drainageAreaCheckUC.PMaxString ;
            userSettings.Pmin = drainageAreaCheckUC.PMinString ;
            userSettings.Umin = uValueCheckUC.GetUMin().UMinString;
            // The saved selection is the ids of every roof still in the list, whether checked or
            // not.
            userSettings.SelectedRoofs = RoofList.Select(x => x.RoofId).ToList();

            SettingsHelper.SaveUserSettings(userSettings);
            this.Close();
        }
        #endregion

        private void ProfilePageButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(QuaterexConstants.ProfilePageLinkAddress);
        }

        private void AddFamiliesButton_Click(object sender, RoutedEventArgs e)
        {
            InsertFamiliesHelper.LoadFamiliesAndTypes(validationFactory);
        }
        #endregion
        private void RemoveRoofsFromList(bool removeChecked)
        {
            // The loop runs from the end, so RemoveAt does not shift items that have not been
            // visited yet. For example, with 3 roofs where index 0 and index 2 match, index 2 is
            // removed first, and index 0 is still at the same position.
            for (int i = RoofList.Count - 1; i >= 0; i--)
            {
                if (RoofList[i].Checked == removeChecked)
                {
                    // Each roof's validation state is reset before it leaves the list.
                    RoofList[i].ResetRoofValidationState();
                    RoofList.RemoveAt(i);
                }
            }
        }

        private void CheckRoofs(bool checkedState)
        {
            foreach (var roof in RoofList)
            {
                roof.Checked = checkedState;
            }
        }
        private void FilterRoofsDelegate(object o)
        {
            // The command parameter's text is used as the property name to sort by. Earlier sort
            // keys are cleared first, so the list is sorted by that one property, in descending
            // order.
            RoofListContentControl.Items.SortDescriptions.Clear();
            RoofListContentControl.Items.SortDescriptions.Add(new SortDescription(o.ToString(), ListSortDirection.Descending));
        }
        #region INotifyPropertyChanged Imp

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so the popup setters can
        /// call this without passing a name.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}

/*
 * View model for the external applications options list. Populate loads the entries from the
 * external applications service and copies them into an observable collection. Three commands add,
 * edit or remove entries through the edit dialog. Adding and removing change only that collection,
 * while an edit changes the item object itself. Edit and remove are enabled only while an item is
 * selected.
 */
using System.Collections.ObjectModel;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Options.ExternalApplications;

public class OptionsExtAppsVm : ViewModelBase
{
    private ExternalApplication _selectedApplication;
    private ObservableCollection<ExternalApplication> _externalApplications;

    public RelayCommand AddAppCommand { get; }
    public RelayCommand EditAppCommand { get; }
    public RelayCommand RemoveAppCommand { get; }

    public ExternalApplication SelectedApplication
    {
        get => _selectedApplication;
        set
        {
            _selectedApplication = value;
            OnPropertyChanged(() => SelectedApplication);
        }
    }

    public ObservableCollection<ExternalApplication> ExternalApplications
    {
        get => _externalApplications;
        set
        {
            _externalApplications = value;
            OnPropertyChanged(() => ExternalApplications);
        }
    }

    public OptionsExtAppsVm()
    {
        AddAppCommand = new RelayCommand(o =>
        {
            // Called with null because there is no existing entry to start from, and the returned
            // item is added only when the dialog reports success.
            var (selection, result) = EditExtAppsWindow.EditExternalApps(null);
            if (result) ExternalApplications.Add(selection);
        });

        EditAppCommand = new RelayCommand(o =>
        {
            var (selection, result) = EditExtAppsWindow.EditExternalApps(SelectedApplication);
            if (result)
            {
                // Copies the fields onto the selected instance instead of swapping it out, so the
                // same object stays in the collection at its position.
                SelectedApplication.Description = selection.Description;
                SelectedApplication.Parameters = selection.Parameters;
                SelectedApplication.Target = selection.Target;
            }
        }, () => SelectedApplication != null);

        RemoveAppCommand = new RelayCommand(o => ExternalApplications.Remove(SelectedApplication), () => SelectedApplication != null);
    }

    public void Populate()
    {
        var extAppsService = ServiceLocator.Instance.ExternalApplicationsService;
        extAppsService.Load();
        // Each call builds a new collection and assigns it through the property, which raises the
        // change notification so bound views switch to it.
        ExternalApplications = new ObservableCollection<ExternalApplication>(extAppsService.ExternalApplications);
    }

}

/*
 * Exposes one brick module's selected data record to a view: HasDataSet and DataSet both read the
 * module's DataField value, and DataSet pairs that value with the brick's column options. Each
 * command is created on first access and reused after that. The search and detail commands
 * navigate with the module's descriptor as the parameter, while reset calls the module's Reset
 * directly.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;

[Service(typeof(IIdentifiedBrickViewModel), "DataRecordSelect")]
public class DataSetBrickViewModel : AbstractBrickViewModel<DataSetBrickModule, DataSetBrick>
{
    private readonly IMvxNavigationService navigationService;

    private AsyncCommand? searchCommand;

    private MvxCommand? resetCommand;

    private AsyncCommand? navigateToDetailCommand;

    public DataSetBrickViewModel(DataSetBrickModule brickModule, IMvxNavigationService navigationService) : base(brickModule)
    {
        if (brickModule is null) throw new ArgumentNullException(nameof(brickModule));

        if (navigationService is null) throw new ArgumentNullException(nameof(navigationService));

        this.navigationService = navigationService;
    }

    public bool HasDataSet =>  BrickModule.DataField?.Value != null;

    public DataSet? DataSet
    {
        get
        {
            var item = BrickModule.DataField?.Value;
            // Columns is checked before the null-item test, so a brick without column options
            // throws even when no record is selected and HasDataSet is false.
            var columnOptions = Brick.Columns ?? throw new InvalidOperationException();

            if (item == null)
                return null;
            // A new DataSet is built on every read, so two reads never return the same instance.
            return new DataSet(item, columnOptions);
        }
    }

    public string SelectDataSetText => AppResources.DataSetBrick_SelectDataSetButton_Title;

    public string ReplaceDataSetText => AppResources.DataSetBrick_FlyOutCommand_Replace;

    public string ResetDataSetText => AppResources.DataSetBrick_FlyOutCommand_Reset;

    public AsyncCommand SearchCommand => searchCommand ??= new AsyncCommand(NavigateToSearchAsync);

    public MvxCommand ResetCommand => resetCommand ??= new MvxCommand(BrickModule.Reset);

    public AsyncCommand NavigateToDetailCommand => navigateToDetailCommand ??= new AsyncCommand(NavigateToDetailAsync);

    private Task NavigateToDetailAsync()
    {
        return navigationService.Navigate<DataSetBrickDetailViewModel, BrickModuleDescriptor>(BrickModule.ModuleDescriptor);
    }

    private Task NavigateToSearchAsync()
    {
        return navigationService.Navigate<DataSetBrickSearchViewModel, BrickModuleDescriptor>(BrickModule.ModuleDescriptor);
    }
}

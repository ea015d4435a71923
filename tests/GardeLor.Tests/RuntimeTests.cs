using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GardeLor.App.Core.Runtime.MvxApp;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.Host;
using MvvmCross;
using MvvmCross.ViewModels;
using Xunit;

namespace GardeLor.Tests
{
    public class RuntimeTests
    {
        // The view models that the app navigates to (the type arguments of its Navigate calls).
        private static readonly string[] NavigatedViewModels =
        {
            "AboutViewModel", "AccountManagementViewModel", "AudioRecorderViewModel", "AvailableSmapDetailViewModel",
            "DataSetBrickDetailViewModel", "DataSetBrickSearchViewModel", "ExistingSmapDetailsViewModel",
            "InputBrickFullScreenViewModel", "InstallationViewModel", "ListOfSmapsViewModel",
            "MultiSelectBrickFullScreenViewModel", "PhotoDetailAnnotateViewModel", "PhotoDetailViewModel",
            "PreviewModeDetailViewModel", "PurchaseOverviewViewModel", "PurchaseSummeryViewModel", "PurchasingViewModel",
            "RepeatGroupBrickIterationViewModel", "SelectBrickFullScreenViewModel", "SignatureDetailViewModel",
            "SignatureViewModel", "SketchDetailViewModel", "SketchViewModel", "SmapDraftsViewModel",
            "SmapFailedRecordsViewModel", "SmapMenuViewModel", "SmapPendingRecordsViewModel", "SmapPresenterViewModel",
            "SmapStartViewModel", "SmapSuccessfulRecordsViewModel", "SmapTasksViewModel", "StaticImageDetailViewModel",
            "SubpageGroupBrickDetailViewModel", "TaskSelectRecipientViewModel", "TaskSubmissionViewModel",
        };

        [Fact]
        public void Container_from_the_bootstrapper_builds_the_app_start_and_every_navigated_view_model()
        {
            // A fresh temp data folder per test, so the container starts over an empty store.
            HostEnvironment.SetDataFolder(Path.Combine(Path.GetTempPath(), "gardelor-ioc-" + Guid.NewGuid().ToString("N")));
            var provider = GardeLor.Host.Program.InitializeIoC();

            Assert.IsType<AppStart>(provider.Resolve<IMvxAppStart>());
            // Only concrete types whose names are in the list count; the equality check makes a
            // missing or renamed view model fail here instead of being skipped.
            var types = typeof(ListOfSmapsViewModel).Assembly.GetTypes()
                .Where(t => NavigatedViewModels.Contains(t.Name) && !t.IsAbstract).ToList();
            Assert.Equal(NavigatedViewModels.Length, types.Count);
            foreach (var type in types)
            {
                // Navigation builds each view model through the provider, as MvvmCross does.
                Assert.IsAssignableFrom<IMvxViewModel>(provider.IoCConstruct(type));
            }
        }

        [Fact]
        public async Task App_start_shows_the_installed_smaps_and_starts_the_queue()
        {
            await using var session = await HostSession.StartAsync();

            // The wait gives the queue time to run its sync job against the backend before the
            // store is checked.
            var transcript = session.Run("wait 10");

            Assert.Contains("== ListOfSmapsViewModel ==", transcript);
            // The queue's runtime sync job reached the backend: the device is known there.
            Assert.NotEmpty(session.Store.Runtimes);
        }

        [Fact]
        public void App_start_alerts_and_rethrows_a_failed_migration()
        {
            HostEnvironment.SetDataFolder(Path.Combine(Path.GetTempPath(), "gardelor-mig-" + Guid.NewGuid().ToString("N")));
            // The bootstrapper also sets the global Mvx provider, which is why the app start is
            // resolved from Mvx.IoCProvider below.
            GardeLor.Host.Program.InitializeIoC();
            var appStart = (AppStart)Mvx.IoCProvider.Resolve<IMvxAppStart>();
            var failure = new InvalidOperationException("migration failed");
            // Set before StartAsync so the start takes the failure path instead of the normal
            // start-up.
            appStart.MigrationException = failure;
            Exception raised = null;
            var output = Console.Out;
            var transcript = new StringWriter();
            // The alert is written to the console, so output is captured here and restored in the
            // finally block even if Run throws.
            Console.SetOut(transcript);
            try
            {
                var mainThread = new MainThread();
                mainThread.UnhandledException += e => raised = e;
                // The delay gives the alert and the rethrow time to reach the main thread before
                // Run returns.
                mainThread.Run(async () =>
                {
                    await appStart.StartAsync();
                    await Task.Delay(200);
                    return 0;
                });
            }
            finally
            {
                Console.SetOut(output);
            }

            // The same exception instance must come back, not a wrapped one.
            Assert.Same(failure, raised);
            Assert.Contains("[alert]", transcript.ToString());
        }
    }
}

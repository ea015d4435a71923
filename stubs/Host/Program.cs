// Console host: stands in for the Android application and 010 Setup (MvvmCross's
// Android setup), which on a device start the app. It makes the same calls on the project's real
// classes: IocBootstrapper.InitializeIoC with this assembly (whose [Service] classes are the device
// stand-ins), Mvx.IoCProvider, the app (MvxApp), the storage migrations (a failure goes to
// AppStart.MigrationException), then IMvxAppStart, which starts the services and navigates to
// ListOfSmapsViewModel. Then the text presenter shows view models and the shell takes commands.
//
//   dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080      (the backend stand-in)
//   dotnet run --project stubs/Host -- --data /tmp/gardelor --backend http://127.0.0.1:5080
#nullable enable annotations
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GardeLor.App.Core.Repo.Storage.Migrations;
using GardeLor.App.Core.Runtime;
using GardeLor.App.Core.Runtime.MvxApp;
using GardeLor.App.Core.Shared.IoC;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings;

namespace GardeLor.Host
{
    public static class Program
    {
        private const string Usage =
@"GardeLor console host: runs the app with a text view and typed commands.
Usage: GardeLor.Host [--data DIR] [--backend URL] [--location LAT,LON]
  --data DIR          the app's data folder (default: $GARDELOR_DATA, else ./.gardelor-host-data)
  --backend URL       the backend, e.g. http://127.0.0.1:5080 (sets GARDELOR_BACKEND_URL to
                      URL/backend/v1/; default: $GARDELOR_BACKEND_URL, else the built-in address)
  --location LAT,LON  the device position (otherwise it is asked when a location is needed)
Commands are read from the console or a pipe (the end of the input quits); type help for them.";

        public static int Main(string[] args)
        {
            var code = Run(args);
            Environment.Exit(code);
            return code;
        }

        /// <summary>One session: the start, then commands until quit or the end of the input; gives the exit code.</summary>
        public static int Run(string[] args)
        {
            ConsoleInput.Reset();
            string? data = Environment.GetEnvironmentVariable(HostEnvironment.DataFolderEnvironmentVariable);
            string? backend = null;
            for (var i = 0; i < args.Length; i++)
            {
                string Value() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
                switch (args[i])
                {
                    case "--data": data = Value(); break;
                    case "--backend": backend = Value(); break;
                    case "--location": HostEnvironment.Location = Value(); break;
                    case "-h":
                    case "--help":
                        Console.WriteLine(Usage);
                        return 0;
                    default:
                        Console.Error.WriteLine("unknown argument " + args[i]);
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }
            if (!string.IsNullOrWhiteSpace(data)) HostEnvironment.SetDataFolder(data!);
            else HostEnvironment.SetDataFolder(HostEnvironment.DataFolder);
            if (!string.IsNullOrWhiteSpace(backend)) HostEnvironment.SetBackend(backend!);

            AppDomain.CurrentDomain.UnhandledException += (_, e) =>
            {
                Out.Notice("unhandled exception, the host ends: " + e.ExceptionObject);
                Out.Log("unhandled exception: " + e.ExceptionObject);
            };
            TaskScheduler.UnobservedTaskException += (_, e) =>
            {
                Out.Log("unobserved task exception: " + e.Exception);
                e.SetObserved();
            };

            var mainThread = new MainThread();
            mainThread.UnhandledException += e =>
            {
                // On a device an exception rethrown by an async void method ends the app; here it is reported.
                Out.Notice("unhandled exception: " + e.GetType().Name + ": " + e.Message);
                Out.Log("unhandled exception on the main thread: " + e);
            };
            var code = mainThread.Run(RunAsync);
            Console.Out.Flush();
            return code;
        }

        private static async Task<int> RunAsync()
        {
            Out.Line("GardeLor console host; data folder " + HostEnvironment.DataFolder + ", backend " + (HostEnvironment.BackendUrl ?? "(built-in address)"));
            var shell = await StartAsync();
            if (shell == null) return 1;
            shell.Print();
            return await shell.RunAsync();
        }

        /// <summary>Setup.InitializeIoC: the core assemblies and the app's (here: the host's) assembly.</summary>
        public static IMvxIoCProvider InitializeIoC()
        {
            IocBootstrapper.InitializeIoC(typeof(Program).Assembly);
            var provider = IocContainer.Current.IoCProvider!;
            Mvx.IoCProvider = provider;

            // MvxApp registers UserDialogs.Instance and CrossConnectivity.Current as late singletons;
            // they are set to the container's instances first, so every path gives the same objects.
            UserDialogs.Instance = provider.Resolve<IUserDialogs>();
            CrossConnectivity.Current = provider.Resolve<IConnectivity>();
            return provider;
        }

        /// <summary>Setup's work (InitializeIoC, CreateApp, InitializeLastChance), then the app start.</summary>
        private static async Task<Shell?> StartAsync()
        {
            // Plugin.Settings keeps its values in the app's data, as Android's shared preferences do.
            CrossSettings.Current = new JsonFileSettings(System.IO.Path.Combine(HostEnvironment.DataFolder, "settings.json"));

            IMvxIoCProvider provider;
            TextPresenter presenter;
            try
            {
                provider = InitializeIoC();

                var navigation = (MvxNavigationService)provider.Resolve<IMvxNavigationService>();
                presenter = new TextPresenter(navigation);
                navigation.Presenter = presenter;
                navigation.InitializeFailed += (_, e) =>
                {
                    Out.Notice(ViewText.TypeName(e.ViewModel) + ".Initialize failed: " + e.Exception.GetType().Name + ": " + e.Exception.Message);
                    Out.Log(ViewText.TypeName(e.ViewModel) + ".Initialize failed: " + e.Exception);
                };

                // Setup.CreateApp, then MvvmCross initializes the app.
                var app = provider.Resolve<MvxApp>();
                app.Initialize();
            }
            catch (Exception e)
            {
                Out.Line("The app could not be set up: " + e.GetType().Name + ": " + e.Message);
                Out.Log("setup failed: " + e);
                return null;
            }

            // Setup.InitializeLastChance: the migrations; a failure is handed to AppStart.
            try
            {
                await provider.Resolve<Migrator>().RunMigrationsAsync();
            }
            catch (Exception e)
            {
                Out.Log("migrations failed: " + e);
                if (provider.Resolve<IMvxAppStart>() is AppStart appStartWithError)
                {
                    appStartWithError.MigrationException = e;
                }
            }

            var shell = new Shell(presenter);
            try
            {
                var appStart = provider.Resolve<IMvxAppStart>();
                var start = appStart.StartAsync();
                await shell.SettleAsync(start, "app start");
            }
            catch (Exception e)
            {
                Out.Line("The app could not start: " + e.GetType().Name + ": " + e.Message);
                Out.Log("app start failed: " + e);
            }
            return shell;
        }
    }
}

// Console host: the MvvmCross services that MvvmCross's Android setup registers
// (navigation, messenger, file store, main-thread dispatcher, log, the application). The Autofac
// container cannot take registrations after it is built, and view models and services get these
// by constructor injection, so they are [Service] classes of the host's assembly, which
// IocBootstrapper scans after the core. Each derives from the stand-in in stubs/MvvmCross.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GardeLor.App.Core.Runtime.MvxApp;
using GardeLor.App.Core.Shared.IoC;
using MvvmCross.Base;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace GardeLor.Host
{
    /// <summary>Stands in for MvvmCross's navigation service; the host sets its Presenter to the text presenter.</summary>
    [Service(typeof(IMvxNavigationService), ServiceBehaviour.Singleton)]
    public class HostNavigationService : MvxNavigationService
    {
    }

    /// <summary>Stands in for MvvmCross's messenger plugin (MvxMessengerHub).</summary>
    [Service(typeof(IMvxMessenger), ServiceBehaviour.Singleton)]
    public class HostMessenger : MvxMessengerHub
    {
        public HostMessenger()
        {
            DeliveryFailed += (_, e) => Out.Notice("message " + e.Message.GetType().Name + " failed in a subscriber: " + e.Exception.GetType().Name + ": " + e.Exception.Message);
        }
    }

    /// <summary>Stands in for MvvmCross's file plugin on Android: the app's files folder is the data folder.</summary>
    [Service(typeof(IMvxFileStore), ServiceBehaviour.Singleton)]
    public class HostFileStore : MvxFileStore
    {
        public HostFileStore() : base(HostEnvironment.DataFolder)
        {
        }
    }

    /// <summary>The async face of the same file store (the one IMvxFileStore instance, as the plugin registers one object for both).</summary>
    [Service(typeof(IMvxFileStoreAsync), ServiceBehaviour.Singleton)]
    public class HostFileStoreAsync : IMvxFileStoreAsync
    {
        private readonly MvxFileStore store;

        public HostFileStoreAsync(IMvxFileStore store)
        {
            this.store = (MvxFileStore)store;
        }

        public Task<TryResult<string>> TryReadTextFileAsync(string path) => store.TryReadTextFileAsync(path);
        public Task<TryResult<byte[]>> TryReadBinaryFileAsync(string path) => store.TryReadBinaryFileAsync(path);
        public Task WriteFileAsync(string path, string contents) => store.WriteFileAsync(path, contents);
        public Task WriteFileAsync(string path, IEnumerable<byte> contents) => store.WriteFileAsync(path, contents);
        public Task WriteFileAsync(string path, Func<Stream, Task> writeMethod) => store.WriteFileAsync(path, writeMethod);
        public Task<bool> TryReadBinaryFileAsync(string path, Func<Stream, Task<bool>> readMethod) => store.TryReadBinaryFileAsync(path, readMethod);
    }

    /// <summary>Stands in for MvvmCross's Android main-thread dispatcher: runs the action on the calling thread.</summary>
    [Service(typeof(IMvxMainThreadAsyncDispatcher), ServiceBehaviour.Singleton)]
    public class HostMainThreadDispatcher : MvxInlineMainThreadAsyncDispatcher
    {
        public HostMainThreadDispatcher()
        {
            ExceptionMasked += (_, e) => Out.Log("main-thread action failed: " + e);
        }
    }

    /// <summary>Stands in for MvvmCross's log (Android logcat): lines go to the host's log file.</summary>
    [Service(typeof(IMvxLog), ServiceBehaviour.Singleton)]
    public class HostMvxLog : IMvxLog
    {
        public void Trace(string message) => Out.Log("[Trace] " + message);
        public void Debug(string message) => Out.Log("[Debug] " + message);
        public void Info(string message) => Out.Log("[Info] " + message);
        public void Warn(string message) => Out.Log("[Warn] " + message);
        public void Error(string message) => Out.Log("[Error] " + message);
        public void ErrorException(string message, Exception exception) => Out.Log("[Error] " + message + Environment.NewLine + exception);
    }

    /// <summary>
    /// MvvmCross registers the app it creates as IMvxApplication, which 006 AppStart takes. This is
    /// that registration: it hands on to the MvxApp of the container (one per lifetime scope, so the
    /// same object the host resolves as the app).
    /// </summary>
    [Service(typeof(IMvxApplication), ServiceBehaviour.Singleton)]
    public class HostApplication : IMvxApplication
    {
        public HostApplication(MvxApp app)
        {
            App = app ?? throw new ArgumentNullException(nameof(app));
        }

        public MvxApp App { get; }

        public void Initialize() => App.Initialize();
    }
}

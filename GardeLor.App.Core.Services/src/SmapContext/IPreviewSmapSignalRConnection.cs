/*
 * A disposable SignalR connection for previewing a smap, with reconnect and disconnect calls and a
 * connected flag that can be watched through property change notifications.
 */
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using System;

namespace GardeLor.App.Core.Services.SmapContext
{
    public interface IPreviewSmapSignalRConnection : IDisposable, IMvxNotifyPropertyChanged
    {
        bool IsConnected { get; }
        Task ReConnectAsync();
        Task DisconnectAsync();
    }
}

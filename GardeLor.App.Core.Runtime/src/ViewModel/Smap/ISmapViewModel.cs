/*
 * Shared smap display data: author, name, description, logo bytes, user mail, version, last
 * update, preview and installed flags, list items and token, plus an install command.
 */
using MvvmCross.ViewModels;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Shared.Command;
using System.ComponentModel;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap
{
    public interface ISmapViewModel : INotifyPropertyChanged
    {
        string Author { get; }

        AsyncCommand InstallCommand { get; }

        bool IsInstalled { get; }

        byte[] Logo { get; }
        string Name { get; }
        string Description { get; }

        bool HasDescription { get; }
        string UserMail { get; }
        bool HasUserMail { get; }
        string VersionString { get; }
        string LastUpdateTimeStamp { get; }
        bool IsPreview { get; }

        MvxObservableCollection<ListItem> ListItems { get; }

        TokenDescriptor Token { get; }
    }
}

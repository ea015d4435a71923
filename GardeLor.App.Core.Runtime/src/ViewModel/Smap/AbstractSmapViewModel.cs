/*
 * Provides the shared detail view for a smap token, turning the token and version supplied by
 * subclasses into display properties and a list of labelled rows. Most text properties read
 * straight from Token on each access and yield null when no token is set. The logo is cached in a
 * protected field that subclasses fill and clear. Reading Logo while that field is null starts the
 * subclass's LoadLogoAsync in the background and returns null for now, so the bound view has to
 * receive a later Logo change to show the image.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap
{
    public abstract class AbstractSmapViewModel : MvxNotifyPropertyChanged, ISmapViewModel
    {
        private readonly HumanReadableInstantConverter humanReadableInstantConverter;

        protected byte[] logo;

        public abstract TokenDescriptor Token { get; }

        public abstract VersionInfo Version { get; }

        public MvxObservableCollection<ListItem> ListItems { get; } = new MvxObservableCollection<ListItem>();

        protected AbstractSmapViewModel(HumanReadableInstantConverter humanReadableInstantConverter)
        {
            this.humanReadableInstantConverter = humanReadableInstantConverter;
        }

        public bool IsPreview => Token?.IsDesignerToken ?? false;

        public string Author => Token?.Author;

        public string UserMail => Token?.UserEmail;

        public bool HasUserMail => !string.IsNullOrWhiteSpace(UserMail);

        /// <summary>
        /// A version equal to 0.0 is shown as the design label rather than as a number.
        /// </summary>
        public string VersionString => Version == new VersionInfo(0, 0)
                                                   ? AppResources.SmapDetailPage_Version_Design
                                                   : Version?.VersionString;

        public string LastUpdateTimeStamp => Token?.LastUpdate.ToHumanReadable(humanReadableInstantConverter);

        public string Description => Token?.Description;

        public bool HasDescription => !string.IsNullOrWhiteSpace(Description);

        public byte[] Logo
        {
            get
            {
                // Each read while no logo is cached starts another load attempt, so a load that
                // fails is retried on the next read.
                if (logo is null)
                {
                    Async.Run(LoadLogoAsync(), "Logo");
                }

                return logo;
            }
        }

        public string Name => Token?.Name;

        [DependsOn(nameof(Author))]
        protected void UpdateListItems()
        {
            // Rebuilds the rows from scratch in a fixed order: publisher, the optional e-mail,
            // description, last update and version. The e-mail row appears only when the address
            // is not blank, while the description row is always added and carries a default text
            // alongside the possibly empty description.
            ListItems.Clear();
            ListItems.Add(new ListItem(AppResources.SmapDetailPage_Label_Publisher, Author));
            if (HasUserMail)
            {
                ListItems.Add(new ListItem(AppResources.SmapDetailPage_Label_UserEmail, UserMail));
            }

            ListItems.Add(new ListItem(AppResources.SmapDetailPage_Label_Description, Description, AppResources.SmapDetailPage_Label_Description_Default));
            ListItems.Add(new ListItem(AppResources.SmapDetailPage_Label_Last_Update, LastUpdateTimeStamp));
            ListItems.Add(new ListItem(AppResources.SmapDetailPage_Label_Version, VersionString));
        }

        public abstract AsyncCommand InstallCommand { get; }

        public abstract bool IsInstalled { get; }

        protected abstract Task LoadLogoAsync();
    }
}

/*
 * Exposes a file-backed brick module to views: whether a file is saved, its path, and a reset
 * command. The stream save checks its argument for null and then hands the stream to the module,
 * which does the actual storing.
 */
using MvvmCross.Commands;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared;
using System.IO;
using System.Threading.Tasks;
using JetBrains.Annotations;
using GardeLor.App.Core.Model.Definition;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public abstract class AbstractFileViewModel<TBrickModule, TBrick> : AbstractBrickViewModel<TBrickModule, TBrick>
        where TBrickModule : AbstractFileBrickModule<TBrick>
        where TBrick : AbstractBrick
    {
        private MvxAsyncCommand? resetBrickCommand;

        protected AbstractFileViewModel(TBrickModule brickModule) : base(brickModule) { }

        public bool HasSavedFile => BrickModule.DataField != null;

        public string? FilePath => BrickModule.FilePath;

        /// <summary>
        /// The command is created on first read and reused afterwards, so bindings always get the
        /// same instance.
        /// </summary>
        public MvxAsyncCommand ResetBrickCommand => resetBrickCommand ??= new MvxAsyncCommand(BrickModule.ResetBrickAsync);

        public Task SaveFromStreamAsync([NotNull] Stream fileStream)
        {
            if (fileStream == null)
            {
                throw new System.ArgumentNullException(nameof(fileStream));
            }

            return BrickModule.SaveFileFromStreamAsync(fileStream);
        }
    }
}

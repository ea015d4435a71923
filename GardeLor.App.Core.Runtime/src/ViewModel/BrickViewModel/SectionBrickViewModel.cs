/*
 * Section brick view model holding two flags, current section and only section. Both are written
 * through public setters and raise change notifications via SetProperty.
 */
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

#nullable enable

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "Section", ServiceBehaviour.NewInstance)]
    public class SectionBrickViewModel
        : AbstractBrickViewModel<SectionBrickModule, Section>, ISectionBrickViewModel
    {
        private bool isCurrentSection;
        private bool isOnlySectionInSmap;

        /// <inheritdoc />
        public SectionBrickViewModel(SectionBrickModule brickModule)
            : base(brickModule)
        {
        }

        /// <inheritdoc />
        public bool IsOnlySectionInSmap
        {
            get => isOnlySectionInSmap;
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one.
            set => SetProperty(ref isOnlySectionInSmap, value);
        }

        /// <inheritdoc />
        public bool IsCurrentSection
        {
            get => isCurrentSection;
            set => SetProperty(ref isCurrentSection, value);
        }
    }
}

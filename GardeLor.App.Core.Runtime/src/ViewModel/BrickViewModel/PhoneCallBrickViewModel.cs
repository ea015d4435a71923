/*
 * Exposes a phone call brick's number to the view, both as plain text and as a tel: URI built by
 * prefixing the raw number, read from the brick definition on every access.
 */
using System;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "PhoneCall")]
    public class PhoneCallBrickViewModel : AbstractBrickViewModel<PhoneCallBrickModule, PhoneCallBrick>
    {
        public PhoneCallBrickViewModel(PhoneCallBrickModule brickModule) : base(brickModule)
        {
            if (brickModule == null)
            {
                throw new ArgumentNullException(nameof(brickModule));
            }
        }
        
        public string PhoneNumber => Brick.PhoneNumber;

        public Uri PhoneNumberUri => new Uri("tel:" + Brick.PhoneNumber);
    }
}

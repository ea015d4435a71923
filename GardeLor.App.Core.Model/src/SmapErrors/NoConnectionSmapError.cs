/*
 * Error whose Type string matches the name in its Service attribute, the key SmapErrorConverter
 * resolves by.
 */
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Json;

namespace GardeLor.App.Core.Model.SmapErrors
{
    [Service(typeof(AbstractSmapError), SmapErrorTypes.NoConnection)]
    public class NoConnectionSmapError : AbstractSmapError
    {
        public override string Type => SmapErrorTypes.NoConnection;
    }
}

/*
 * Rebuilds concrete error objects when JSON is read. The type value names a registration in the
 * Autofac container, and each error subclass's Service attribute supplies that name from
 * SmapErrorTypes.
 */
using System.Resources;
using Autofac;
using Autofac.Core.Registration;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Shared.Converter;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.SmapErrors
{
    internal class SmapErrorConverter : JsonCreationConverter<AbstractSmapError>
    {
        protected override AbstractSmapError Create(JObject jObject)
        {
            try
            {
                string resource = jObject.GetValueIgnoreCase<string>("type");
                // Because resolution is by name, a new error type needs both a SmapErrorTypes
                // constant and a matching Service attribute.
                return IocContainer.Current.Container
                    .ResolveNamed<AbstractSmapError>(resource);
            }
            catch (MissingManifestResourceException)
            {
                // Unregistered names fall back to UnknownSmapError instead of failing the read.
                return new UnknownSmapError();
            }
            catch (ComponentNotRegisteredException)
            {
                return new UnknownSmapError();
            }
        }
    }
    
    internal class SmapErrorTypes
    {
        internal const string Unknown = "Unknown";
        internal const string Licence = "Licence";
        internal const string NoConnection = "NoConnection";
        internal const string ClientOutDated = "ClientOutDated";
    }
}

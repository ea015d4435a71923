/*
 * Builds the concrete IDataField for a JSON object by reading its "type" and "brickid" values
 * case-insensitively. It then resolves the container registration named by the type, passing the
 * brick id as the string constructor argument.
 */
using Autofac;
using GardeLor.App.Core.Model.Data.MetaData;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Shared.Converter;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data
{
    internal class DataFieldStringConverter : TypeStringConverter<IDataField>
    {
        protected override IDataField Create(JObject jObject)
        {
            var type = jObject.GetValueIgnoreCase<string>("type");
            var brickId = jObject.GetValueIgnoreCase<string>("brickid");
            var parameter = new TypedParameter(typeof(string), brickId);
            return IocContainer.Current.Container.ResolveNamed<IDataField>(type, parameter);
        }

    }
}

/*
 * Builds the instance for a polymorphic JSON object by resolving the IoC registration named after
 * the object's "type" property, matched case-insensitively.
 */
using System;
using Autofac;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Shared.IoC;
namespace GardeLor.App.Core.Shared.Converter
{
	public class TypeStringConverter<TType> : JsonCreationConverter<TType>
	{
		protected override TType Create(JObject jObject)
		{
			var value = jObject.GetValueIgnoreCase<string>("type");

			return IocContainer.Current.Container.ResolveNamed<TType>(value);
		}
	}
}

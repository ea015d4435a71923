/*
 * Adds a case-insensitive property lookup to Json.NET objects that returns the type's default when
 * the property is absent.
 */
using System;
using Newtonsoft.Json.Linq;

namespace GardeLor.App.Core.Shared.Converter
{
	public static class JObjectExtensions
	{
		public static TReturn GetValueIgnoreCase<TReturn>(this JObject jObject, string propertyName)
		{
			if (jObject == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("jObject");
			}
			if (propertyName == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("propertyName");
			}
			// A missing property gives the default of TReturn, for example null for string or 0
			// for int.
			return jObject.TryGetValue(propertyName, StringComparison.OrdinalIgnoreCase, out var value) ? value.Value<TReturn>() : default(TReturn);
		}
		
		
	}
}

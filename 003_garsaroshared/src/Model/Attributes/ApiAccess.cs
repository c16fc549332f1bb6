/*
 * Marks classes and properties with the API types they may be exposed through, and finds them
 * again by reflection. A match means the attribute's ApiTypes flags and the requested ApiType
 * share at least one bit. The extension methods run the same checks on an object's runtime type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

using garsaro.shared.System;

namespace garsaro.shared.Model.Attributes
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
	public class ApiAccessAttribute : Attribute
	{
		public ApiTypes ApiTypes { get; set; }

		public ApiAccessAttribute(ApiTypes apiTypes)
		{
			ApiTypes = apiTypes;
		}

		public static IEnumerable<PropertyInfo> GetProperties(Type type, ApiType t)
		{
			// Only public instance properties are checked. Several attributes may sit on one
			// member, and any one that matches is enough.
			return type.GetProperties().Where(n => n.GetCustomAttributes<ApiAccessAttribute>().Any(a => ((int)a.ApiTypes & (int)t) != 0));
		}

		public static bool IsSupported(Type c, ApiType t)
		{
			return c.GetCustomAttributes<ApiAccessAttribute>().Any(a => ((int)a.ApiTypes & (int)t) != 0);
		}
	}

	public static class AppAccessExtension
	{
		public static IEnumerable<PropertyInfo> GetApiProperties<T>(this T c, ApiType t)
		{
			return ApiAccessAttribute.GetProperties(c.GetType(), t);
		}

		public static bool IsApiSupported<T>(this T c, ApiType t) where T : class
		{
			return ApiAccessAttribute.IsSupported(c.GetType(), t);
		}
	}
}

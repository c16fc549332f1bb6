/*
 * A Json.NET serialization binder. It writes a type as its assembly name and namespace-qualified
 * name, and resolves incoming names against one fixed assembly and namespace. That assembly and
 * namespace come either from the constructor or from a given type.
 */
using MongoDB.Bson.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;

namespace garsaro.shared.GraphQL.Tools
{
	/// <summary>
	/// This serializer will force the namespace to be of your choice
	/// </summary>
	public class CustomBinder : ISerializationBinder
	{
		public Assembly ModelAssembly { get; private set; }

		public string NameSpace { get; private set; }

		public CustomBinder(Assembly assembly, string nameSpace)
		{
			ModelAssembly = assembly;
			NameSpace = nameSpace;
		}

		public CustomBinder(Type topLevelType)
		{
			ModelAssembly = topLevelType.Assembly;
			NameSpace = topLevelType.Namespace;
		}

		public void BindToName(Type serializedType, out string assemblyName, out string typeName)
		{
			assemblyName = serializedType.Assembly.GetName().Name;
			typeName = serializedType.Namespace + "." + serializedType.Name;
		}

		public Type BindToType(string assemblyName, string typeName)
		{
			// The incoming assemblyName is not used, and a leading "Q" is dropped: with namespace
			// "Model", "QUser" resolves to "Model.User". Assembly.GetType returns null when no
			// such type exists.
			string realTypeName = NameSpace + "." +(typeName.StartsWith("Q") ? typeName.Substring(1) : typeName);

			return ModelAssembly.GetType(realTypeName);
		}
	}
}

/*
 * Reflection helpers: small shims over TypeInfo, plus extensions that find a Mongo collection by
 * walking a type's base-class chain until a type carries MongoCollectionNameAttribute.
 * MongoCollectionName returns that attribute's Name. MongoCollectionBaseType returns the type on
 * which the lookup found it. The object overloads simply forward the runtime type.
 */
using System;
using System.Reflection;

namespace garsaro.shared.Attributes
{
    public static class ReflectionExtensions
    {
        public static T GetCustomAttribute<T>(this Type type) where T : Attribute
        {
            return CustomAttributeExtensions.GetCustomAttribute<T>(type.GetTypeInfo());
        }

        public static Type GetBaseType(this Type t)
        {
            return t.GetTypeInfo().BaseType;
        }
    }
    public static class MongoCollectionNameExtension
    {
        public static string MongoCollectionName(this Type typ)
        {
            var name = typ.GetCustomAttribute<MongoCollectionNameAttribute>();
            // The loop climbs one base type per pass and stops at the first type where the
            // attribute is found, or once it reaches object; for a class C : B where only B has
            // the attribute, the result is B's Name.
            do
            {
                if(name == null)
                {
                    typ = typ.GetBaseType();
                    name = typ?.GetCustomAttribute<MongoCollectionNameAttribute>();
                }
            } while ((name == null) && (typ != typeof(object)));
            // Null when no type up to object yields the attribute.
            if (name == null) return null;
            return name.Name;
        }

        public static Type MongoCollectionBaseType(this Type typ)
        {
            var name = typ.GetCustomAttribute<MongoCollectionNameAttribute>();
            do
            {
                if (name == null)
                {
                    typ = typ.GetBaseType();
                    name = typ.GetCustomAttribute<MongoCollectionNameAttribute>();
                }
            } while ((name == null) && (typ != typeof(object)));
            // Returns the type at which the walk stopped, or null when the chain held no
            // attribute.
            if (name != null) return typ;
            return null;
        }

        public static Type MongoCollectionBaseType(this object obj)
        {
            return MongoCollectionBaseType(obj.GetType());
        }

        public static string MongoCollectionName(this object obj)
        {
            return MongoCollectionName(obj.GetType());
        }
    }                   
}

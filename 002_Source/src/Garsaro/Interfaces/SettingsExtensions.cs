/*
 * Adds typed access on top of ISettingsWrapper's per-type overloads. Set<T> and Get<T> test
 * typeof(T) against a fixed list of primitive types and call the matching overload. When no key is
 * passed, they use the calling member's name, so a property can store itself under its own name.
 * Nullable bool goes through a separate path that stores a null string to mean "no value". The
 * key-first generic GetValueOrDefault<T> and AddOrUpdateValue<T> forward to that path or to Get
 * and Set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Garsaro.Interfaces
{
    public static class SettingsExtensions
    {
        /// <summary>
        /// When value has no value, a null string is written. In SettingsWrapper that removes the
        /// entry, so a later read gives null.
        /// </summary>
        public static bool AddOrUpdateValue(this ISettingsWrapper settings, string key, bool? value)
        {
            if (value.HasValue)
                return settings.AddOrUpdateValue(key, value.Value);
            else
                return settings.AddOrUpdateValue(key, (string)null);
        }

        /// <summary>
        /// A missing entry, or an entry holding a null string, yields null. Otherwise the stored
        /// text is read as bool, with false as the fallback.
        /// </summary>
        public static bool? GetValueOrDefault(this ISettingsWrapper settings, string key, bool? defaultValue)
        {
            if (settings.GetValueOrDefault(key, (string)null) == null)
                return null;
            else
                return settings.GetValueOrDefault(key, false);
        }

        public static T GetValueOrDefault<T>(this ISettingsWrapper settings, string key, T defaultValue = default(T))
        {
            // bool? matches none of Get<T>'s type checks, so it is sent to the nullable overload
            // through object casts.
            if (typeof(T) == typeof(bool?))
                return (T)(object)settings.GetValueOrDefault(key, (bool?)(object)defaultValue);
            return settings.Get<T>(defaultValue, key);
        }

        public static bool AddOrUpdateValue<T>(this ISettingsWrapper settings, string key, T value)
        {
            if (typeof(T) == typeof(bool?))
                return settings.AddOrUpdateValue(key, (bool?)(object)value);
            return settings.Set<T>(value, key);
        }

        /// <summary>
        /// Through CallerMemberName, calling Set(value) inside a property named Volume stores the
        /// value under "Volume". A T outside the listed types stores nothing and returns false.
        /// </summary>
        public static bool Set<T>(this ISettingsWrapper settings, T value, [CallerMemberName] string key = null)
        {
            // The value is boxed once so that each branch can unbox it to its exact type. An
            // unconstrained T cannot be cast straight to bool or int.
            object o = value;

            if (typeof(T) == typeof(bool))
                return settings.AddOrUpdateValue(key, (bool)o);

            if (typeof(T) == typeof(double))
                return settings.AddOrUpdateValue(key, (double)o);

            if (typeof(T) == typeof(Guid))
                return settings.AddOrUpdateValue(key, (Guid)o);

            if (typeof(T) == typeof(DateTime))
                return settings.AddOrUpdateValue(key, (DateTime)o);

            if (typeof(T) == typeof(float))
                return settings.AddOrUpdateValue(key, (float)o);

            if (typeof(T) == typeof(int))
                return settings.AddOrUpdateValue(key, (int)o);
            if (typeof(T) == typeof(string))
                return settings.AddOrUpdateValue(key, (string)o);
            if (typeof(T) == typeof(long))
                return settings.AddOrUpdateValue(key, (long)o);
            if (typeof(T) == typeof(decimal))
                return settings.AddOrUpdateValue(key, (decimal)o);

            return false;
        }

        /// <summary>
        /// The key falls back to the caller's name, as in Set. For a T outside the listed types val
        /// stays null. The final cast then gives null for reference types and throws for value
        /// types.
        /// </summary>
        public static T Get<T>(this ISettingsWrapper settings, T defaultValue, [CallerMemberName] string key = null)
        {
            object def = defaultValue;
            object val = null;
            if (typeof(T) == typeof(bool))
            {
                val = settings.GetValueOrDefault(key, (bool)def);
            }

            if (typeof(T) == typeof(double))
            {
                val = settings.GetValueOrDefault(key, (double)def);
            }

            if (typeof(T) == typeof(Guid))
            {
                val = settings.GetValueOrDefault(key, (Guid)def);
            }

            if (typeof(T) == typeof(DateTime))
            {
                val = settings.GetValueOrDefault(key, (DateTime)def);
            }

            if (typeof(T) == typeof(float))
            {
                val = settings.GetValueOrDefault(key, (float)def);
            }

            if (typeof(T) == typeof(int))
                val = settings.GetValueOrDefault(key, (int)def);
            if (typeof(T) == typeof(string))
                val = settings.GetValueOrDefault(key, (string)def);
            if (typeof(T) == typeof(long))
                val = settings.GetValueOrDefault(key, (long)def);
            if (typeof(T) == typeof(decimal))
                val = settings.GetValueOrDefault(key, (decimal)def);
            // Each branch boxed its typed result into val, so this unboxing cast returns it as T.
            return (T)val;
        }
    }
}

/*
 * Wraps one found value so it answers the same dynamic call and cast forms as a missing-path view
 * in DynamicDictionary, but gives back the stored value.
 */
using System;
using System.Dynamic;

namespace Garsaro.Helpers
{
    public class DynamicValue<T> : DynamicObject
    {
        public T _val;
        public DynamicValue(T val)
        {
            _val = val;
        }

        public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
        {
            if (args.Length == 1)
            {
                // Unlike on a missing path, the argument is ignored and the stored value is
                // returned.
                if (args[0] == null || args[0] is string)
                {
                    result = _val;
                    return true;
                }
            }
            return base.TryInvoke(binder, args, out result);
        }

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            // Only a cast to exactly T is handled; other target types fall through to the base
            // class.
            if (binder.Type == typeof(T))
            {
                result = _val;
                return true;
            }

            return base.TryConvert(binder, out result);
        }

        public override string ToString()
        {
            return _val.ToString();
        }
    }
}

// Stand-in for the Java runtime types the Android project uses (no Android here).
// Hidden platform calls are reached as on a phone: Class.GetMethod finds the method by its Java name.
using System;
using System.Linq;
using System.Reflection;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Class Class => new Class(GetType());

        public void Dispose()
        {
        }
    }

    public sealed class Class : Object
    {
        internal Class(Type type) => Type = type;

        internal Type Type { get; }

        /// <summary>
        /// Finds a method, hidden ones included, by its Java name and parameter types.
        /// </summary>
        public Java.Lang.Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            for (var type = Type; type != null; type = type.BaseType)
            {
                var method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, parameterTypes.Select(c => c.Type).ToArray(), null);
                if (method != null)
                {
                    return new Java.Lang.Reflect.Method(method);
                }
            }
            throw new NoSuchMethodException(name);
        }
    }

    public sealed class Boolean : Object
    {
        readonly bool _value;

        public Boolean(bool value) => _value = value;

        public bool BooleanValue() => _value;
    }

    public class NoSuchMethodException : Exception
    {
        public NoSuchMethodException(string message) : base(message)
        {
        }
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method : Java.Lang.Object
    {
        readonly MethodInfo _method;

        internal Method(MethodInfo method) => _method = method;

        public Java.Lang.Object Invoke(Java.Lang.Object receiver, params Java.Lang.Object[] args)
        {
            var result = _method.Invoke(receiver, args);
            return result is bool b ? new Java.Lang.Boolean(b) : result as Java.Lang.Object;
        }
    }
}

namespace Java.Util
{
    /// <summary>
    /// The phone's locale, from the simulated phone's settings ("en-US" is shown as en_US).
    /// </summary>
    public sealed class Locale : Java.Lang.Object
    {
        readonly string _tag;

        Locale(string tag) => _tag = tag ?? "en-US";

        public static Locale Default => new Locale(Simulator.Phone.Current.Locale);

        public string Language => _tag.Split('-', '_')[0];

        public string Country => _tag.Split('-', '_').Skip(1).FirstOrDefault() ?? "";

        public override string ToString() => Country.Length > 0 ? $"{Language}_{Country}" : Language;
    }
}

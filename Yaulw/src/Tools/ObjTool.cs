using System;
using System.ComponentModel;

namespace Yaulw.Tools
{
    /// <summary>
    /// Object helpers: which types round-trip through a string, and that round trip itself
    /// (invariant culture, so stored text reads back the same on every machine).
    /// </summary>
    public static class ObjTool
    {
        /// <summary>
        /// True when T's converter turns a T into a string and back (string, numbers, bool, enums,
        /// DateTime...); false for other classes.
        /// </summary>
        public static bool IsOfTypeConvertibleToString<T>(T obj)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            return converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string));
        }

        public static string ConvertObjToString<T>(T obj)
        {
            return TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(obj);
        }

        /// <summary>
        /// Throws when the text does not convert to T.
        /// </summary>
        public static T ConvertStringToObj<T>(this string str)
        {
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(str);
        }

        public static bool IsNotNullAndNotEmpty(object obj)
        {
            return (obj != null) && !String.IsNullOrEmpty(obj.ToString());
        }
    }
}

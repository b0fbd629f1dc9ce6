using System;
using System.Reflection;

namespace Misazo.Afis.FingerCode3.Enums
{
    /// <summary>
    /// Maps enum members to and from the text of their StringValue attribute.
    /// </summary>
    public static class StringEnum
    {
        /// <summary>
        /// The StringValue text of the member, or null when the member has none.
        /// </summary>
        public static string GetStringValue(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());
            StringValueAttribute[] attrs = fi == null ? null : (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            return (attrs != null && attrs.Length > 0) ? attrs[0].Value : null;
        }

        /// <summary>
        /// The member whose StringValue text is exactly the given text.
        /// </summary>
        public static T Parse<T>(string stringValue) where T : struct
        {
            foreach (FieldInfo fi in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                StringValueAttribute[] attrs = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
                if (attrs.Length > 0 && attrs[0].Value == stringValue)
                    return (T)fi.GetValue(null);
            }
            throw new ArgumentException("No member of " + typeof(T).Name + " has the value '" + stringValue + "'.");
        }
    }
}

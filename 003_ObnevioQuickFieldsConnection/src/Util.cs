namespace Obnevio.QuickFields.Connection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Text;

    /// <summary>
    /// Conversions shared by the connection and its callers: text and bytes, enums and their
    /// display names (<see cref="QFDisplayNameAttribute"/>), and secure strings.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Reads UTF-8 bytes as a string.
        /// </summary>
        public static string ConvertBytesToString(byte[] data)
        {
            return data == null ? null : Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Writes a string as UTF-8 bytes.
        /// </summary>
        public static byte[] ConvertStringToBytes(string data)
        {
            return data == null ? null : Encoding.UTF8.GetBytes(data);
        }

        /// <summary>
        /// Gets the display name of an enum value, or its name when it has none.
        /// </summary>
        public static string ConvertEnumToString(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            QFDisplayNameAttribute attribute = field?.GetCustomAttribute<QFDisplayNameAttribute>();
            return attribute != null ? attribute.DisplayName : value.ToString();
        }

        /// <summary>
        /// Gets the display names of the flags set in a flag enum, joined with ','. A value with no
        /// flag set gives the display name of its zero member.
        /// </summary>
        public static string ConvertFlagEnumToString(Enum value)
        {
            long bits = Convert.ToInt64(value);
            if (bits == 0)
            {
                return ConvertEnumToString((Enum)Enum.ToObject(value.GetType(), 0));
            }

            return string.Join(",", Enum.GetValues(value.GetType()).Cast<Enum>()
                .Where(flag => Convert.ToInt64(flag) != 0 && (bits & Convert.ToInt64(flag)) == Convert.ToInt64(flag))
                .Select(ConvertEnumToString));
        }

        /// <summary>
        /// Gets the enum value whose display name or name equals the string. For a flag enum, a
        /// ','-separated list gives the values combined.
        /// </summary>
        /// <exception cref="ArgumentException">No member matches.</exception>
        public static T ConvertStringToEnum<T>(this string value, StringComparison comparison) where T : struct
        {
            foreach (T member in Enum.GetValues(typeof(T)))
            {
                if (string.Equals(((Enum)(object)member).ConvertEnumToString(), value, comparison) || string.Equals(member.ToString(), value, comparison))
                {
                    return member;
                }
            }

            if (value != null && value.Contains(",") && typeof(T).IsDefined(typeof(FlagsAttribute), false))
            {
                long bits = value.Split(',').Select(part => Convert.ToInt64(part.Trim().ConvertStringToEnum<T>(comparison))).Aggregate(0L, (all, flag) => all | flag);
                return (T)Enum.ToObject(typeof(T), bits);
            }

            throw new ArgumentException(string.Format("'{0}' is not a value of {1}.", value, typeof(T).Name), nameof(value));
        }

        /// <summary>
        /// Reads "true" (any case) or "1" as true; anything else, or null, as false.
        /// </summary>
        public static bool ConvertStringToBoolean(string value)
        {
            return string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase) || value == "1";
        }

        /// <summary>
        /// Copies a string into a read-only <see cref="SecureString"/>.
        /// </summary>
        public static SecureString ConvertStringToSecureString(string value)
        {
            if (value == null)
            {
                return null;
            }

            SecureString secure = new SecureString();
            foreach (char c in value)
            {
                secure.AppendChar(c);
            }
            secure.MakeReadOnly();
            return secure;
        }

        /// <summary>
        /// Reads the plain text of a <see cref="SecureString"/>.
        /// </summary>
        public static string ConvertSecureStringToString(this SecureString value)
        {
            if (value == null)
            {
                return null;
            }

            IntPtr bstr = Marshal.SecureStringToBSTR(value);
            try
            {
                return Marshal.PtrToStringBSTR(bstr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(bstr);
            }
        }

        /// <summary>
        /// Gets every key that maps to the value, in the dictionary's order.
        /// </summary>
        public static IEnumerable<TKey> FindAllKeys<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TValue value)
        {
            return dictionary.Where(pair => EqualityComparer<TValue>.Default.Equals(pair.Value, value)).Select(pair => pair.Key);
        }
    }
}

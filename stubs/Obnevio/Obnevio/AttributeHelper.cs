// Stands in for the maker's general library: Obnevio.AttributeHelper (attributes of enum values).
using System;
using System.ComponentModel;
using System.Reflection;

namespace Obnevio
{
    public static class AttributeHelper
    {
        /// <summary>
        /// Gets the first attribute of type T on the enum value's field, or null.
        /// </summary>
        public static T GetEnumValueAttribute<T>(object enumValue) where T : Attribute
        {
            if (enumValue == null || !enumValue.GetType().IsEnum)
            {
                return null;
            }

            string name = Enum.GetName(enumValue.GetType(), enumValue);
            FieldInfo field = name == null ? null : enumValue.GetType().GetField(name);
            return field == null ? null : (T)Attribute.GetCustomAttribute(field, typeof(T), false);
        }

        /// <summary>
        /// Gets the display name of an enum value (its DisplayNameAttribute), or the value's name.
        /// </summary>
        public static string GetEnumDisplayName(object enumValue)
        {
            DisplayNameAttribute attribute = GetEnumValueAttribute<DisplayNameAttribute>(enumValue);
            string text = attribute == null ? null : attribute.DisplayName;
            return string.IsNullOrEmpty(text) ? Convert.ToString(enumValue) : text;
        }

        /// <summary>
        /// Gets the description of an enum value (its DescriptionAttribute), or the value's name.
        /// </summary>
        public static string GetDescription(Type enumType, object enumValue)
        {
            DescriptionAttribute attribute = GetEnumValueAttribute<DescriptionAttribute>(Enum.ToObject(enumType, enumValue));
            string text = attribute == null ? null : attribute.Description;
            return string.IsNullOrEmpty(text) ? Convert.ToString(enumValue) : text;
        }

        /// <summary>
        /// Gets the display name of an enum value of the given type.
        /// </summary>
        public static string GetDisplayName(Type enumType, object enumValue)
        {
            return GetEnumDisplayName(Enum.ToObject(enumType, enumValue));
        }

        /// <summary>
        /// Gets the display name of a type (its DisplayNameAttribute), or the given default.
        /// </summary>
        public static string GetDisplayName(Type type, string defaultName)
        {
            DisplayNameAttribute attribute = (DisplayNameAttribute)Attribute.GetCustomAttribute(type, typeof(DisplayNameAttribute), true);
            return attribute == null || string.IsNullOrEmpty(attribute.DisplayName) ? defaultName : attribute.DisplayName;
        }
    }
}

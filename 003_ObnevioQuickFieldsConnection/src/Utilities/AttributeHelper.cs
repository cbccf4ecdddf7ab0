/*
 * Reads custom attributes through reflection, either from the field behind an enum value or from a
 * type or member. An enum value is turned into its name and then its FieldInfo, whose own
 * attributes are read without inheritance. A value that is not a defined member, or a non-enum
 * type, falls back to the type's attributes, including inherited ones. The single-attribute
 * getters return the first match, or null or a supplied default.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Obnevio.QuickFields.Connection.Utilities
{
   public static class AttributeHelper
   {
      public static T GetEnumValueAttribute<T>(object enumValue) where T : Attribute
      {
         if (enumValue == null)
         {
            return null;
         }
         T[] attrs = GetEnumValueAttributes<T>(enumValue.GetType(), enumValue);

         return (attrs == null || attrs.Length == 0) ? null : attrs[0];
      }

      public static T[] GetEnumValueAttributes<T>(object enumValue)
      {
         if (enumValue == null)
         {
            return new T[0];
         }
         return GetEnumValueAttributes<T>(enumValue.GetType(), enumValue);
      }

      public static T[] GetEnumValueAttributes<T>(Type enumType, object enumValue)
      {
         // A combined flags value such as A|B that has no member of its own fails IsDefined, so it
         // gets the enum type's attributes instead of a field's.
         if (enumValue != null && enumType.IsEnum && Enum.IsDefined(enumType, enumValue))
         {
            string enumName = Enum.GetName(enumType, enumValue);
            FieldInfo fieldInfo = enumType.GetField(enumName);

            return (fieldInfo == null) ?
                new T[0] :
                ConvertObjectArrToTArr<T>(fieldInfo.GetCustomAttributes(typeof(T), false));
         }
         else
         {
            return GetAttributes<T>(enumType);
         }
      }


      public static T GetAttribute<T>(object value)
      {
         if (value == null)
         {
            return default(T);
         }
         // Attributes are read from the runtime type of value, with inherit set to true, not from
         // the object itself.
         return GetAttribute<T>(value.GetType(), true, default(T));
      }

      public static T GetAttribute<T>(object value, T defaultValue)
      {
         if (value == null)
         {
            return defaultValue;
         }
         return GetAttribute<T>(value.GetType(), true, defaultValue);
      }

      public static T GetAttribute<T>(MemberInfo member, bool inherit, T defaultValue)
      {
         if (member != null)
         {
            object[] attrs = member.GetCustomAttributes(typeof(T), inherit);
            // If several match, only the first one found is returned.
            if (attrs.Length > 0) // only expect one attribute of specified type
            {
               return (T)attrs[0];
            }
         }
         return defaultValue;
      }

      public static T[] GetAttributes<T>(Type type)
      {
         return GetAttributes<T>(type, true);
      }

      public static T[] GetAttributes<T>(Type type, bool inherit)
      {
         return ConvertObjectArrToTArr<T>(type.GetCustomAttributes(typeof(T), inherit));
      }

      private static T[] ConvertObjectArrToTArr<T>(object[] objectArray)
      {
         T[] attributes = new T[objectArray.Length];
         // GetCustomAttributes yields object[], so the elements are copied into a typed array of
         // the same length.
         objectArray.CopyTo(attributes, 0);
         return attributes;
      }
   }
}

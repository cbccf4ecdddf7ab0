/*
 * Extension methods that read typed values from XmlReader and XmlElement attributes and write
 * typed values back through XmlWriter. Each reader follows the same contract: it returns the
 * parsed value when it can, falls back to the supplied default on a missing, empty or unparseable
 * attribute, and throws when no default was given. A null default therefore marks the attribute as
 * required. Exceptions raised inside the try block, including the InvalidOperationException thrown
 * for a failed parse, are rethrown only when there is no default. The writers use the invariant
 * culture and lower-case booleans so the readers can parse the text back.
 */
using System;
using System.Linq;
using System.Xml;
using System.Globalization;


namespace Obnevio.QuickFields.Agent.Helpers
{
  /// <summary>
  /// A helpful class that contains extension methods read writing Xml
  /// </summary>
  internal static class XmlExtensions
  {
    /// <summary>
    /// Example: "True" or "false" parses, while "yes" or a missing attribute returns defaultValue,
    /// or throws InvalidOperationException when defaultValue is null.
    /// </summary>
    public static bool GetAttributeAsBoolean(this XmlReader reader, string attributeName, bool? defaultValue)
    {
      try
      {
        bool value = false;
        string attribute = reader.GetAttribute(attributeName);
        if (!string.IsNullOrEmpty(attribute) && bool.TryParse(attribute, out value))
          return value;
        else if (!defaultValue.HasValue)
          throw new InvalidOperationException();
      }
      catch (Exception)
      {

        if (!defaultValue.HasValue)
          throw;
      }
      return defaultValue.Value;
    }

    /// <summary>
    /// Gets an element's attribute as an enum.
    /// </summary>
    public static T GetAttributeAsEnum<T>(this XmlElement element, string attributeName)
    {
      // Passing null as the default makes any missing or invalid value throw.
      return element.GetAttributeAsEnum<T>(attributeName, null);
    }

    /// <summary>
    /// Gets an element attribute as an enum with a defaultValue.
    /// </summary>
    public static T GetAttributeAsEnum<T>(this XmlElement element, string attributeName, object defaultValue)
    {
      try
      {
        string attribute = element.GetAttribute(attributeName);
        // For Nullable<E> the text is parsed as the underlying enum E. An empty or missing
        // attribute returns null here and ignores defaultValue.
        if (typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(Nullable<>))
        {
          if (!string.IsNullOrEmpty(attribute))
            return (T)Enum.Parse(typeof(T).GetGenericArguments()[0], attribute);
          return default(T);
        }
        else if (!string.IsNullOrEmpty(attribute))
        {
          // Enum.Parse accepts member names, comma-separated flag names or numeric text. Unknown
          // text throws, which lands in the catch.
          return (T)Enum.Parse(typeof(T), attribute);
        }
      }
      catch
      {
        if (defaultValue == null)
          throw;
      }
      // Reached for a non-nullable T when the attribute is empty, or when parsing failed and a
      // default exists. A defaultValue that is not a T throws InvalidCastException here.
      if (defaultValue != null)
        return (T)defaultValue;
      // An empty attribute with no default yields default(T), the enum's zero value, rather than
      // throwing.
      return default(T);
    }

    /// <summary>
    /// Gets an element's attribute as an enum.
    /// </summary>
    public static T GetAttributeAsEnum<T>(this XmlReader reader, string attributeName)
    {
      return reader.GetAttributeAsEnum<T>(attributeName, null);
    }

    /// <summary>
    /// Gets an element attribute as an enum with a defaultValue.
    /// </summary>
    public static T GetAttributeAsEnum<T>(this XmlReader reader, string attributeName, object defaultValue)
    {
      try
      {
        string attribute = reader.GetAttribute(attributeName);
        // XmlReader.GetAttribute returns null for a missing attribute; IsNullOrEmpty treats that
        // the same as an empty value.
        if (typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(Nullable<>))
        {
          if (!string.IsNullOrEmpty(attribute))
            return (T)Enum.Parse(typeof(T).GetGenericArguments()[0], attribute);
          return default(T);
        }
        else if (!string.IsNullOrEmpty(attribute))
        {
          return (T)Enum.Parse(typeof(T), attribute);
        }
      }
      catch (Exception)
      {
        if (defaultValue == null)
          throw;
      }
      if (defaultValue != null)
        return (T)defaultValue;
      return default(T);
    }

    /// <summary>
    /// Reads an element's content as an enum.
    /// </summary>
    public static T ReadElementContentAsEnum<T>(this XmlReader reader, string elementName, T defaultValue) where T : struct, IConvertible
    {
      try
      {
        // Every failure, parse or read, is swallowed and returns defaultValue.
        return (T)Enum.Parse(typeof(T), reader.ReadElementContentAsString());
      }
      catch (Exception)
      {

      }
      return defaultValue;
    }

    public static int GetAttributeAsInt32(this XmlElement element, string attributeName)
    {
      // The nullable overload with null makes the attribute required.
      return element.GetAttributeAsInt32(attributeName, null);
    }

    public static int GetAttributeAsInt32(this XmlElement element, string attributeName, int defaultValue)
    {
      // Converting to int? binds the call to the nullable overload instead of this one.
      int? d = defaultValue;
      return element.GetAttributeAsInt32(attributeName, d);
    }

    public static int GetAttributeAsInt32(this XmlElement element, string attributeName, int? defaultValue)
    {
      try
      {
        int value = 0;
        string attribute = element.GetAttribute(attributeName);
        // NumberStyles.Any with the invariant culture accepts forms like "1,000" (1000) and "(5)"
        // (-5).
        if (!string.IsNullOrEmpty(attribute)
            && int.TryParse(attribute, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value))
          return value;
        else if (!defaultValue.HasValue)
          throw new InvalidOperationException();
      }
      catch
      {
        if (!defaultValue.HasValue)
          throw;
      }
      return defaultValue.Value;
    }

    public static int GetAttributeAsInt32(this XmlReader element, string attributeName, int defaultValue)
    {
      int? d = defaultValue;
      return element.GetAttributeAsInt32(attributeName, d);
    }

    public static int GetAttributeAsInt32(this XmlReader reader, string attributeName, int? defaultValue)
    {
      try
      {
        int value = 0;
        // TryParse returns false for a null string, so a missing attribute takes the
        // default-or-throw branch without an exception from parsing.
        if (int.TryParse(reader.GetAttribute(attributeName), NumberStyles.Any, CultureInfo.InvariantCulture, out value))
          return value;
        else if (!defaultValue.HasValue)
          throw new InvalidOperationException();
      }
      catch (Exception)
      {
        if (!defaultValue.HasValue)
          throw;
      }
      return defaultValue.Value;
    }

    /// <summary>
    /// Only a missing attribute (null) uses the default. An empty string is returned as it is.
    /// </summary>
    public static string GetAttributeAsString(this XmlReader reader, string attributeName, string defaultValue)
    {
      try
      {
        string result = reader.GetAttribute(attributeName);
        if (result == null)
        {
          if (defaultValue == null)
            throw new InvalidOperationException();
          else
            return defaultValue;
        }
        return result;
      }
      catch (Exception)
      {
        if (defaultValue == null)
          throw;
      }
      return defaultValue;
    }

    public static long GetAttributeAsInt64(this XmlReader reader, string attributeName)
    {
      // No default, so a missing or invalid value throws.
      return reader.GetAttributeAsInt64(attributeName, null);
    }

    public static long GetAttributeAsInt64(this XmlReader reader, string attributeName, long? defaultValue)
    {
      try
      {
        long value = 0;
        // Unlike the Int32 readers, this parse uses the current culture and plain integer style,
        // so "1,000" fails here.
        if (long.TryParse(reader.GetAttribute(attributeName), out value))
          return value;
        else if (!defaultValue.HasValue)
          throw new InvalidOperationException();
      }
      catch (Exception)
      {
        if (!defaultValue.HasValue)
          throw;
      }
      return defaultValue.Value;
    }

    public static DateTime GetAttributeAsInvariantDateTime(this XmlReader reader, string attributeName, DateTimeStyles style, DateTime? defaultValue)
    {
      try
      {
        DateTime value;
        // The style argument decides how text without an offset is treated, for example assumed to
        // be local or universal time.
        if (DateTime.TryParse(reader.GetAttribute(attributeName), CultureInfo.InvariantCulture, style, out value))
          return value;
        else if (!defaultValue.HasValue)
          throw new InvalidOperationException();
      }
      catch (Exception)
      {
        if (!defaultValue.HasValue)
          throw;
      }
      return defaultValue.Value;
    }

    public static void WriteAttributeString(this XmlWriter writer, string elementName, Enum value)
    {
      // Enum.ToString writes the member name, or comma-separated names for combined flags, which
      // GetAttributeAsEnum parses back.
      writer.WriteAttributeString(elementName, value.ToString());
    }

    public static void WriteAttributeString(this XmlWriter writer, string attributeName, int value)
    {
      writer.WriteAttributeString(attributeName, value.ToString(CultureInfo.InvariantCulture));
    }

    public static void WriteElementString(this XmlWriter writer, string elementName, int value)
    {
      writer.WriteElementString(elementName, value.ToString(CultureInfo.InvariantCulture));
    }

    public static void WriteElementString(this XmlWriter writer, string elementName, bool value)
    {
      // bool.ToString gives "True"/"False". Lower-casing produces "true"/"false", which
      // bool.TryParse reads back case-insensitively.
      writer.WriteElementString(elementName, value.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());
    }

    public static void WriteAttributeString(this XmlWriter writer, string attributeName, bool value)
    {
      writer.WriteAttributeString(attributeName, value.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());
    }

    public static void WriteElementString(this XmlWriter writer, string elementName, object value)
    {
      // A null value becomes an empty element instead of throwing on ToString.
      if (value == null)
        value = string.Empty;
      writer.WriteElementString(elementName, value.ToString());
    }

    public static void WriteElementString(this XmlWriter writer, string elementName, long value)
    {
      writer.WriteElementString(elementName, value.ToString(CultureInfo.InvariantCulture));
    }

    public static void WriteAttributeString(this XmlWriter writer, string attributeName, long value)
    {
      writer.WriteAttributeString(attributeName, value.ToString(CultureInfo.InvariantCulture));
    }

    public static void WriteAttributeString(this XmlWriter writer, string attributeName, DateTime value)
    {
      // The invariant general format writes month/day/year and 24-hour time to the second.
      // Fractions of a second and DateTimeKind are lost, so the style passed when reading decides
      // the result.
      writer.WriteAttributeString(attributeName, value.ToString(CultureInfo.InvariantCulture));
    }
  }
}

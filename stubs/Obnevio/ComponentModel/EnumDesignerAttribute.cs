// Stands in for the maker's general library: Obnevio.ComponentModel.EnumDesignerAttribute, which
// names the type that stands for an enum value (used to create objects by value).
using System;

namespace Obnevio.ComponentModel
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class EnumDesignerAttribute : Attribute
    {
        public EnumDesignerAttribute(Type designerType, Type designerBaseType)
        {
            DesignerTypeName = designerType.AssemblyQualifiedName;
        }

        public string DesignerTypeName { get; private set; }
    }

    /// <summary>
    /// Resolves type names written in settings.
    /// </summary>
    public static class TypeGetter
    {
        public static Type GetType(string typeName)
        {
            return string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName, false);
        }
    }
}

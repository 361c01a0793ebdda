using System;
using System.ComponentModel;
using System.Reflection;

namespace MiteTec.Model.Enumerations
{
    /// <summary>
    /// Reads the [Description] texts of an enumeration's members.
    /// </summary>
    public static class EnumUtil<T>
    {
        /// <summary>
        /// The member's [Description] text, or its name when it has none.
        /// </summary>
        public static string GetEnumAsString(T value)
        {
            string name = value.ToString();
            FieldInfo field = typeof(T).GetField(name);
            DescriptionAttribute attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute == null ? name : attribute.Description;
        }

        /// <summary>
        /// The name of the member whose [Description] text matches, or null when none does.
        /// </summary>
        public static string GetEnumValueStringFromDescription(string description, bool ignoreCase)
        {
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (attribute != null && string.Compare(attribute.Description, description, ignoreCase) == 0)
                {
                    return field.Name;
                }
            }
            return null;
        }
    }
}

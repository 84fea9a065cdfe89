using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;

namespace BradaRio.Utilities
{
    /// <summary>
    /// Usage on enums:
    ///
    /// public enum YesNo
    /// {
    ///    [LocalizedDescriptionAttribute(typeof(Enums), "Yes")] // Enum resources are located in the Resources.Enums class
    ///    [Description("Yes")] // If no localized string is found (or if using the simple Description attribute) the enum name is used
    ///    Yes,
    ///
    ///    [LocalizedDescriptionAttribute(typeof(Enums), "No")]
    ///    [Description("No")]
    ///    No,
    ///
    ///    [LocalizedDescriptionAttribute(typeof(Enums), "Maybe")]
    ///    [Description("Maybe")]
    ///    Maybe
    /// }
    /// </summary>
    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceKey;
        private readonly ResourceManager _resource;
        /// <summary>
        /// The static cache is shared by every attribute instance without locking. Concurrent first
        /// use with the same type can make Add throw on a duplicate key.
        /// </summary>
        private static readonly Dictionary<Type, ResourceManager> TypeResourceManagers = new Dictionary<Type, ResourceManager>();

        /// <summary>
        /// type is the resource class whose manifest holds the strings, and prop is the resource
        /// key.
        /// </summary>
        public LocalizedDescriptionAttribute(Type type, string prop)
        {
            if (TypeResourceManagers.ContainsKey(type))
            {
                _resource = TypeResourceManagers[type];
            }
            else
            {
                _resource = new ResourceManager(type);
                TypeResourceManagers.Add(type, _resource);
            }

            _resourceKey = prop;
        }
        
        /// <summary>
        /// Looked up on every read, so it follows the current UI culture. A missing key shows as
        /// [[key]] rather than an empty text, making gaps visible.
        /// </summary>
        public override string Description => _resource.GetString(_resourceKey) ?? ("[[" + _resourceKey + "]]");
    }
}

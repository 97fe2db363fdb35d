using System;
using System.Collections.Generic;

namespace BriroFen.Common.Services.Configuration
{
    /// <summary>
    /// Each subclass needs a public parameterless constructor, because GetId creates an instance to
    /// learn the Id.
    /// </summary>
    public abstract class ConfigurationBase
    {
        // dictionary to keep track of which entity type has a guid
        private static Dictionary<string, Guid> identifiers = new Dictionary<string, Guid>();

        public abstract Guid Id { get; }

        public ConfigurationBase()
        {
            // add this type to the guid tracker
            AddIdentifier(this);
        }

        public DateTime LastSaved { get; set; }

        //By default, all public members of an object that can be read or written to
        //are serialized. If you do not want a public member serialized, apply the System.Xml.Serialization.XmlIgnoreAttribute
        //attribute to the member.
        [System.Xml.Serialization.XmlIgnore]
        public DateTime LastRead { get; set; }

        // Will load up an instance of a class to get its guid.
        public static Guid GetId(Type type)
        {
            // Creating an instance runs the base constructor, which records the Id, so the lookup
            // below then succeeds.
            if (!identifiers.ContainsKey(type.FullName))
            {
                Activator.CreateInstance(type);
            }

            return identifiers[type.FullName];
        }

        // Adds an identifier to the GUID lookup. Called from the constructor of ConfigurationBase.
        private static void AddIdentifier(ConfigurationBase baseConfig)
        {
            // Only the first instance of a type records its Id. Later instances never change the
            // entry.
            if (!identifiers.ContainsKey(baseConfig.GetType().FullName))
            {
                identifiers[baseConfig.GetType().FullName] = baseConfig.Id;
            }
        }
    }
}

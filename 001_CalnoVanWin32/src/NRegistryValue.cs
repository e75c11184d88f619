using System;
using System.Globalization;
using Microsoft.Win32;

namespace CalnoVan
{
    /// <summary>
    /// A named value of a registry key, with the value returned while it is not set.
    /// </summary>
    public class NRegistryValue
    {
        private readonly NRegistryKey m_Key;
        private readonly string m_Name;
        private readonly RegistryValueKind m_Kind;
        private readonly object m_DefaultValue;

        public NRegistryValue(NRegistryKey key, string name, RegistryValueKind kind, object defaultValue)
        {
            m_Key = key;
            m_Name = name;
            m_Kind = kind;
            m_DefaultValue = defaultValue;
        }

        /// <summary>
        /// The value as text (the default value while the key or the value is missing); setting
        /// it writes the value with this value's kind, creating the key if needed.
        /// </summary>
        public string StringValue
        {
            get
            {
                object value = Registry.GetValue(m_Key.Name, m_Name, null);
                return Convert.ToString(value ?? m_DefaultValue, CultureInfo.InvariantCulture);
            }
            set
            {
                Registry.SetValue(m_Key.Name, m_Name, value, m_Kind);
            }
        }
    }
}

using Microsoft.Win32;

namespace RPCWebOpener
{
    public class ModifyRegistry
    {
        /// <summary>
        /// Creates subKey under baseKey as needed and sets its value of that name.
        /// </summary>
        public void Write(string name, string value, RegistryKey baseKey, string subKey)
        {
            using (RegistryKey key = baseKey.CreateSubKey(subKey))
            {
                key.SetValue(name, value);
            }
        }
    }
}

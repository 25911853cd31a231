using System.Text;

namespace RPCWebOpener
{
    /// <summary>
    /// An INI file kept as UTF-16 text, for values in any script (HostDesc.ini).
    /// </summary>
    public class IniFileForUnicode : IniFile
    {
        protected override Encoding FileEncoding => Encoding.Unicode;

        public IniFileForUnicode(string name) : base(name)
        {
        }

        public void WriteUnicode(string key, string value, string section)
        {
            Write(key, value, section);
        }
    }
}

/*
 * Stand-in for the INI-file helper (Ini.IniFile) that WCExpress uses for its Setup.ini: reads and
 * writes one key of one section, through the served ini-parser package. A missing file or key reads
 * as an empty string; writing creates the file.
 */
using System.IO;
using IniParser;
using IniParser.Model;

namespace Ini
{
    public class IniFile
    {
        public string path;

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            IniData data = Read();
            data.Sections.AddSection(Section);
            data[Section][Key] = Value;
            new FileIniDataParser().WriteFile(path, data);
        }

        public string IniReadValue(string Section, string Key)
        {
            KeyDataCollection keys = Read()[Section];
            return keys?[Key] ?? "";
        }

        private IniData Read()
        {
            return File.Exists(path) ? new FileIniDataParser().ReadFile(path) : new IniData();
        }
    }
}

// Stand-in for MelonLoader: the attributes the loader reads, MelonMod with its logger, and preferences
// saved for real to UserData/MelonPreferences.cfg, one TOML table a category.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Tomlet;
using Tomlet.Models;

namespace MelonLoader
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class MelonInfoAttribute : Attribute
    {
        /// <summary>
        /// Version and author are dropped in this stub, whereas MelonLoader's attribute keeps them
        /// as properties.
        /// </summary>
        public MelonInfoAttribute(Type type, string name, string version, string author)
        {
            SystemType = type;
            Name = name;
        }

        public Type SystemType { get; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class MelonGameAttribute : Attribute
    {
        /// <summary>
        /// Both arguments are ignored here; MelonLoader's attribute stores the developer and game
        /// name.
        /// </summary>
        public MelonGameAttribute(string developer, string name)
        {
        }
    }

    public abstract class MelonMod
    {
        protected MelonMod()
        {
            LoggerInstance = new MelonLogger.Instance(GetType().Assembly.GetCustomAttribute<MelonInfoAttribute>().Name);
        }

        public MelonLogger.Instance LoggerInstance { get; }

        public virtual void OnInitializeMelon() { }
        public virtual void OnSceneWasInitialized(int buildIndex, string sceneName) { }
        public virtual void OnUpdate() { }
        public virtual void OnLateUpdate() { }
    }

    public static class MelonLogger
    {
        public class Instance
        {
            private readonly string _name;

            public Instance(string name)
            {
                _name = name;
            }

            public void Msg(string text) => Console.WriteLine($"[{_name}] {text}");
        }
    }

    public static class MelonPreferences
    {
        private const string FilePath = "UserData/MelonPreferences.cfg";
        private static readonly Dictionary<string, TomlTable> Categories = new Dictionary<string, TomlTable>();

        public static MelonPreferences_Category CreateCategory(string identifier)
        {
            TomlDocument saved = File.Exists(FilePath) ? TomlParser.ParseFile(FilePath) : TomlDocument.CreateEmpty();
            TomlTable table = saved.ContainsKey(identifier) ? saved.GetSubTable(identifier) : new TomlTable();
            table.ForceNoInline = true;
            Categories[identifier] = table;
            return new MelonPreferences_Category(table);
        }

        public static void Save()
        {
            TomlDocument document = TomlDocument.CreateEmpty();
            foreach (KeyValuePair<string, TomlTable> category in Categories)
                document.PutValue(category.Key, category.Value);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, document.SerializedValue);
        }
    }

    public class MelonPreferences_Category
    {
        private readonly TomlTable _table;

        internal MelonPreferences_Category(TomlTable table)
        {
            _table = table;
        }

        /// <summary>
        /// The description is ignored in this stub, unlike MelonLoader, which keeps it on the
        /// entry.
        /// </summary>
        public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T default_value, string description = null)
        {
            var entry = new MelonPreferences_Entry<T>(_table, identifier);
            entry.Value = _table.ContainsKey(identifier) ? TomletMain.To<T>(_table.GetValue(identifier)) : default_value;
            return entry;
        }
    }

    public class MelonPreferences_Entry<T>
    {
        private readonly TomlTable _table;
        private readonly string _identifier;
        private T _value;

        internal MelonPreferences_Entry(TomlTable table, string identifier)
        {
            _table = table;
            _identifier = identifier;
        }

        // Kept in its category's table too, which Save writes out.
        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                _table.PutValue(_identifier, TomletMain.ValueFrom(value));
            }
        }
    }
}

// Stand-in for the BepInEx mod loader: turns setting values into the text stored in the config file and back.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace BepInEx.Configuration
{
    public static class TomlTypeConverter
    {
        /// <summary>
        /// True for string, bool, int, any enum (KeyCode included),
        /// Color and KeyboardShortcut.
        /// </summary>
        public static bool CanConvert(Type type)
        {
            if (type == null)
            {
                return false;
            }
            // BepInEx also converts Vector2, Vector3, Vector4 and Quaternion; this stub rejects
            // them as unsupported.
            if (type.IsEnum || type == typeof(string) || type == typeof(bool) || type == typeof(Color) || type == typeof(KeyboardShortcut))
            {
                return true;
            }
            return IsNumber(type);
        }

        public static string ConvertToString(object value, Type valueType)
        {
            CheckSupported(valueType);
            if (value == null)
            {
                return "";
            }
            if (valueType == typeof(string))
            {
                return Escape((string)value);
            }
            if (valueType == typeof(bool))
            {
                return (bool)value ? "true" : "false";
            }
            if (valueType == typeof(Color))
            {
                return ColorUtility.ToHtmlStringRGBA((Color)value);
            }
            if (valueType == typeof(KeyboardShortcut))
            {
                return ((KeyboardShortcut)value).Serialize();
            }
            if (valueType.IsEnum)
            {
                return value.ToString();
            }
            return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
        }

        /// <summary>Parses file text; throws FormatException (or another exception) when it does not parse.</summary>
        public static object ConvertToValue(string value, Type valueType)
        {
            CheckSupported(valueType);
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            if (valueType == typeof(string))
            {
                return Unescape(value);
            }
            string text = value.Trim();
            if (valueType == typeof(bool))
            {
                return bool.Parse(text);
            }
            if (valueType == typeof(Color))
            {
                if (!ColorUtility.TryParseHtmlString("#" + text.TrimStart('#'), out Color color))
                {
                    throw new FormatException("'" + text + "' is not a colour.");
                }
                return color;
            }
            if (valueType == typeof(KeyboardShortcut))
            {
                KeyboardShortcut shortcut = KeyboardShortcut.Deserialize(text);
                if (shortcut.MainKey == KeyCode.None && text.Length > 0 && !text.Equals("None", StringComparison.OrdinalIgnoreCase) && !text.Equals("Not set", StringComparison.OrdinalIgnoreCase))
                {
                    throw new FormatException("'" + text + "' is not a keyboard shortcut.");
                }
                return shortcut;
            }
            if (valueType.IsEnum)
            {
                return Enum.Parse(valueType, text, true);
            }
            return Convert.ChangeType(text, valueType, CultureInfo.InvariantCulture);
        }

        public static T ConvertToValue<T>(string value)
        {
            return (T)ConvertToValue(value, typeof(T));
        }

        private static bool IsNumber(Type type)
        {
            // Only int counts as a number here. BepInEx's converter also handles float, double,
            // long and the other numeric types, which this stub rejects.
            return type == typeof(int);
        }

        private static void CheckSupported(Type valueType)
        {
            if (!CanConvert(valueType))
            {
                throw new ArgumentException("Type " + valueType + " is not supported by the config system.", nameof(valueType));
            }
        }

        /// <summary>Backslashes, line breaks and tabs become \\, \n, \r and \t so a value stays on one line.</summary>
        private static string Escape(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
        }

        private static string Unescape(string value)
        {
            StringBuilder result = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (c == '\\' && i + 1 < value.Length)
                {
                    char next = value[i + 1];
                    switch (next)
                    {
                        case '\\': result.Append('\\'); i++; continue;
                        case 'n': result.Append('\n'); i++; continue;
                        case 'r': result.Append('\r'); i++; continue;
                        case 't': result.Append('\t'); i++; continue;
                    }
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}

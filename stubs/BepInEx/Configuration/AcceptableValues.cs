// Stand-in for the BepInEx mod loader: the limits a setting's value can be held to.
using System;

namespace BepInEx.Configuration
{
    public abstract class AcceptableValueBase
    {
        protected AcceptableValueBase(Type valueType)
        {
            ValueType = valueType;
        }

        /// <summary>The setting type these limits apply to.</summary>
        public Type ValueType { get; }

        /// <summary>Returns the value itself when it is acceptable, else the nearest acceptable value.</summary>
        public abstract object Clamp(object value);

        /// <summary>The comment line written above the setting in the file.</summary>
        public abstract string ToDescriptionString();

        internal static string Format(object value)
        {
            return value != null && TomlTypeConverter.CanConvert(value.GetType())
                ? TomlTypeConverter.ConvertToString(value, value.GetType())
                : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public AcceptableValueRange(T minValue, T maxValue) : base(typeof(T))
        {
            if (minValue == null || maxValue == null || maxValue.CompareTo(minValue) < 0)
            {
                throw new ArgumentException("The range needs a minimum that is not above the maximum.");
            }
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public virtual T MinValue { get; }

        public virtual T MaxValue { get; }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0)
            {
                return MinValue;
            }
            if (MaxValue.CompareTo(value) < 0)
            {
                return MaxValue;
            }
            return value;
        }

        public override string ToDescriptionString()
        {
            return "# Acceptable value range: From " + Format(MinValue) + " to " + Format(MaxValue);
        }
    }
}

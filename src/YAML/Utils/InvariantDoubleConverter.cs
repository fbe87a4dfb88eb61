/*
 * Lets YamlDotNet read and write double and double? values with a dot as the decimal separator,
 * whatever the system locale.
 */
using System;
using System.Globalization;
using YamlDotNet.Serialization;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;

namespace MagicalMounts.YAML.Utils
{
    public class InvariantDoubleConverter : IYamlTypeConverter
    {
        public bool Accepts(Type type)
        {
            return type == typeof(double) || type == typeof(double?);
        }

        public object ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
        {
            var scalar = parser.Consume<Scalar>();
            
            // An empty scalar gives null for double? and 0 for double, and the same happens when
            // both parse attempts below fail.
            if (string.IsNullOrEmpty(scalar.Value))
            {
                return type == typeof(double?) ? (double?)null : 0d;
            }
            
            if (double.TryParse(scalar.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
            {
                return result;
            }
            
            // NumberStyles.Float allows no thousands separator, so "1,5" fails the first attempt
            // and parses here as 1.5.
            string fixedValue = scalar.Value.Replace(',', '.');
            if (double.TryParse(fixedValue, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            
            return type == typeof(double?) ? (double?)null : 0d;
        }

        public void WriteYaml(IEmitter emitter, object value, Type type, ObjectSerializer serializer)
        {
            if (value == null)
            {
                // Writes an empty plain scalar, which ReadYaml turns back into null for double?.
                emitter.Emit(new Scalar(null, null, "", ScalarStyle.Plain, true, false));
                return;
            }

            double doubleValue = (double)value;
            string formatted = doubleValue.ToString(CultureInfo.InvariantCulture);
            emitter.Emit(new Scalar(null, null, formatted, ScalarStyle.Plain, true, false));
        }
    }
}

using System;
using System.Globalization;
using YamlDotNet.Serialization;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;

namespace MagicalMounts.YAML.Utils
{
    /// <summary>
    /// Reads and writes float and float? with a dot decimal separator, whatever the system culture.
    /// </summary>
    public class InvariantFloatConverter : IYamlTypeConverter
    {
        public bool Accepts(Type type)
        {
            return type == typeof(float) || type == typeof(float?);
        }

        /// <summary>
        /// Never throws on bad text: empty or unparsable values become null for float? and 0 for
        /// float.
        /// </summary>
        public object ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
        {
            var scalar = parser.Consume<Scalar>();
            
            // Handle empty values - return null for nullable float, 0 for regular float
            if (string.IsNullOrEmpty(scalar.Value))
            {
                return type == typeof(float?) ? (float?)null : 0f;
            }
            
            // ALWAYS parse with InvariantCulture (dot)
            if (float.TryParse(scalar.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float result))
            {
                return result;
            }
            
            // Fallback: replace comma with dot if InvariantCulture parsing failed
            string fixedValue = scalar.Value.Replace(',', '.');
            if (float.TryParse(fixedValue, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            
            // Last resort: return null for nullable, 0 for regular
            return type == typeof(float?) ? (float?)null : 0f;
        }

        public void WriteYaml(IEmitter emitter, object value, Type type, ObjectSerializer serializer)
        {
            if (value == null)
            {
                emitter.Emit(new Scalar(null, null, "", ScalarStyle.Plain, true, false));
                return;
            }

            // Unboxing also works for float?, since a non-null float? is boxed as a plain float.
            float floatValue = (float)value;
            
            // ALWAYS use InvariantCulture (dot) for consistent formatting
            string formatted = floatValue.ToString(CultureInfo.InvariantCulture);
            
            emitter.Emit(new Scalar(null, null, formatted, ScalarStyle.Plain, true, false));
        }
    }
}

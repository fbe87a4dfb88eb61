/*
 * Reads and writes YAML scalars for int and nullable int with invariant culture. ReadYaml consumes
 * one scalar and tries an integer parse, then a float parse with commas read as periods, then
 * falls back to null or zero; WriteYaml emits invariant text, or an empty plain scalar for null,
 * which ReadYaml maps back to null or zero.
 */
using System;
using System.Globalization;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace MagicalMounts.YAML.Utils;

public class InvariantIntConverter : IYamlTypeConverter
{
    public bool Accepts(Type type)
    {
        return type == typeof(int) || type == typeof(int?);
    }

    public object ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
    {
        var scalar = parser.Consume<Scalar>();

        // Handle empty values
        if (string.IsNullOrEmpty(scalar.Value))
        {
            return type == typeof(int?) ? (int?)null : 0;
        }

        // Parse with InvariantCulture
        if (int.TryParse(scalar.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result))
        {
            return result;
        }

        // Handle potential decimal values being parsed as int
        if (float.TryParse(scalar.Value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var floatResult))
        {
            // The cast truncates toward zero, so "2.7" gives 2, "-2.7" gives -2 and "1,5" gives 1.
            return (int)floatResult;
        }

        // Return 0 if all parsing attempts fail
        return type == typeof(int?) ? (int?)null : 0;
    }

    public void WriteYaml(IEmitter emitter, object value, Type type, ObjectSerializer serializer)
    {
        if (value == null)
        {
            emitter.Emit(new Scalar(null, null, "", ScalarStyle.Plain, true, false));
            return;
        }

        var intValue = (int)value;
        emitter.Emit(new Scalar(null, null, intValue.ToString(CultureInfo.InvariantCulture), ScalarStyle.Plain, true, false));
    }
}

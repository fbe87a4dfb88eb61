/*
 * Reads and writes YAML scalars for decimal and nullable decimal with invariant culture, so a file
 * written under one locale reads back the same under another. ReadYaml consumes one scalar, tries
 * an invariant parse, retries with commas turned into periods, then falls back to null or zero;
 * WriteYaml emits invariant text, or an empty plain scalar for null, which ReadYaml maps back to
 * null or zero.
 */
using System;
using System.Globalization;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace MagicalMounts.YAML.Utils;

public class InvariantDecimalConverter : IYamlTypeConverter
{
    public bool Accepts(Type type)
    {
        return type == typeof(decimal) || type == typeof(decimal?);
    }

    public object ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
    {
        var scalar = parser.Consume<Scalar>();

        // Handle empty values
        if (string.IsNullOrEmpty(scalar.Value))
        {
            return type == typeof(decimal?) ? (decimal?)null : 0M;
        }

        // Parse with InvariantCulture
        if (decimal.TryParse(scalar.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
        {
            return result;
        }

        // If parsing fails, try replacing commas with periods
        var normalized = scalar.Value.Replace(',', '.');
        // NumberStyles.Float allows no thousands separator, so "1,5" fails the first parse and
        // parses here as 1.5.
        if (decimal.TryParse(normalized, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }

        // Return 0 if all parsing attempts fail
        return type == typeof(decimal?) ? (decimal?)null : 0M;
    }

    public void WriteYaml(IEmitter emitter, object value, Type type, ObjectSerializer serializer)
    {
        if (value == null)
        {
            emitter.Emit(new Scalar(null, null, "", ScalarStyle.Plain, true, false));
            return;
        }

        var decimalValue = (decimal)value;
        emitter.Emit(new Scalar(null, null, decimalValue.ToString(CultureInfo.InvariantCulture), ScalarStyle.Plain, true, false));
    }
}

using YamlDotNet.Serialization;

namespace MagicalMounts.YAML.Utils;

public static class YamlHelper
{
    /// <summary>
    /// Creates a Serializer Builder with all invariant culture converters registered
    /// </summary>
    public static SerializerBuilder CreateSerializerBuilder()
    {
        // The serializer and deserializer register the same four converters, so values written out
        // read back in the same invariant format.
        return new SerializerBuilder()
            .WithTypeConverter(new InvariantFloatConverter())
            .WithTypeConverter(new InvariantDoubleConverter())
            .WithTypeConverter(new InvariantDecimalConverter())
            .WithTypeConverter(new InvariantIntConverter());
    }

    /// <summary>
    /// Creates a Deserializer Builder with all invariant culture converters registered
    /// </summary>
    public static DeserializerBuilder CreateDeserializerBuilder()
    {
        // Use this builder to read any file written with CreateSerializerBuilder.
        return new DeserializerBuilder()
            .WithTypeConverter(new InvariantFloatConverter())
            .WithTypeConverter(new InvariantDoubleConverter())
            .WithTypeConverter(new InvariantDecimalConverter())
            .WithTypeConverter(new InvariantIntConverter());
    }
}

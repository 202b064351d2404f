// Stand-in for two helpers of the LitJson copy the game was written against (not that library):
// JsonWriter.WriteProperty, which the LitJson NuGet package lacks, written on top of its
// WritePropertyName and Write.
namespace LitJson.Extensions
{
    public static class JsonWriterExtensions
    {
        public static void WriteProperty(this JsonWriter writer, string name, double value)
        {
            writer.WritePropertyName(name);
            writer.Write(value);
        }

        public static void WriteProperty(this JsonWriter writer, string name, long value)
        {
            writer.WritePropertyName(name);
            writer.Write(value);
        }
    }
}

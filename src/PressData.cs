/*
 * Gzip-decompresses a byte array and deserializes it with BinaryFormatter; the cast throws if the
 * stored object is not a T.
 */
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;

public static class PressData
{
    /// <summary>
    /// 解压并反序列化
    /// </summary>
    public static T DescSerialization<T>(byte[] bytes)
    {
        using (GZipStream zip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
        {
            return (T)new BinaryFormatter().Deserialize(zip);
        }
    }
}

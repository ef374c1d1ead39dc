/*
 * Turns an object graph into gzip-compressed BinaryFormatter bytes and back. Serialize formats and
 * then compresses, while DeSerialize decompresses and then formats, so the two are meant to be
 * used as a pair. Compress and Decompress are plain gzip wrappers over in-memory streams.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;

namespace BetterUI;

internal static class ObjectSerialize {
  public static byte[] Serialize(this object obj) {
    // A null object yields null rather than an empty array.
    if (obj == null)
      return null;
    using MemoryStream memoryStream = new MemoryStream();
    BinaryFormatter binaryFormatter = new BinaryFormatter();
    binaryFormatter.Serialize(memoryStream, obj);
    return Compress(memoryStream.ToArray());
  }

  public static object DeSerialize(this byte[] arrBytes) {
    using MemoryStream memoryStream = new MemoryStream();
    BinaryFormatter binaryFormatter = new BinaryFormatter();
    byte[] input = Decompress(arrBytes);
    memoryStream.Write(input, 0, input.Length);
    // Writing leaves the position at the end, so the stream must be rewound or Deserialize would
    // find nothing to read.
    memoryStream.Seek(0L, SeekOrigin.Begin);
    return binaryFormatter.Deserialize(memoryStream);
  }

  public static byte[] Compress(byte[] input) {
    using MemoryStream memoryStream = new MemoryStream();
    // The gzip stream must be disposed before ToArray so its trailing data is flushed; ToArray
    // still works after disposal closes the memory stream.
    using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Compress)) {
      gZipStream.Write(input, 0, input.Length);
    }
    return memoryStream.ToArray();
  }

  public static byte[] Decompress(byte[] input) {
    using MemoryStream memoryStream = new MemoryStream();
    using MemoryStream stream = new MemoryStream(input);
    using (GZipStream gZipStream = new GZipStream(stream, CompressionMode.Decompress)) {
      gZipStream.CopyTo(memoryStream);
    }
    return memoryStream.ToArray();
  }
}

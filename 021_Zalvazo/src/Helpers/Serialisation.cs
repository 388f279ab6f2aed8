/*
 * Converts objects to and from BinaryFormatter bytes in a MemoryStream, and streams to and from
 * Base64 text, with two composite methods chaining both steps. Serialising and deserialising
 * failures are caught and reported as null or default(T). Several methods close the stream they
 * are given, so callers cannot reuse it afterwards.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Zalvazo.Helpers
{
    internal static class Serialisation
    {
        // Serialise an object, returning a memory stream with the data.
        public static MemoryStream SerialiseToMemoryStream<T>(T objectToSerialise)
        {
            BinaryFormatter iFormatter = new BinaryFormatter();
            MemoryStream memoryStream = new MemoryStream();

            try
            {
                iFormatter.Serialize(memoryStream, objectToSerialise);
                // Rewinding lets the caller read from the start rather than from the written end.
                memoryStream.Position = 0;
            }
            catch
            {
                memoryStream.Close();
                return null;
            }

            return memoryStream;
        }
        
        // Returns the object of the given type deserialised from the memory stream.

        public static T DeserialiseMemoryStream<T>(MemoryStream memoryStreamToDeserialise)
        {
            BinaryFormatter iFormatter = new BinaryFormatter();

            try
            {
                // Rewinds first so a stream left at its end still deserialises; the stream is
                // closed only on success.
                memoryStreamToDeserialise.Position = 0;
                T tempObject = (T)iFormatter.Deserialize(memoryStreamToDeserialise);
                memoryStreamToDeserialise.Close();
                return tempObject;
            }
            catch
            {
                return default(T);
            }
        }

        public static MemoryStream ConvertBase64ToMemoryStream(string base64DataString)
        {
            // Malformed Base64 makes Convert.FromBase64String throw, and nothing here catches it.
            MemoryStream memStream = new MemoryStream(Convert.FromBase64String(base64DataString));
            return memStream;
        }
        
        public static string ConvertMemoryStreamToBase64(MemoryStream memoryStream)
        {
            try
            {
                byte[] dataByteArray = new byte[memoryStream.Length];
                memoryStream.Read(dataByteArray, 0, dataByteArray.Length);
                memoryStream.Close();
                return Convert.ToBase64String(dataByteArray);
            }
            catch
            {
                return null;
            }
        }
        
        public static T DeserialiseBase64StringToObject<T>(string base64DataString)
        {
            return DeserialiseMemoryStream<T>(ConvertBase64ToMemoryStream(base64DataString));
        }
        
        public static string SerialiseObjectAsBase64String<T>(T ObjectToSerialise)
        {
            // If serialisation fails, the null stream makes ConvertMemoryStreamToBase64 throw
            // inside its try block, so the result is null.
            return ConvertMemoryStreamToBase64(SerialiseToMemoryStream<T>(ObjectToSerialise));
        }
    }
}

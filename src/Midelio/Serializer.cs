using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Midelio
{
    /// <summary>
    /// The serializer basically encodes an object and saves it to a file.
    /// For that to work, the object you want saved needs to be marked as [Serializable]
    /// You can also mark individual variables as [NonSerialized] if you dont want them saved.
    /// </summary>
    public static class Serializer
    {
        // Converts a C# Object into a byte array
        public static byte[] SerializeObject<_T>(_T objectToSerialize)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(memoryStream, objectToSerialize);
            memoryStream.Position = 0;
            return memoryStream.ToArray();
        }

        //Converts a byte array into a C# object.
        public static _T DeserializeObject<_T>(byte[] dataStream)
        {
            MemoryStream memoryStream = new MemoryStream(dataStream);
            memoryStream.Position = 0;
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            return (_T)binaryFormatter.Deserialize(memoryStream);
        }

        //Serializes the given object and writes it to the specified file.
        public static void SaveSerializableObjectToFile<_T>(_T serializableObjectToSave, string path)
        {
            File.WriteAllBytes(path, SerializeObject(serializableObjectToSave));
        }

        //Checks if a specified file exists and returns it as an object of the given type.
        //If it doesnt exist, it returns a default object of that type.
        public static _T LoadSerializableObjectFromFile<_T>(string path)
        {
            if (File.Exists(path))
            {
                return DeserializeObject<_T>(File.ReadAllBytes(path));
            }
            else
            {
                return default(_T);
            }
        }
    }
}

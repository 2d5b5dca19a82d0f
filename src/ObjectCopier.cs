/*
 * Deep-copies an object by binary-serializing it into a memory stream and deserializing it back.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public static class ObjectCopier{

	public static T Clone<T>(T source){
		// The check uses T itself and runs before the null test, so even a null source of a
		// non-serializable T throws.
		if (!typeof(T).IsSerializable){
			throw new ArgumentException("The type must be serializable.", "source");
		}
  
		if (Object.ReferenceEquals(source, null)){
			return default(T);
		}
  
		IFormatter formatter = new BinaryFormatter();
		Stream stream = new MemoryStream();
		using (stream){
			formatter.Serialize(stream, source);
			stream.Seek(0, SeekOrigin.Begin);
			return (T)formatter.Deserialize(stream);
		}
	}
}

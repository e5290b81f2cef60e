/*
 * Writes any object to a stream through protobuf-net's non-generic serializer.
 */
using System.IO;

//protobuf序列化
public class ProtobufSerializer {
	public void Serialize(Stream dest, object instance){
		ProtoBuf.Serializer.NonGeneric.Serialize(dest, instance);
	}
}

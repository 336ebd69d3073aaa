/*
 * Deep-copies a TransformStruct by writing it to JSON with Json.NET and reading it back. A
 * contract resolver limits the copy to public instance fields, so properties and private fields
 * are not carried over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

public static class TransformStructExtensions
{
	// Serialises public fields only, as the engine's serialiser does.
	class FieldsResolver : DefaultContractResolver
	{
		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			return objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
		}
	}

	static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };

	public static TransformStruct CloneByJson(this TransformStruct t)
	{
		return JsonConvert.DeserializeObject<TransformStruct>(JsonConvert.SerializeObject(t, Settings), Settings);
	}
}

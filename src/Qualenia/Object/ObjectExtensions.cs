/*
 * Builds objects from type-name strings and checks whether such names resolve. It also wraps
 * Newtonsoft.Json serialization and case-insensitive enum parsing as extension methods.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Qualenia.Object;

namespace Qualenia.Object
{
    public static class ObjectExtensions
    {
        public static string TypeSearchAssemblies = null;
        
        public static object CreateFromString(string typename)
        {
           
            // Without an assembly-qualified name, Type.GetType only searches the calling assembly
            // and mscorlib, so the loop below scans every loaded assembly and stops at the first
            // one that knows the name.
            var targetType = Type.GetType(typename);
            
            if (targetType == null)
            {
                var allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (var assembly in allAssemblies)
                {
                    targetType = assembly.GetType(typename);
                    if (targetType != null)
                    {
                        break;
                    }
                }
            }
            if (targetType == null)
            {
                throw new ArgumentException("Unable to find type " + typename);

            }
            // Requires a public parameterless constructor; otherwise Activator throws.
            return Activator.CreateInstance(targetType);
        }

        public static bool TypeExists(string typename)
        {
            // Same resolution order as CreateFromString, but a name that resolves nowhere gives
            // false instead of an exception.
            var targetType = Type.GetType(typename);
            
            if (targetType == null)
            {
                var allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (var assembly in allAssemblies)
                {
                    targetType = assembly.GetType(typename);
                    if (targetType != null)
                    {
                        break;
                    }
                }
            }
            if (targetType == null)
            {
                return false;
            }

            return true;
        }

        public static T CreateFromString<T>(string typename)
        {
            // A resolved type that is not a T throws InvalidCastException here.
            return (T) CreateFromString(typename);
        }


        public static string SerializeJson(this object source)
        {
            return JsonConvert.SerializeObject(source);
        }

        public static string ToPrettyJson(this object source)
        {
            string jsonstr = JsonConvert.SerializeObject(source);
            // Round-tripping through JToken reformats the compact output, since JToken.ToString
            // indents by default.
            JToken token = JToken.Parse(jsonstr);
            return token.ToString();
        }
        
     
        public static T ToEnum<T>(this string value)
        {
            // Case is ignored, so "red" matches Red; an unknown name throws ArgumentException.
            return (T)Enum.Parse(typeof(T), value, true);
        }

        public static T DeSerializeJson<T>(this string source)
        {
            return JsonConvert.DeserializeObject<T>(source);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace LorviNia
{


    public static class ReflectionExtension
    {
        /// <summary>
        /// Used to find all instances of the type T within the target object.
        /// Only looks at EpicServerCore classes, doesn't go into classes from other namespaces
        /// </summary>
        /// <param name="obj"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static List<T> FindAllInstances<T>(this System.Object obj) where T:class
        {
            var exploredObjects = new HashSet<System.Object>();
            var list = new List<T>();
            FindAllInstances(obj, exploredObjects, list);    
            return list;
        }

        static void FindAllInstances<T>(System.Object value, HashSet<System.Object> exploredObjects, List<T> found) where T : class
        {
            if (value == null)
            {
                return;
            }
            
            if (exploredObjects.Contains(value))
            {
                return;
            }
            exploredObjects.Add(value);
            
            // don't explore inside strings!
            if (value is string)
            {
                return;
            }

            // parse ienumerables, otherwise go into the object
            var enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                foreach (var enumerableVal in enumerable)
                {
                    FindAllInstances(enumerableVal, exploredObjects, found);
                }
            }
            else
            {
                // we don't care about classes from other namespaces, don't explore these
                if (value.GetType().ToString().StartsWith("EpicServerCore") == false)
                {
                    return;
                }
                
                var casted = value as T;
                if (casted != null)
                {
                    found.Add(casted);
                }

                var type = value.GetType();
                PropertyInfo [] props = type.GetProperties(BindingFlags.GetProperty | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                foreach (var prop in props)
                {
                    if (prop.GetIndexParameters().Any())
                    {
                        continue;
                    }
                    var val = prop.GetValue(value, null);
                    FindAllInstances(val, exploredObjects, found);
                }
            }
        }
    }
}

/*
 * Reads a property or field through one API by checking MemberType and then using the member's
 * PropertyType or FieldType, and walks a type's base chain to collect instance properties. Any
 * member that is not a property is cast to FieldInfo, so other member kinds throw
 * InvalidCastException.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace VelviNia.Analytics {
    public static class MemberInfoUtils {
        public static bool IsGenericType(MemberInfo info) {
            return info.MemberType == MemberTypes.Property
                ? ((PropertyInfo)info).PropertyType.IsGenericType
                : ((FieldInfo)info).FieldType.IsGenericType;
        }

        /// <summary>
        /// This throws InvalidOperationException when the member's type is not generic, so check
        /// IsGenericType first.
        /// </summary>
        public static Type GetGenericTypeDefinition(MemberInfo info) {
            return info.MemberType == MemberTypes.Property
                ? ((PropertyInfo)info).PropertyType.GetGenericTypeDefinition()
                : ((FieldInfo)info).FieldType.GetGenericTypeDefinition();
        }

        public static Type[] GetGenericArguments(MemberInfo info) {
            return info.MemberType == MemberTypes.Property
                ? ((PropertyInfo)info).PropertyType.GetGenericArguments()
                : ((FieldInfo)info).FieldType.GetGenericArguments();
        }

        /// <summary>
        /// Properties are read with a null index array, so indexed properties throw
        /// TargetParameterCountException.
        /// </summary>
        public static object GetValue(MemberInfo info, object obj) {
            return info.MemberType == MemberTypes.Property
                ? ((PropertyInfo)info).GetValue(obj, null)
                : ((FieldInfo)info).GetValue(obj);
        }

        public static IEnumerable<MemberInfo> GetAllProperties(Type t) {
            foreach (PropertyInfo p in t.GetProperties(
                         BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
                yield return p;
            }
            // Base-type properties are yielded after the derived type's own, so inherited public
            // properties can appear more than once.
            if (t.BaseType != null) {
                foreach (MemberInfo m in GetAllProperties(t.BaseType)) {
                    yield return m;
                }
            }
        }
    }
}

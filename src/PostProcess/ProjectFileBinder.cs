using System;
using System.Runtime.Serialization;

namespace PostProcess
{
    /// <summary>
    /// Lets BinaryFormatter build only the types that project and observation files hold: the
    /// types of this assembly, primitives, strings, dates, enums, arrays of these, and the generic
    /// lists and dictionaries of these. Any other type in a file stops the read.
    /// </summary>
    public sealed class ProjectFileBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException(typeName);
            }
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                string name = type.GetGenericTypeDefinition().FullName;
                if (type.Assembly != typeof(ProjectFileBinder).Assembly && name != "System.Collections.Generic.List`1"
                    && name != "System.Collections.Generic.Dictionary`2" && !name.StartsWith("System.Collections.Generic.SortedList`2")
                    && name != "System.Collections.Generic.KeyValuePair`2"
                    && !(name.StartsWith("System.Collections.Generic.") && name.EndsWith("Comparer`1")))
                {
                    return false;
                }
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                    {
                        return false;
                    }
                }
                return true;
            }
            return type.Assembly == typeof(ProjectFileBinder).Assembly || type.IsPrimitive || type.IsEnum
                || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal) || type == typeof(TimeSpan);
        }
    }
}

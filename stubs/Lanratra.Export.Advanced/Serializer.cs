// Stand-in for the serializer of Lanratra's advanced export library, which reads the export configurations (.qec)
// that 061 loads. The format is XML: an element per property, named like it, holding the value as invariant text;
// an element per list item; and for an object whose property is declared as an interface or base class, a "type"
// attribute naming its class (full name, or assembly-qualified). Properties marked [XmlIgnore] are not read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Lanratra.Export.Advanced.Serializer
{
    public class Serializer
    {
        private readonly bool _withTypeNames;

        private Serializer(bool withTypeNames)
        {
            _withTypeNames = withTypeNames;
        }

        /// <summary>
        /// withTypeNames: the "type" attributes choose each object's class; without them every object is of
        /// its declared type.
        /// </summary>
        public static Serializer Default(bool withTypeNames) => new Serializer(withTypeNames);

        public T Deserialize<T>(string xml)
        {
            return (T)Read(XElement.Parse(xml), typeof(T));
        }

        private object Read(XElement element, Type declaredType)
        {
            var typeName = (string)element.Attribute("type");
            var type = _withTypeNames && typeName != null ? FindType(typeName) : declaredType;

            if (type == typeof(string) || type.IsPrimitive || type.IsEnum || type == typeof(Guid) ||
                type == typeof(DateTime) || type == typeof(decimal) || type == typeof(TimeSpan))
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(element.Value);

            var itemType = type.IsArray ? null : ListItemType(type);
            if (itemType != null)
            {
                var list = (IList)Activator.CreateInstance(type.IsInterface ? typeof(List<>).MakeGenericType(itemType) : type);
                foreach (var item in element.Elements())
                    list.Add(Read(item, itemType));
                return list;
            }

            var result = Activator.CreateInstance(type, true);
            foreach (var child in element.Elements())
            {
                var property = type.GetProperty(child.Name.LocalName, BindingFlags.Public | BindingFlags.Instance)
                               ?? throw new FormatException($"{type.Name} has no property {child.Name.LocalName}");
                if (property.IsDefined(typeof(XmlIgnoreAttribute), true) || !property.CanWrite)
                    continue;
                property.SetValue(result, Read(child, property.PropertyType));
            }
            return result;
        }

        private static Type ListItemType(Type type)
        {
            var listInterface = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
            return listInterface?.GetGenericArguments()[0];
        }

        private static Type FindType(string typeName)
        {
            return Type.GetType(typeName)
                   ?? AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(typeName)).FirstOrDefault(type => type != null)
                   ?? throw new FormatException($"Unknown type {typeName}");
        }
    }
}

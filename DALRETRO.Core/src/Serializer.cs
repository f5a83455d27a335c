/*
 * Serialize builds an element tree by recursion, rooted at an element named after the object's
 * runtime type. Deserialize matches each child element to a property by exact local name and fills
 * the given object in place. Both directions use GetProperties and GetItemType, and simple values
 * pass through Converter as strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace DALRETRO.Core
{
    /// <summary>
    /// Writes an object graph to XML and reads it back into existing objects. Every public
    /// read-write property that is not [XmlIgnore] is written: simple values as text elements,
    /// [SubClass] properties as nested elements, collections as one element per item. Null values
    /// are not written. On reading, every element whose name matches a writable property is
    /// applied, [XmlIgnore] or not, so elements of older files still reach their setters.
    /// </summary>
    public static class Serializer
    {
        public static XDocument Serialize(this object obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            return new XDocument(SerializeObject(obj, obj.GetType().Name));
        }

        public static void Deserialize(this object obj, XDocument document)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            // A null document, or one without a root, leaves obj untouched instead of throwing.
            if (document?.Root == null)
                return;

            DeserializeObject(obj, document.Root);
        }

        private static XElement SerializeObject(object obj, string name)
        {
            var element = new XElement(name);

            foreach (var property in GetProperties(obj.GetType()))
            {
                // The setter check covers every kind of property, so a read-only [SubClass] or
                // collection property is never written, even though reading can fill such a
                // property in place.
                if (property.GetSetMethod() == null || property.IsDefined(typeof(XmlIgnoreAttribute), true))
                    continue;

                var value = property.GetValue(obj, null);
                if (value == null)
                    continue;

                // The order of the checks decides the form. [SubClass] wins over a simple type,
                // and a property that is neither simple nor a collection of objects is silently
                // not written.
                if (property.IsDefined(typeof(SubClassAttribute), true))
                {
                    element.Add(SerializeObject(value, property.Name));
                }
                else if (Converter.IsSimpleType(property.PropertyType))
                {
                    element.Add(new XElement(property.Name, Converter.ConvertToString(value)));
                }
                else if (GetItemType(property.PropertyType) != null)
                {
                    var list = new XElement(property.Name);
                    // Item elements take the item's runtime type name; reading ignores that name
                    // and creates the declared item type for each element.
                    foreach (var item in (IEnumerable)value)
                    {
                        // Null items are dropped, so a list [a, null, b] reads back as two items.
                        if (item != null)
                            list.Add(SerializeObject(item, item.GetType().Name));
                    }

                    element.Add(list);
                }
            }

            return element;
        }

        private static void DeserializeObject(object obj, XElement element)
        {
            var properties = GetProperties(obj.GetType());

            foreach (var child in element.Elements())
            {
                var property = properties.FirstOrDefault(p => p.Name == child.Name.LocalName);
                if (property == null)
                    continue;

                if (property.IsDefined(typeof(SubClassAttribute), true))
                {
                    // An existing nested object is filled in place. Only a null one with a public
                    // setter is replaced by a new instance, which needs a parameterless
                    // constructor.
                    var value = property.GetValue(obj, null);
                    if (value == null)
                    {
                        if (property.GetSetMethod() == null)
                            continue;
                        value = Activator.CreateInstance(property.PropertyType);
                        property.SetValue(obj, value, null);
                    }

                    DeserializeObject(value, child);
                }
                else if (Converter.IsSimpleType(property.PropertyType))
                {
                    if (property.GetSetMethod() == null)
                        continue;
                    property.SetValue(obj, Converter.ConvertFromString(child.Value, property.PropertyType), null);
                }
                else
                {
                    var itemType = GetItemType(property.PropertyType);
                    if (itemType == null)
                        continue;

                    // A null collection is replaced by a new List<T>, so the property's type must
                    // accept a List<T>, such as ICollection<T> or IList<T>.
                    var collection = property.GetValue(obj, null);
                    if (collection == null)
                    {
                        if (property.GetSetMethod() == null)
                            continue;
                        collection = Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                        property.SetValue(obj, collection, null);
                    }

                    // Add is taken from ICollection<T>, so it works on any collection that
                    // implements that interface, whatever its concrete type.
                    var add = typeof(ICollection<>).MakeGenericType(itemType).GetMethod("Add");
                    // Items are appended without clearing, so reading into a list that already
                    // holds items adds to it.
                    foreach (var itemElement in child.Elements())
                    {
                        var item = Activator.CreateInstance(itemType);
                        DeserializeObject(item, itemElement);
                        add.Invoke(collection, new[] { item });
                    }
                }
            }
        }

        private static List<PropertyInfo> GetProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToList();
        }

        /// <summary>
        /// The item type of an ICollection&lt;T&gt; of objects, or null.
        /// </summary>
        private static Type GetItemType(Type type)
        {
            if (type == typeof(string))
                return null;

            var collection = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ICollection<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>));
            if (collection == null)
                return null;

            var itemType = collection.GetGenericArguments()[0];
            // Only class item types with a public parameterless constructor count, because items
            // are built with Activator.CreateInstance. List<int> or List<string> yields null, so
            // such properties are neither written nor read.
            return itemType.IsClass && itemType != typeof(string) && itemType.GetConstructor(Type.EmptyTypes) != null ? itemType : null;
        }
    }
}

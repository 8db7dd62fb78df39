/*
 * Wraps XmlSerializer to turn XML text into objects and objects back into indented XML text. Both
 * Load overloads read through an XmlTextReader with its resolver cleared. All three methods catch
 * any exception, log it to the Unity console and return null instead of throwing. Save reuses a
 * namespace set that is built on first use and shared across calls.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public static class Xml
{
    #region Fields

    /// <summary>
    /// Built on the first Save and reused afterwards; its single empty prefix mapped to an empty
    /// namespace keeps the serializer from writing the default xsi and xsd declarations on the root
    /// element.
    /// </summary>
    private static XmlSerializerNamespaces emptyNamespaces;

    #endregion Fields

    #region Methods

    public static T Load<T>(string text, XmlSerializer serializer) where T : class
    {
        try
        {
            using (var stringReader = new StringReader(text))
            using (var xmlReader = new XmlTextReader(stringReader))
            {
                // With no resolver, external DTDs and entities are not fetched while reading.
                xmlReader.XmlResolver = null;
                // The "as" cast yields null if the root deserializes to a type other than T.
                return serializer.Deserialize(xmlReader) as T;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            return null;
        }
    }

    public static T Load<T>(string text, Type[] extraTypes = null) where T : class
    {
        try
        {
            using (var stringReader = new StringReader(text))
            using (var xmlReader = new XmlTextReader(stringReader))
            {
                xmlReader.XmlResolver = null;
                // A serializer is built on every call here; the other overload takes one that
                // already exists.
                var serializer = extraTypes == null ? new XmlSerializer(typeof(T)) : new XmlSerializer(typeof(T), extraTypes);
                return serializer.Deserialize(xmlReader) as T;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            return null;
        }
    }

    public static string Save<T>(T obj, XmlSerializer serializer) where T : class
    {
        try
        {
            if (emptyNamespaces == null)
            {
                emptyNamespaces = new XmlSerializerNamespaces();
                emptyNamespaces.Add(string.Empty, string.Empty);
            }

            using (var stringWriter = new StringWriter())
            using (var xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings() { Indent = true }))
            {
                serializer.Serialize(xmlWriter, obj, emptyNamespaces);
                return stringWriter.ToString();
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            return null;
        }
    }

    #endregion Methods
}

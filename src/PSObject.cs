/*
 * Base class that gives derived data types an XML round trip. Serialize writes the runtime type
 * without an XML declaration, and the empty prefix map keeps the default namespace declarations
 * off the root. Deserialize reads one object of type T. DeserializeList reads a whole document as
 * a List of T.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace PixelStarships
{
	/// <summary>
	/// An object with a bit of sugar.
	/// </summary>
	[Serializable]
	public class PSObject
	{
		public delegate void GenericDelegate ();

		void Start ()
		{

		}

		void Update ()
		{

		}

		public string Serialize ()
		{
			XmlSerializerNamespaces xmlSerializerNamespaces = new XmlSerializerNamespaces ();
			xmlSerializerNamespaces.Add (string.Empty, string.Empty);
			XmlWriterSettings settings = new XmlWriterSettings
			{
				OmitXmlDeclaration = true
			};
			StringWriter stringWriter = new StringWriter ();
			using (XmlWriter writer = XmlWriter.Create (stringWriter, settings))
			{
				// Uses the runtime type rather than PSObject, so the attributes declared on the
				// derived class are written.
				XmlSerializer xmlSerializer = new XmlSerializer (this.GetType ());
				xmlSerializer.Serialize (writer, this, xmlSerializerNamespaces);
			}
			return stringWriter.ToString ();
		}

		public static T Deserialize<T> (string inputString) where T : PSObject
		{
			XmlSerializer serializer = new XmlSerializer (typeof(T), string.Empty);
			XmlTextReader textReader = new XmlTextReader (new StringReader (inputString));
			textReader.XmlResolver = null;
			return (T)serializer.Deserialize (textReader);
		}

		public static List<T> DeserializeList<T> (string inputString) where T : PSObject
		{
			XDocument xDocument = XDocument.Load (new StringReader (inputString));
			// The document's root element is given to a List<T> serializer, so the root has to be
			// the list's wrapper element.
			var reader = xDocument.Root.CreateReader ();

			var serializer = new XmlSerializer (typeof(List<T>));
			List<T> result = (List<T>)serializer.Deserialize (reader);

			reader.Close ();
			return result;
		}
	}
}

/*
 * Turns XML text into a typed list of characters: the Characters root holds Character elements,
 * and each one is read as the type T.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace PixelStarships
{
	[XmlRoot("Characters")]
	public class CharacterCollection<T> where T : PSCharacter
	{
        [XmlElement("Character")]
		public List<T> characters = new List<T>();

        public static CharacterCollection<T> LoadFromText(string text)
        {
			XmlSerializer serializer = new XmlSerializer(typeof(CharacterCollection<T>));
			// The as cast gives null rather than throwing if the result is not this collection
			// type.
			return serializer.Deserialize(new StringReader(text)) as CharacterCollection<T>;
		}
	}
}

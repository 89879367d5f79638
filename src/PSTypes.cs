/*
 * Turns XML text into lists of training designs, achievements, alliances and animations, and maps
 * an ActivateItem element onto PSActivateItem. Each container's LoadFromText builds an
 * XmlSerializer for its own type and reads the string in one call, with no state shared between
 * containers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace PixelStarships {

    [XmlRoot("TrainingDesigns")]
    public class TrainingDesignContainer {
        /// <summary>
        /// Marking the list with XmlElement makes each TrainingDesign child sit directly under the
        /// root with no wrapper element; with no children the list stays empty rather than null.
        /// </summary>
        [XmlElement("TrainingDesign")]
        public List<TrainingDesign> trainingDesigns = new List<TrainingDesign>();

        public static TrainingDesignContainer LoadFromText(String text) {
            XmlSerializer serializer = new XmlSerializer(typeof(TrainingDesignContainer));
            // Malformed XML, or a root element other than the one named by XmlRoot, makes
            // Deserialize throw InvalidOperationException.
            return serializer.Deserialize(new System.IO.StringReader(text)) as TrainingDesignContainer;
        }
    }

    [XmlRoot("Achievements")]
    public class AchievementContainer {
        [XmlElement("Achievement")]
        public List<PSAchievement> achievements = new List<PSAchievement>();

        public static AchievementContainer LoadFromText(String text) {
            XmlSerializer serializer = new XmlSerializer(typeof(AchievementContainer));
            return serializer.Deserialize(new System.IO.StringReader(text)) as AchievementContainer;
        }
    }


    [Serializable]
    [XmlRoot("ActivateItem")]
    public class PSActivateItem : PSObject {
        /// <summary>
        /// Both attributes are kept as raw strings, so callers compare text rather than parsed
        /// values.
        /// </summary>
        [XmlAttribute]
        public String result { get; set; }

        [XmlAttribute]
        public String success { get; set; }
    }

    [XmlRoot("Alliances")]
    public class AllianceContainer {
        [XmlElement("Alliance")]
        public List<PSAlliance> Alliances = new List<PSAlliance>();

        public static AllianceContainer LoadFromText(String text) {
            XmlSerializer serializer = new XmlSerializer(typeof(AllianceContainer));
            return serializer.Deserialize(new System.IO.StringReader(text)) as AllianceContainer;
        }
    }

    [XmlRoot("Animations")]
    public class AnimationContainer {
        [XmlElement("Animation")]
        public List<PSAnimation> animations = new List<PSAnimation>();

        public static AnimationContainer LoadFromText(String text) {
            XmlSerializer serializer = new XmlSerializer(typeof(AnimationContainer));
            return serializer.Deserialize(new System.IO.StringReader(text)) as AnimationContainer;
        }
    }
}

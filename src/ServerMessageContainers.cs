/*
 * Turns XML text from the server into typed objects. Each container's LoadFromText builds an
 * XmlSerializer for its own root type and reads the text through an XmlReader that skips any
 * DOCTYPE and resolves no external resources. The serializer then fills the container's list with
 * one element per child node. PSSale maps each sale's attributes to properties and turns its
 * status text into an enum. PSServerMessage and UserLogin are plain attribute holders for error
 * messages and login results.
 */
namespace PixelStarships
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Serialization;
    using UnityEngine;

    [XmlRoot("PromotionDesigns")]
    public class PromotionDesignContainer
    {
        /// <summary>
        /// Starts as an empty list, so a root element with no children yields an empty list rather
        /// than null; the serializer adds each parsed element to it.
        /// </summary>
        [XmlElement("PromotionDesign")] public List<PSPromotionDesign> promotionDesigns = new List<PSPromotionDesign>();

        /// <summary>
        /// Attempts to parse a text response from the server and prepare a PromotionDesignContainer.
        /// </summary>
        /// <param name="text">Response text from server.</param>
        /// <returns>
        /// A fully loaded PromotionDesignContainer.
        /// </returns>
        public static PromotionDesignContainer LoadFromText(string text)
        {
            var serializer = new XmlSerializer(typeof(PromotionDesignContainer));
            // DtdProcessing.Ignore skips a DOCTYPE instead of throwing, and the null resolver
            // stops external entities or schemas from being fetched.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            // Malformed XML or an unexpected root name makes Deserialize throw
            // InvalidOperationException rather than return null.
            return serializer.Deserialize(XmlReader.Create(new System.IO.StringReader(text), settings)) as PromotionDesignContainer;
        }
    }


    [XmlRoot("Researches")]
    public class ResearchContainer
    {
        [XmlElement("Research")] public List<PSResearch> allResearch = new List<PSResearch>();

        /// <summary>
        /// Attempts to parse a text response from the server and prepare a ResearchContainer.
        /// </summary>
        /// <param name="text">Response text from server.</param>
        /// <returns>
        /// A fully loaded ResearchContainer.
        /// </returns>
        public static ResearchContainer LoadFromText(string text)
        {
            var serializer = new XmlSerializer(typeof(ResearchContainer));
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            return serializer.Deserialize(XmlReader.Create(new System.IO.StringReader(text), settings)) as ResearchContainer;
        }
    }

    [XmlRoot("Sales")]
    public class SaleContainer
    {
        [XmlElement("Sale")] public List<PSSale> allSales = new List<PSSale>();

        /// <summary>
        /// Attempts to parse a text response from the server and prepare a SaleContainer.
        /// </summary>
        /// <param name="text">Response text from server.</param>
        /// <returns>
        /// A fully loaded SaleContainer.
        /// </returns>
        public static SaleContainer LoadFromText(string text)
        {
            var serializer = new XmlSerializer(typeof(SaleContainer));
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            return serializer.Deserialize(XmlReader.Create(new System.IO.StringReader(text), settings)) as SaleContainer;
        }
    }

    [Serializable]
    [XmlRoot("Sale")]
    public class PSSale : PSObject
    {
        public PSSale()
        {
        }

        [XmlAttribute]
        public int SaleId { get; set; }

        /// <summary>
        /// XmlSerializer reads and writes the status through this string so that an unrecognised
        /// value does not fail the whole parse.
        /// </summary>
        [XmlAttribute("SaleStatus")]
        public string SaleStatusString
        {
            get { return SaleStatus.ToString(); }
            // Enum.IsDefined with a string matches member names exactly, so a name differing only
            // in letter case, or a numeric string such as "2", falls back to SaleStatus.Unknown.
            set
            {
                SaleStatus = Enum.IsDefined(typeof(SaleStatus), value)
                    ? (SaleStatus) Enum.Parse(typeof(SaleStatus), value)
                    : SaleStatus.Unknown;
            }
        }

        [XmlIgnore]
        public SaleStatus SaleStatus { get; set; }

        [XmlAttribute]
        public int Quantity { get; set; }

        /// <summary>
        /// This enum is bound directly, so unlike the status, an attribute value that names no
        /// CurrencyType member makes deserialization throw.
        /// </summary>
        [XmlAttribute]
        public CurrencyType CurrencyType { get; set; }

        [XmlAttribute]
        public int CurrencyValue { get; set; }

        [XmlAttribute]
        public int SellerShipId { get; set; }

        [XmlAttribute]
        public int StarbuxValue { get; set; }

        [XmlAttribute]
        public int BuyerShipId { get; set; }

        [XmlAttribute]
        public int CharacterId { get; set; }

        /// <summary>
        /// XmlSerializer expects the attribute in xs:dateTime form, for example
        /// 2000-01-31T12:00:00.
        /// </summary>
        [XmlAttribute]
        public DateTime StatusDate { get; set; }

        [XmlAttribute]
        public int ItemId { get; set; }

        [XmlAttribute]
        public int CharacterDesignId { get; set; }

        [XmlAttribute]
        public int ItemDesignId { get; set; }

        [XmlAttribute]
        public string SellerShipName { get; set; }

        [XmlAttribute]
        public string BuyerShipName { get; set; }
    }

    [Serializable]
    public class PSServerMessage : PSObject
    {
        /// <summary>
        /// XmlSerializer needs a true parameterless constructor; the optional-argument overload
        /// below does not count as one through reflection.
        /// </summary>
        public PSServerMessage() : this("An error has occurred.")
        {
        }

        public PSServerMessage(string message = "An error has occurred.")
        {
            Message = message;
        }

        [XmlAttribute("errorMessage")]
        public string Message { get; set; }
    }

    [Serializable]
    public class UserLogin : PSObject
    {
        public UserLogin()
        {
        }

        [XmlAttribute]
        public string accessToken { get; set; }

        [XmlAttribute]
        public int UserId { get; set; }
    }
}

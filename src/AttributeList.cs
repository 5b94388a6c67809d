/*
 * Keeps a named list of Attribute entries and moves it between memory and an XML file in
 * Utility.getListsDir() with the .gseal extension. The named constructor runs XmlToObject, which
 * reads each AttributeListPick element, maps its stored id text through NameToUniqueID and appends
 * the result via AddItem. ObjectToXml walks AttrList and writes the same element names back,
 * storing UniqueID as its enum member name so it maps back on reload. Lookups by id scan AttrList
 * linearly, and IsLocked is the one list-level property carried in both directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using MidaDor.Controls;

namespace MidaDor
{
    /// <summary>
    /// Holds the attributes of one list; AttrList is public and may be replaced or edited by
    /// callers, and every lookup reads whatever it holds at call time.
    /// </summary>
    public class AttributeList
    {
        /// <summary>
        /// Entries in the order they were read or added; both constructors leave it non-null,
        /// because XmlToObject creates it before checking that the file exists.
        /// </summary>
        public List<Attribute> AttrList;
        /// <summary>
        /// Base name of the list without the extension; the named constructor combines it with the
        /// lists directory to find the file.
        /// </summary>
        public string AttrListName;
        /// <summary>
        /// Read only from the Locked element on load and written back by ObjectToXml; stays false
        /// when the file lacks that element or the list came from the empty constructor.
        /// </summary>
        private bool IsLocked { get; set; }
        /// <summary>
        /// Appended to the list name to form the file name that XmlToObject opens.
        /// </summary>
        public const string ListExtension = ".gseal";
        public const string DefaultList = "Sample - Demo";

        /// <summary>
        /// Immutable pair of a pick-list item's text and its display position, read from ItemName
        /// and ItemDisplayIndex and written back in list order.
        /// </summary>
        public struct NameAndOrder
        {
            readonly string _name;
            readonly int _displayOrder;

            public NameAndOrder(string name, int displayOrder)
            {
                _name = name;
                _displayOrder = displayOrder;
            }

            public string Name
            {
                get { return _name; }
            }
            public int DisplayOrder
            {
                get { return _displayOrder; }
            }
        }

        /// <summary>
        /// Loads at once; a missing file yields an empty AttrList, while a malformed file lets the
        /// XmlException from XmlDocument.Load escape the constructor.
        /// </summary>
        public AttributeList(string attrListName)
        {
            AttrListName = attrListName;
            XmlToObject(attrListName);
        }

        /// <summary>
        /// Starts an empty, unlocked list with an empty name, to be filled through AttrList before
        /// ObjectToXml is called.
        /// </summary>
        public AttributeList()
        {
            AttrList = new List<Attribute>();
            AttrListName = "";
        }

        /// <summary>
        /// Scans the whole list without stopping, so when two entries share an id the last one's
        /// Name wins; returns an empty string when nothing matches or AttrList is null.
        /// </summary>
        public string AttributeName(UniqueIdEnum attribute)
        {
            var attrName = "";
            if (AttrList != null)
            {
                foreach (var atr in AttrList)
                {
                    if (atr.UniqueID == attribute)
                    {
                        attrName = atr.Name;
                    }
                }
            }
            return attrName;
        }

        /// <summary>
        /// Same scan as AttributeName but returns Value, which AddItem starts at the default value;
        /// two Memo03 entries with values "a" then "b" give "b".
        /// </summary>
        public string AttributeValue(UniqueIdEnum attribute)
        {
            var attrValue = "";
            if (AttrList != null)
            {
                foreach (Attribute atr in AttrList)
                {
                    if (atr.UniqueID == attribute)
                    {
                        attrValue = atr.Value;
                    }
                }
            }
            return attrValue;
        }
                
        /// <summary>
        /// Turns stored id text into an enum value; matching is exact and case-sensitive, and both
        /// the bare number and the member name are accepted, so "7" and "Memo07" both give Memo07.
        /// </summary>
        public static UniqueIdEnum NameToUniqueID(string name)
        {
            switch (name)
            {
                case "None":    return UniqueIdEnum.None;
                case "Title":   return UniqueIdEnum.Title;
                case "Subject": return UniqueIdEnum.Subject;
                case "Comment": return UniqueIdEnum.Comment;
                case "Description": return UniqueIdEnum.Description;
                // Each bare number maps to the same member as the MemoNN name just below it, so
                // files storing ids either way load alike.
                case "1": return UniqueIdEnum.Memo01;
                case "Memo01": return UniqueIdEnum.Memo01;
                case "2": return UniqueIdEnum.Memo02;
                case "Memo02": return UniqueIdEnum.Memo02;
                case "3": return UniqueIdEnum.Memo03;
                case "Memo03": return UniqueIdEnum.Memo03;
                case "4": return UniqueIdEnum.Memo04;
                case "Memo04": return UniqueIdEnum.Memo04;
                case "5": return UniqueIdEnum.Memo05;
                case "Memo05": return UniqueIdEnum.Memo05;
                case "6": return UniqueIdEnum.Memo06;
                case "Memo06": return UniqueIdEnum.Memo06;
                case "7": return UniqueIdEnum.Memo07;
                case "Memo07": return UniqueIdEnum.Memo07;
                case "8": return UniqueIdEnum.Memo08;
                case "Memo08": return UniqueIdEnum.Memo08;
                case "9": return UniqueIdEnum.Memo09;
                case "Memo09": return UniqueIdEnum.Memo09;
                case "10": return UniqueIdEnum.Memo10;
                case "Memo10": return UniqueIdEnum.Memo10;
                case "11": return UniqueIdEnum.Memo11;
                case "Memo11": return UniqueIdEnum.Memo11;
                case "12": return UniqueIdEnum.Memo12;
                case "Memo12": return UniqueIdEnum.Memo12;
                case "13": return UniqueIdEnum.Memo13;
                case "Memo13": return UniqueIdEnum.Memo13;
                case "14": return UniqueIdEnum.Memo14;
                case "Memo14": return UniqueIdEnum.Memo14;
                case "15": return UniqueIdEnum.Memo15;
                case "Memo15": return UniqueIdEnum.Memo15;
                case "16": return UniqueIdEnum.Memo16;
                case "Memo16": return UniqueIdEnum.Memo16;
                case "17": return UniqueIdEnum.Memo17;
                case "Memo17": return UniqueIdEnum.Memo17;
                case "18": return UniqueIdEnum.Memo18;
                case "Memo18": return UniqueIdEnum.Memo18;
                case "19": return UniqueIdEnum.Memo19;
                case "Memo19": return UniqueIdEnum.Memo19;
                case "20": return UniqueIdEnum.Memo20;
                case "Memo20": return UniqueIdEnum.Memo20;
                case "21": return UniqueIdEnum.Memo21;
                case "Memo21": return UniqueIdEnum.Memo21;
                case "22": return UniqueIdEnum.Memo22;
                case "Memo22": return UniqueIdEnum.Memo22;
                case "23": return UniqueIdEnum.Memo23;
                case "Memo23": return UniqueIdEnum.Memo23;
                case "24": return UniqueIdEnum.Memo24;
                case "Memo24": return UniqueIdEnum.Memo24;
                case "25": return UniqueIdEnum.Memo25;
                case "Memo25": return UniqueIdEnum.Memo25;
                case "26": return UniqueIdEnum.Memo26;
                case "Memo26": return UniqueIdEnum.Memo26;
                case "27": return UniqueIdEnum.Memo27;
                case "Memo27": return UniqueIdEnum.Memo27;
                case "28": return UniqueIdEnum.Memo28;
                case "Memo28": return UniqueIdEnum.Memo28;
                case "29": return UniqueIdEnum.Memo29;
                case "Memo29": return UniqueIdEnum.Memo29;
                case "30": return UniqueIdEnum.Memo30;
                case "Memo30": return UniqueIdEnum.Memo30;
                case "31": return UniqueIdEnum.Memo31;
                case "Memo31": return UniqueIdEnum.Memo31;
                case "32": return UniqueIdEnum.Memo32;
                case "Memo32": return UniqueIdEnum.Memo32;
                case "33": return UniqueIdEnum.Memo33;
                case "Memo33": return UniqueIdEnum.Memo33;
                case "34": return UniqueIdEnum.Memo34;
                case "Memo34": return UniqueIdEnum.Memo34;
                case "35": return UniqueIdEnum.Memo35;
                case "Memo35": return UniqueIdEnum.Memo35;
                case "36": return UniqueIdEnum.Memo36;
                case "Memo36": return UniqueIdEnum.Memo36;
                case "37": return UniqueIdEnum.Memo37;
                case "Memo37": return UniqueIdEnum.Memo37;
                case "38": return UniqueIdEnum.Memo38;
                case "Memo38": return UniqueIdEnum.Memo38;
                case "39": return UniqueIdEnum.Memo39;
                case "Memo39": return UniqueIdEnum.Memo39;
                case "40": return UniqueIdEnum.Memo40;
                case "Memo40": return UniqueIdEnum.Memo40;
            }
            // Any other text, such as "memo07", "07", "Field 7" or an empty string, falls through
            // to None rather than failing.
            return UniqueIdEnum.None;
        }

        /// <summary>
        /// Produces display labels, not the stored form: Memo12 gives "Field 12", which
        /// NameToUniqueID does not accept, so ObjectToXml writes UniqueID.ToString() instead of
        /// this.
        /// </summary>
        public static string UniqueIDtoName(UniqueIdEnum uniqueIdEnum)
        {
            switch (uniqueIdEnum)
            {
                case UniqueIdEnum.None:        return "None";
                case UniqueIdEnum.Title:       return "Title";
                case UniqueIdEnum.Subject:     return "Subject";
                case UniqueIdEnum.Comment:     return "Comment";
                case UniqueIdEnum.Description: return "Description";
                case UniqueIdEnum.Memo01:      return "Field 1";
                case UniqueIdEnum.Memo02:      return "Field 2";
                case UniqueIdEnum.Memo03:      return "Field 3";
                case UniqueIdEnum.Memo04:      return "Field 4";
                case UniqueIdEnum.Memo05:      return "Field 5";
                case UniqueIdEnum.Memo06:      return "Field 6";
                case UniqueIdEnum.Memo07:      return "Field 7";
                case UniqueIdEnum.Memo08:      return "Field 8";
                case UniqueIdEnum.Memo09:      return "Field 9";
                case UniqueIdEnum.Memo10:      return "Field 10";
                case UniqueIdEnum.Memo11:      return "Field 11";
                case UniqueIdEnum.Memo12:      return "Field 12";
                case UniqueIdEnum.Memo13:      return "Field 13";
                case UniqueIdEnum.Memo14:      return "Field 14";
                case UniqueIdEnum.Memo15:      return "Field 15";
                case UniqueIdEnum.Memo16:      return "Field 16";
                case UniqueIdEnum.Memo17:      return "Field 17";
                case UniqueIdEnum.Memo18:      return "Field 18";
                case UniqueIdEnum.Memo19:      return "Field 19";
                case UniqueIdEnum.Memo20:      return "Field 20";
                case UniqueIdEnum.Memo21:      return "Field 21";
                case UniqueIdEnum.Memo22:      return "Field 22";
                case UniqueIdEnum.Memo23:      return "Field 23";
                case UniqueIdEnum.Memo24:      return "Field 24";
                case UniqueIdEnum.Memo25:      return "Field 25";
                case UniqueIdEnum.Memo26:      return "Field 26";
                case UniqueIdEnum.Memo27:      return "Field 27";
                case UniqueIdEnum.Memo28:      return "Field 28";
                case UniqueIdEnum.Memo29:      return "Field 29";
                case UniqueIdEnum.Memo30:      return "Field 30";
                case UniqueIdEnum.Memo31:      return "Field 31";
                case UniqueIdEnum.Memo32:      return "Field 32";
                case UniqueIdEnum.Memo33:      return "Field 33";
                case UniqueIdEnum.Memo34:      return "Field 34";
                case UniqueIdEnum.Memo35:      return "Field 35";
                case UniqueIdEnum.Memo36:      return "Field 36";
                case UniqueIdEnum.Memo37:      return "Field 37";
                case UniqueIdEnum.Memo38:      return "Field 38";
                case UniqueIdEnum.Memo39:      return "Field 39";
                case UniqueIdEnum.Memo40:      return "Field 40";
                default:                       return "Unknown";
            }
        }
        /// <summary>
        /// Builds one Attribute from parsed values and appends it; Value starts equal to
        /// defaultValue, and ListItems holds the very list object the caller passed in.
        /// </summary>
        private void AddItem(string name,
                         string defaultValue,
                         UniqueIdEnum uniqueId,
                         bool required,
                         bool allowTyping,
                         int displayOrder,
                         List<NameAndOrder> listPickItems)
        {
            // Relies on the enum's ordering: any id ordered after Memo40 has its name replaced by
            // the enum member's text, discarding the name read from the file.
            if (uniqueId > UniqueIdEnum.Memo40)
            {
                name = uniqueId.ToString();
            }

            var thisAttr = new Attribute
                            {
                                Name = name,
                                DefaultValue = defaultValue,
                                UniqueID = uniqueId,
                                Required = required,
                                AllowTyping = allowTyping,
                                DisplayOrder = displayOrder,
                                ListItems = listPickItems,
                                Value = defaultValue
                            };

            AttrList.Add(thisAttr);
        }

        /// <summary>
        /// Rebuilds AttrList from the file named attrListName plus .gseal in the lists directory,
        /// replacing whatever the list held before.
        /// </summary>
        private void XmlToObject(string attrListName)
        {
            var attrListFile = Path.Combine(Utility.getListsDir(), attrListName + ListExtension);
            AttrList = new List<Attribute>();

            // Returning here leaves the fresh empty list, so a list whose file is missing behaves
            // like an empty one.
            if (!File.Exists(attrListFile)) return;
                
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(attrListFile);
            var attributeListPropertiesList = xmlDoc.GetElementsByTagName("AttributeListProperties");

            // GetElementsByTagName searches the whole document, so every Locked child of every
            // AttributeListProperties element is visited and the last one decides.
            foreach (XmlNode lockedNode in
                from XmlNode attributeListPropertiesNode in attributeListPropertiesList
                from XmlNode attributeListPropertiesItem in attributeListPropertiesNode.ChildNodes
                where attributeListPropertiesItem.Name == "Locked"
                select attributeListPropertiesItem)
            {
                // Only the exact text "True" locks the list; "true", "1" or anything else unlocks
                // it, which matches what bool.ToString writes in ObjectToXml.
                IsLocked = lockedNode.InnerText == "True";
            }

            //
            // first, get all the AttributeListPickCollection > AttributeListPick
            // objects from the XML, then cycle through each object
            //
            var attributeListPickList = xmlDoc.GetElementsByTagName("AttributeListPick");
            // Each AttributeListPick anywhere in the document becomes one Attribute, in document
            // order, even one with no recognised children, which yields an entry named "" with id
            // None.
            foreach (XmlNode attributeListPickNode in attributeListPickList)
            {
                // these are the internal members of the attributeListPickNode object
                var uniqueId = UniqueIdEnum.None;
                // These defaults apply to children that are missing: not required, typing allowed,
                // display order 0, empty name and empty default value.
                var name  = string.Empty;
                var required = false;
                var allowTyping = true;
                var displayOrder = 0;
                var defaultValue = string.Empty;
                var listPickItems = new List<NameAndOrder>();

                // Children with other names are ignored, and a repeated child overwrites the
                // earlier value, except for the two flags below.
                foreach (XmlNode pickNode in attributeListPickNode.ChildNodes)
                {
                    if (pickNode.Name == "ListPickName")
                        name = pickNode.InnerText;

                    if (pickNode.Name == "ListPickDefaultValue")
                        defaultValue = pickNode.InnerText;

                    if (pickNode.Name == "ListPickUniqueID")
                    {
                        uniqueId = NameToUniqueID(pickNode.InnerText);
                    }

                    // Required can only be switched on: a later "False" does not reset it, and any
                    // text but "True" leaves it false.
                    if (pickNode.Name == "ListPickRequired" && pickNode.InnerText == "True")
                        required = true;

                    // AllowTyping can only be switched off, and only by the exact text "False"; a
                    // missing element or "false" keeps typing allowed.
                    if (pickNode.Name == "ListPickUserInput" && pickNode.InnerText == "False")
                        allowTyping = false;

                    if (pickNode.Name == "ListPickDisplayIndex")
                    {
                        try
                        {
                            // Int32.Parse uses the current culture; if the text is not an integer
                            // or overflows, the exception is swallowed and displayOrder keeps its
                            // earlier value, 0 unless an earlier index parsed.
                            displayOrder = Int32.Parse(pickNode.InnerText);
                        }
                        catch
                        {
                        }
                    }

                    if (pickNode.Name == "ListPickItem")
                    {
                        try
                        {
                            // The indexer returns the first child element of that name or null; a
                            // missing ItemName or ItemDisplayIndex makes InnerText throw, and that
                            // item, like one whose index fails to parse, is skipped while the rest
                            // of the pick still loads.
                            var itemName = pickNode["ItemName"].InnerText;
                            var itemDispOrder = int.Parse(pickNode["ItemDisplayIndex"].InnerText);

                            listPickItems.Add(new NameAndOrder(itemName, itemDispOrder));
                        }
                        catch
                        {
                        }
                    }
                }

                // lastly, add them
                AddItem(name, defaultValue, uniqueId, required, allowTyping, displayOrder, listPickItems);
            }
        }

        /// <summary>
        /// Writes AttrList to the given path in the layout XmlToObject reads, overwriting any
        /// existing file; every entry's ListItems must be non-null because it is enumerated without
        /// a check.
        /// </summary>
        public void ObjectToXml(string filePathAndName)
        {
            var tw = new XmlTextWriter(filePathAndName, null);

            tw.WriteStartDocument();
            tw.WriteStartElement("AttributeListPickCollection");

            //
            // Properties
            //
            tw.WriteStartElement("AttributeListProperties");
            tw.WriteStartElement("Locked");
            // bool.ToString gives "True" or "False", exactly the text XmlToObject compares
            // against.
            tw.WriteString(IsLocked.ToString());
            tw.WriteEndElement();

            tw.WriteStartElement("Name");
            // Stores the file's base name; XmlToObject reads only Locked from this block, so this
            // value plays no part in loading.
            tw.WriteString(Path.GetFileNameWithoutExtension(filePathAndName));
            tw.WriteEndElement();
            tw.WriteEndElement();

            //
            // AttributeListPickCollection
            //
            foreach (var attr in AttrList)
            {
                tw.WriteStartElement("AttributeListPick");

                tw.WriteStartElement("ListPickName");
                var pickName = string.Empty;
                // Null Name and DefaultValue are written as empty elements, so after a reload they
                // come back as empty strings rather than null.
                if (attr.Name != null) pickName = attr.Name;
                tw.WriteString(pickName);
                tw.WriteEndElement();

                tw.WriteStartElement("ListPickDefaultValue");
                var pickValue = string.Empty;
                if (attr.DefaultValue != null) pickValue = attr.DefaultValue;
                tw.WriteString(pickValue);
                tw.WriteEndElement();

                tw.WriteStartElement("ListPickUniqueID");
                // Enum ToString writes the member name, e.g. "Memo05", which NameToUniqueID maps
                // back to Memo05.
                tw.WriteString(attr.UniqueID.ToString());
                tw.WriteEndElement();

                tw.WriteStartElement("ListPickRequired");
                tw.WriteString(attr.Required.ToString());
                tw.WriteEndElement();

                tw.WriteStartElement("ListPickUserInput");
                tw.WriteString(attr.AllowTyping.ToString());
                tw.WriteEndElement();

                tw.WriteStartElement("ListPickDisplayIndex");
                // The invariant culture keeps the index as plain digits for Int32.Parse on reload.
                tw.WriteString(attr.DisplayOrder.ToString(CultureInfo.InvariantCulture));
                tw.WriteEndElement();

                // Items are written in list order, each with its own display index, so a reload
                // rebuilds the same NameAndOrder pairs in the same order.
                foreach (var item in attr.ListItems)
                {
                    tw.WriteStartElement("ListPickItem");
                    tw.WriteStartElement("ItemName");
                    tw.WriteString(item.Name);
                    tw.WriteEndElement();

                    tw.WriteStartElement("ItemDisplayIndex");
                    tw.WriteString(item.DisplayOrder.ToString(CultureInfo.InvariantCulture));
                    tw.WriteEndElement();

                    tw.WriteEndElement();
                }

                tw.WriteEndElement();
            }
            tw.WriteEndElement();
            // Every element, including the root, has been ended by this point; Close flushes and
            // releases the file.
            tw.Close();
        }

    }
}

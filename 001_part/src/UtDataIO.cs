/*
 * Parses an XML table file into UtTables and stores each in the caller's dictionary under its
 * name. TableCollectionResAssign loads the document and hands each Table element to ReadTable.
 * ReadTable declares the fields from the Field elements, then builds one value array per Record.
 * It gathers each record's child texts by field, turns them into typed values with ParseValue, and
 * adds the record to the table. The first bad field type, unknown element or unparsable text stops
 * the whole read and returns its UtStatus.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reads table files (XML) into UtTables.
///
/// A table file holds one or more tables:
///   &lt;Tables&gt;
///     &lt;Table Name="tnAvatarMaster"&gt;
///       &lt;Field Name="tfPart" Type="STRING" /&gt;
///       &lt;Field Name="tfGeo" Type="STRING_ARRAY" /&gt;
///       &lt;Record&gt;&lt;tfPart&gt;Hair&lt;/tfPart&gt;&lt;tfGeo&gt;a&lt;/tfGeo&gt;&lt;tfGeo&gt;b&lt;/tfGeo&gt;&lt;/Record&gt;
///     &lt;/Table&gt;
///   &lt;/Tables&gt;
/// Type is a UtType name (STRING when left out). A record gives a field as an element of the
/// field's name: once for a single value, once per element for an array (none for an empty
/// array); a field it leaves out is null. VECTOR3D values are written "x,y,z".
/// </summary>
public static class UtDataIO
{
    /// <summary>
    /// Adds every table of the file to inTables under its name, replacing a table of the same
    /// name. On an error the tables read before it stay added.
    /// </summary>
    public static UtStatus TableCollectionResAssign(byte[] inData, Dictionary<string, UtTable> inTables)
    {
        if (inData == null || inTables == null)
        {
            return UtStatus.ERROR_PARAMS;
        }

        XmlDocument document = new XmlDocument();
        try
        {
            document.Load(new MemoryStream(inData));
        }
        catch (XmlException e)
        {
            Debug.LogError("ERROR: TABLE FILE IS NOT XML: " + e.Message);
            return UtStatus.ERROR_PARAMS;
        }

        // Only Table elements directly under the root element are read; other elements there are
        // ignored.
        foreach (XmlNode node in document.DocumentElement.SelectNodes("Table"))
        {
            UtTable table;
            UtStatus status = ReadTable((XmlElement)node, out table);
            if (status != UtStatus.NO_ERROR)
            {
                return status;
            }
            // A later table with the same name replaces an earlier one, whether from this file or
            // already in the dictionary.
            inTables[table.pName] = table;
        }
        return UtStatus.NO_ERROR;
    }

    private static UtStatus ReadTable(XmlElement inElement, out UtTable outTable)
    {
        outTable = new UtTable(inElement.GetAttribute("Name"));
        foreach (XmlNode node in inElement.SelectNodes("Field"))
        {
            XmlElement field = (XmlElement)node;
            string typeName = field.GetAttribute("Type");
            UtType type = UtType.STRING;
            // A missing Type attribute reads as an empty string, so the field stays STRING.
            if (typeName != "")
            {
                // Enum.IsDefined with a string matches names only, case-sensitively, so a number
                // such as "3" is refused rather than parsed by Enum.Parse as a value.
                if (!Enum.IsDefined(typeof(UtType), typeName))
                {
                    Debug.LogError("ERROR: TABLE " + outTable.pName + " FIELD " + field.GetAttribute("Name") + " HAS UNKNOWN TYPE " + typeName);
                    return UtStatus.ERROR_TYPE_MISMATCH;
                }
                type = (UtType)Enum.Parse(typeof(UtType), typeName);
            }
            outTable.AddField(field.GetAttribute("Name"), type);
        }

        foreach (XmlNode node in inElement.SelectNodes("Record"))
        {
            // Every field starts null, so a scalar field the record leaves out stays null.
            object[] values = new object[outTable.pFieldCount];
            for (int f = 0; f < values.Length; f++)
            {
                values[f] = null;
            }

            // Indexed like values; each list collects every text given for that field in this
            // record, in document order.
            List<string>[] arrays = new List<string>[values.Length];
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                int field = outTable.GetFieldIndex(child.Name);
                if (field == -1)
                {
                    Debug.LogError("ERROR: TABLE " + outTable.pName + " HAS NO FIELD " + child.Name);
                    // One stray element aborts the read, and its record is not added.
                    return UtStatus.ERROR_NOT_FOUND;
                }
                if (arrays[field] == null)
                {
                    arrays[field] = new List<string>();
                }
                // InnerText joins the text of any nested elements into one string.
                arrays[field].Add(child.InnerText);
            }

            for (int f = 0; f < values.Length; f++)
            {
                UtType type = outTable.GetFieldType(f);
                if (IsArray(type))
                {
                    // An array field the record leaves out becomes an empty array, not null.
                    List<string> texts = (arrays[f] != null) ? arrays[f] : new List<string>();
                    // For example, tfGeo of STRING_ARRAY with texts "a" and "b" gives element kind
                    // STRING, a string[] of length 2 holding "a" and "b".
                    Array array = Array.CreateInstance(UtData.ElementClass(type - 1), texts.Count);
                    for (int i = 0; i < texts.Count; i++)
                    {
                        object value;
                        if (!ParseValue(texts[i], type - 1, out value))
                        {
                            return BadValue(outTable, f, texts[i]);
                        }
                        array.SetValue(value, i);
                    }
                    values[f] = array;
                }
                else if (arrays[f] != null)
                {
                    // A scalar field given more than once uses only its first text; the rest are
                    // ignored.
                    if (!ParseValue(arrays[f][0], type, out values[f]))
                    {
                        return BadValue(outTable, f, arrays[f][0]);
                    }
                }
            }
            // Reached only when every field parsed, so a table never holds a partly read record.
            outTable.AddRecord(values);
        }
        return UtStatus.NO_ERROR;
    }

    private static UtStatus BadValue(UtTable inTable, int inField, string inText)
    {
        // The field is logged by its index, not its name.
        Debug.LogError("ERROR: TABLE " + inTable.pName + " FIELD " + inField + " CAN'T HOLD \"" + inText + "\"");
        return UtStatus.ERROR_TYPE_MISMATCH;
    }

    /// <summary>
    /// This rule relies on every scalar kind having an even value.
    /// </summary>
    private static bool IsArray(UtType inType)
    {
        // every array kind sits right after its scalar kind, at an odd value
        return ((int)inType % 2) == 1;
    }

    private static bool ParseValue(string inText, UtType inType, out object outValue)
    {
        outValue = null;
        // Numbers are parsed from the trimmed text, while strings keep the untrimmed text.
        string text = inText.Trim();
        NumberStyles styles = NumberStyles.Float;
        CultureInfo culture = CultureInfo.InvariantCulture;
        switch (inType)
        {
            case UtType.ULONG:
            {
                uint value;
                // NumberStyles.Integer allows a leading sign, so "-1" is read but fails the uint
                // range and returns false.
                if (!uint.TryParse(text, NumberStyles.Integer, culture, out value)) return false;
                outValue = value;
                return true;
            }
            case UtType.SLONG:
            {
                int value;
                if (!int.TryParse(text, NumberStyles.Integer, culture, out value)) return false;
                outValue = value;
                return true;
            }
            case UtType.FLOAT:
            {
                float value;
                if (!float.TryParse(text, styles, culture, out value)) return false;
                outValue = value;
                return true;
            }
            case UtType.VECTOR3D:
            {
                // "1, 2.5,3" splits into three parts; Float style allows the spaces, giving
                // Vector3(1, 2.5, 3). With the invariant culture, "1,5" for a FLOAT field fails.
                string[] parts = text.Split(',');
                float x, y, z;
                if (parts.Length != 3
                    || !float.TryParse(parts[0], styles, culture, out x)
                    || !float.TryParse(parts[1], styles, culture, out y)
                    || !float.TryParse(parts[2], styles, culture, out z))
                {
                    return false;
                }
                outValue = new Vector3(x, y, z);
                return true;
            }
            case UtType.STRING:
            case UtType.IDSTRING:
            case UtType.KEYSTRING:
                // text keeps its spaces
                outValue = inText;
                return true;
            // Kinds without a case here, such as UTDATA, can't be given in a table file, and their
            // records fail with ERROR_TYPE_MISMATCH.
            default:
                return false;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// A binary container of typed records (RS_DATA/*.bin): named UtContainers, each with typed fields
/// (UtType) and records. A field of kind UTDATA holds a whole nested UtData, read the first time it
/// is asked for; a lookup with a null container uses the data's first container.
///
/// File layout (little endian, strings as BinaryWriter writes them: 7-bit length, then UTF-8):
///   int32 container count, then per container:
///     string name; int32 field count; per field: string name, int32 UtType;
///     int32 record count; per record, one value per field in field order.
///   Values: ULONG uint32, SLONG int32, FLOAT single, STRING/IDSTRING/KEYSTRING string,
///   VECTOR3D three singles, UTDATA int32 byte count and a nested file of that many bytes.
///   An array (kind + 1) is a UtTableArrayResEntry (uint32 flags, element kind, byte length of
///   the elements, element count) followed by its elements.
/// </summary>
public class UtData
{
    private List<UtContainer> mContainers = new List<UtContainer>();
    private UtStatus mLastStatus = UtStatus.NO_ERROR;

    /// <summary>
    /// Reads the data from inData. With inCopyData the data keeps its own copy of the bytes, which
    /// nested data is read from later; without it the caller's array must stay unchanged.
    /// </summary>
    public UtData(byte[] inData, bool inCopyData)
    {
        if (inData == null)
        {
            mLastStatus = UtStatus.ERROR_PARAMS;
            return;
        }

        byte[] data = inData;
        if (inCopyData)
        {
            data = new byte[inData.Length];
            Buffer.BlockCopy(inData, 0, data, 0, inData.Length);
        }
        Read(data, 0, data.Length);
    }

    private UtData(byte[] inData, int inOffset, int inLength)
    {
        Read(inData, inOffset, inLength);
    }

    /// <summary>
    /// NO_ERROR when the whole file was read; otherwise why it was not, and the data holds the
    /// containers read before the fault.
    /// </summary>
    public UtStatus pLastStatus
    {
        get { return mLastStatus; }
    }

    /// <summary>
    /// Null when no container has this name.
    /// </summary>
    public UtContainer GetContainer(string inName)
    {
        foreach (UtContainer container in mContainers)
        {
            if (container.pName == inName)
            {
                return container;
            }
        }
        return null;
    }

    public int GetRecordCount()
    {
        return GetRecordCount(null);
    }

    public int GetRecordCount(UtContainer inContainer)
    {
        UtContainer container = Resolve(inContainer);
        return (container != null) ? container.pRecordCount : 0;
    }

    public bool HasKey(UtContainer inContainer, string inKey)
    {
        UtContainer container = Resolve(inContainer);
        return container != null && container.GetFieldIndex(inKey) != -1;
    }

    public TYPE GetValue<TYPE>(string inKey, int inRecord)
    {
        return GetValue<TYPE>(null, inKey, inRecord);
    }

    /// <summary>
    /// default(TYPE) when the field or the record does not exist.
    /// </summary>
    public TYPE GetValue<TYPE>(UtContainer inContainer, string inKey, int inRecord)
    {
        UtContainer container = Resolve(inContainer);
        if (container == null)
        {
            return default(TYPE);
        }
        return ConvertValue<TYPE>(container.GetRawValue(inKey, inRecord));
    }

    /// <summary>
    /// 0 when the field is not an array or does not exist.
    /// </summary>
    public int GetArrayElementCount(UtContainer inContainer, string inKey, int inRecord)
    {
        UtContainer container = Resolve(inContainer);
        Array array = (container != null) ? container.GetRawValue(inKey, inRecord) as Array : null;
        return (array != null) ? array.Length : 0;
    }

    public TYPE GetArrayElementValue<TYPE>(UtContainer inContainer, string inKey, int inRecord, int inElement)
    {
        UtContainer container = Resolve(inContainer);
        Array array = (container != null) ? container.GetRawValue(inKey, inRecord) as Array : null;
        if (array == null || inElement < 0 || inElement >= array.Length)
        {
            return default(TYPE);
        }
        return ConvertValue<TYPE>(array.GetValue(inElement));
    }

    /// <summary>
    /// The first record from inStartRecord on whose field inKey holds inValue, or -1.
    /// </summary>
    public int FindRecord<TYPE>(UtContainer inContainer, int inStartRecord, string inKey, TYPE inValue)
    {
        UtContainer container = Resolve(inContainer);
        if (container == null || container.GetFieldIndex(inKey) == -1)
        {
            return -1;
        }

        for (int i = Math.Max(inStartRecord, 0); i < container.pRecordCount; i++)
        {
            if (object.Equals(ConvertValue<TYPE>(container.GetRawValue(inKey, i)), inValue))
            {
                return i;
            }
        }
        return -1;
    }

    private UtContainer Resolve(UtContainer inContainer)
    {
        if (inContainer != null)
        {
            return inContainer;
        }
        return (mContainers.Count > 0) ? mContainers[0] : null;
    }

    /// <summary>
    /// A stored value as TYPE: as it is when it already is one, an enum from its number or name,
    /// other numbers and text through their invariant form; default(TYPE) when it can't be.
    /// </summary>
    internal static TYPE ConvertValue<TYPE>(object inValue)
    {
        if (inValue == null)
        {
            return default(TYPE);
        }
        if (inValue is TYPE)
        {
            return (TYPE)inValue;
        }

        Type type = typeof(TYPE);
        try
        {
            if (type.IsEnum)
            {
                if (inValue is string)
                {
                    return (TYPE)Enum.Parse(type, (string)inValue, true);
                }
                return (TYPE)Enum.ToObject(type, Convert.ToInt64(inValue, CultureInfo.InvariantCulture));
            }
            if (inValue is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                return (TYPE)Convert.ChangeType(inValue, type, CultureInfo.InvariantCulture);
            }
        }
        catch (Exception)
        {
            // a value that can't be this type reads as the type's default
        }
        return default(TYPE);
    }

    private void Read(byte[] inData, int inOffset, int inLength)
    {
        BinaryReader reader = new BinaryReader(new MemoryStream(inData, inOffset, inLength, false));
        try
        {
            int containerCount = reader.ReadInt32();
            for (int c = 0; c < containerCount; c++)
            {
                string name = reader.ReadString();
                int fieldCount = reader.ReadInt32();
                string[] fieldNames = new string[fieldCount];
                UtType[] fieldTypes = new UtType[fieldCount];
                for (int f = 0; f < fieldCount; f++)
                {
                    fieldNames[f] = reader.ReadString();
                    fieldTypes[f] = (UtType)reader.ReadInt32();
                }

                int recordCount = reader.ReadInt32();
                object[][] records = new object[recordCount][];
                for (int r = 0; r < recordCount; r++)
                {
                    records[r] = new object[fieldCount];
                    for (int f = 0; f < fieldCount; f++)
                    {
                        records[r][f] = ReadValue(reader, fieldTypes[f], inData, inOffset);
                    }
                }
                mContainers.Add(new UtContainer(name, fieldNames, records));
            }
        }
        catch (EndOfStreamException)
        {
            Debug.LogError("ERROR: UTDATA ENDS BEFORE ITS LAST RECORD");
            mLastStatus = UtStatus.ERROR_OUT_OF_RANGE;
        }
        catch (NotImplementedException e)
        {
            Debug.LogError("ERROR: UTDATA " + e.Message);
            mLastStatus = UtStatus.ERROR_NOT_IMPLEMENTED;
        }
        catch (Exception e)
        {
            Debug.LogError("ERROR: UTDATA UNREADABLE: " + e.Message);
            mLastStatus = UtStatus.ERROR_TYPE_MISMATCH;
        }
    }

    private static object ReadValue(BinaryReader inReader, UtType inType, byte[] inData, int inOffset)
    {
        switch (inType)
        {
            case UtType.ULONG:      return inReader.ReadUInt32();
            case UtType.SLONG:      return inReader.ReadInt32();
            case UtType.FLOAT:      return inReader.ReadSingle();
            case UtType.STRING:
            case UtType.IDSTRING:
            case UtType.KEYSTRING:  return inReader.ReadString();
            case UtType.VECTOR3D:   return new Vector3(inReader.ReadSingle(), inReader.ReadSingle(), inReader.ReadSingle());
            case UtType.UTDATA:
            {
                int length = inReader.ReadInt32();
                int start = inOffset + (int)inReader.BaseStream.Position;
                if (length < 0 || start + length > inData.Length)
                {
                    throw new EndOfStreamException();
                }
                inReader.BaseStream.Seek(length, SeekOrigin.Current);
                return new Nested(inData, start, length);
            }
            case UtType.ULONG_ARRAY:
            case UtType.SLONG_ARRAY:
            case UtType.FLOAT_ARRAY:
            case UtType.STRING_ARRAY:
            case UtType.VECTOR3D_ARRAY:
            case UtType.UTDATA_ARRAY:
            case UtType.IDSTRING_ARRAY:
            case UtType.KEYSTRING_ARRAY:
                return ReadArray(inReader, inType, inData, inOffset);
            default:
                throw new NotImplementedException("FIELD KIND NOT SUPPORTED: " + inType);
        }
    }

    private static Array ReadArray(BinaryReader inReader, UtType inType, byte[] inData, int inOffset)
    {
        UtTableArrayResEntry entry = new UtTableArrayResEntry();
        entry.mFlags = inReader.ReadUInt32();
        entry.mType = inReader.ReadUInt32();
        entry.mLength = inReader.ReadUInt32();
        entry.mElementCount = inReader.ReadUInt32();

        // the element kind is the scalar kind just before the array kind
        UtType elementType = (UtType)((int)inType - 1);
        if (entry.mType != (uint)elementType)
        {
            throw new InvalidDataException("ARRAY OF " + (UtType)entry.mType + " IN A FIELD OF " + inType);
        }

        long end = inReader.BaseStream.Position + entry.mLength;
        Array array = Array.CreateInstance(ElementClass(elementType), (int)entry.mElementCount);
        for (int i = 0; i < array.Length; i++)
        {
            object value = ReadValue(inReader, elementType, inData, inOffset);
            Nested nested = value as Nested;
            array.SetValue((nested != null) ? nested.GetData() : value, i);
        }
        if (inReader.BaseStream.Position != end)
        {
            throw new InvalidDataException("ARRAY LENGTH " + entry.mLength + " DOES NOT FIT ITS ELEMENTS");
        }
        return array;
    }

    /// <summary>The element class of an array of the given kind.</summary>
    internal static Type ElementClass(UtType inType)
    {
        switch (inType)
        {
            case UtType.ULONG:    return typeof(uint);
            case UtType.SLONG:    return typeof(int);
            case UtType.FLOAT:    return typeof(float);
            case UtType.VECTOR3D: return typeof(Vector3);
            case UtType.UTDATA:   return typeof(UtData);
            default:              return typeof(string);
        }
    }

    /// <summary>
    /// A nested UtData kept as its place in the file until it is first asked for.
    /// </summary>
    internal class Nested
    {
        private byte[] mData;
        private int mOffset;
        private int mLength;
        private UtData mValue;

        public Nested(byte[] inData, int inOffset, int inLength)
        {
            mData = inData;
            mOffset = inOffset;
            mLength = inLength;
        }

        public UtData GetData()
        {
            if (mValue == null)
            {
                mValue = new UtData(mData, mOffset, mLength);
            }
            return mValue;
        }
    }

    /// <summary>
    /// A cursor on one record of a container: ++ moves it to the next record, and Exists tells
    /// whether it still points at one.
    /// </summary>
    public class Record
    {
        private UtData mData;
        private UtContainer mContainer;
        private int mIndex;

        public Record(UtData inData, UtContainer inContainer) : this(inData, inContainer, 0)
        {
        }

        public Record(UtData inData, UtContainer inContainer, int inIndex)
        {
            mData = inData;
            mContainer = inContainer;
            mIndex = inIndex;
        }

        public int pIndex
        {
            get { return mIndex; }
        }

        /// <summary>
        /// The stored value as read from the file, not converted; null when there is no such field.
        /// </summary>
        public object this[string inKey]
        {
            get { return Exists() ? mData.GetValue<object>(mContainer, inKey, mIndex) : null; }
        }

        public bool Exists()
        {
            return mData != null && mIndex >= 0 && mIndex < mData.GetRecordCount(mContainer);
        }

        public TYPE GetValue<TYPE>(string inKey)
        {
            return (mData != null) ? mData.GetValue<TYPE>(mContainer, inKey, mIndex) : default(TYPE);
        }

        public static Record operator ++(Record inRecord)
        {
            return new Record(inRecord.mData, inRecord.mContainer, inRecord.mIndex + 1);
        }
    }
}

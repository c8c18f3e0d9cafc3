using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One table of a table file, filled by UtDataIO.TableCollectionResAssign: typed fields found by
/// name or by their place, and records holding one value per field. An array field holds an array
/// of its element kind. Lookups are by field index and record index, as GetFieldIndex gives them.
/// </summary>
public class UtTable : IEnumerable
{
    private string mName;
    private List<string> mFieldNames = new List<string>();
    private List<UtType> mFieldTypes = new List<UtType>();
    private List<object[]> mRecords = new List<object[]>();

    internal UtTable(string inName)
    {
        mName = inName;
    }

    internal string pName
    {
        get { return mName; }
    }

    public int pRecordCount
    {
        get { return mRecords.Count; }
    }

    internal int AddField(string inName, UtType inType)
    {
        mFieldNames.Add(inName);
        mFieldTypes.Add(inType);
        return mFieldNames.Count - 1;
    }

    internal UtType GetFieldType(int inField)
    {
        return mFieldTypes[inField];
    }

    internal int pFieldCount
    {
        get { return mFieldNames.Count; }
    }

    internal void AddRecord(object[] inValues)
    {
        mRecords.Add(inValues);
    }

    /// <summary>
    /// -1 when the table has no field of this name.
    /// </summary>
    public int GetFieldIndex(string inName)
    {
        return mFieldNames.IndexOf(inName);
    }

    public int GetRecordCount()
    {
        return mRecords.Count;
    }

    public Record GetRecord(int inRecord)
    {
        return new Record(this, inRecord);
    }

    /// <summary>
    /// default(TYPE) when the field or the record does not exist.
    /// </summary>
    public TYPE GetValue<TYPE>(int inField, int inRecord)
    {
        return UtData.ConvertValue<TYPE>(GetRawValue(inField, inRecord));
    }

    /// <summary>
    /// 0 when the field is not an array or does not exist.
    /// </summary>
    public int GetArraySize(int inField, int inRecord)
    {
        Array array = GetRawValue(inField, inRecord) as Array;
        return (array != null) ? array.Length : 0;
    }

    public TYPE GetArrayElementValue<TYPE>(int inField, int inRecord, int inElement)
    {
        Array array = GetRawValue(inField, inRecord) as Array;
        if (array == null || inElement < 0 || inElement >= array.Length)
        {
            return default(TYPE);
        }
        return UtData.ConvertValue<TYPE>(array.GetValue(inElement));
    }

    /// <summary>
    /// A new array with every element of the field as TYPE; null when the field is not an array.
    /// </summary>
    public TYPE[] GetArray<TYPE>(int inField, int inRecord)
    {
        Array array = GetRawValue(inField, inRecord) as Array;
        if (array == null)
        {
            return null;
        }

        TYPE[] result = new TYPE[array.Length];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = UtData.ConvertValue<TYPE>(array.GetValue(i));
        }
        return result;
    }

    /// <summary>
    /// The first record from inStartRecord on whose field holds inValue (compared as text), or -1.
    /// </summary>
    public int FindRecord(int inStartRecord, int inField, string inValue)
    {
        if (inField < 0 || inField >= mFieldNames.Count)
        {
            return -1;
        }

        for (int i = Math.Max(inStartRecord, 0); i < mRecords.Count; i++)
        {
            if (UtData.ConvertValue<string>(mRecords[i][inField]) == inValue)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Walks the records in order.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        for (Record record = new Record(this, 0); record.Exists(); record++)
        {
            yield return record;
        }
    }

    private object GetRawValue(int inField, int inRecord)
    {
        if (inField < 0 || inField >= mFieldNames.Count || inRecord < 0 || inRecord >= mRecords.Count)
        {
            return null;
        }
        return mRecords[inRecord][inField];
    }

    /// <summary>
    /// A cursor on one record of a table: ++ moves it to the next record, and Exists tells whether
    /// it still points at one. Fields are found by name (the indexer) or by index.
    /// </summary>
    public class Record
    {
        private UtTable mTable;
        private int mIndex;

        public Record(UtTable inTable, int inIndex)
        {
            mTable = inTable;
            mIndex = inIndex;
        }

        /// <summary>
        /// A copy, which moves on its own.
        /// </summary>
        public Record(Record inRecord)
        {
            if (inRecord != null)
            {
                mTable = inRecord.mTable;
                mIndex = inRecord.mIndex;
            }
        }

        public UtTable pTable
        {
            get { return mTable; }
        }

        /// <summary>
        /// The stored value as read from the table, not converted; null when there is no such
        /// field.
        /// </summary>
        public object this[string inField]
        {
            get { return (mTable != null) ? mTable.GetRawValue(mTable.GetFieldIndex(inField), mIndex) : null; }
        }

        public bool Exists()
        {
            return mTable != null && mIndex >= 0 && mIndex < mTable.GetRecordCount();
        }

        public int GetArraySize(int inField)
        {
            return (mTable != null) ? mTable.GetArraySize(inField, mIndex) : 0;
        }

        public TYPE GetArrayElementValue<TYPE>(int inField, int inElement)
        {
            return (mTable != null) ? mTable.GetArrayElementValue<TYPE>(inField, mIndex, inElement) : default(TYPE);
        }

        public TYPE[] GetArray<TYPE>(int inField)
        {
            return (mTable != null) ? mTable.GetArray<TYPE>(inField, mIndex) : null;
        }

        public static Record operator ++(Record inRecord)
        {
            Record next = new Record(inRecord);
            next.mIndex++;
            return next;
        }
    }
}

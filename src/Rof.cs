/*
 * Loads the game's config tables from one asset bundle. Each table's text asset is parsed in
 * RofTable's constructor: the header line is skipped, and each later line becomes a row object
 * whose RofRow.ReadBody splits it at tabs and reads the ID. The row type's ReadFields then reads
 * the columns that follow by fixed position. Rows are kept in file order and also indexed by ID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using Knight.Core;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The config tables, read from the text assets of one bundle.
    /// </summary>
    public class RofManager : TSingleton<RofManager>
    {
        public RofTable<RofParameterRow> RofParameterTable;
        public RofTable<RofItemRow> RofItemTable;
        public RofTable<RofGameStageRow> RofGameStageTable;
        public RofTable<RofTurntableRow> RofTurntableTable;
        public RofTable<RofLanguageRow> RofLanguageTable;

        private RofManager()
        {
        }

        public Task Initialize(string rABPath)
        {
            // Each call loads the bundle from disk again and replaces all five tables.
            AssetBundle rBundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/" + rABPath);
            RofParameterTable = new RofTable<RofParameterRow>(rBundle.LoadAsset<TextAsset>("RofParameter").bytes);
            RofItemTable = new RofTable<RofItemRow>(rBundle.LoadAsset<TextAsset>("RofItem").bytes);
            RofGameStageTable = new RofTable<RofGameStageRow>(rBundle.LoadAsset<TextAsset>("RofGameStage").bytes);
            RofTurntableTable = new RofTable<RofTurntableRow>(rBundle.LoadAsset<TextAsset>("RofTurntable").bytes);
            RofLanguageTable = new RofTable<RofLanguageRow>(rBundle.LoadAsset<TextAsset>("RofLanguage").bytes);
            return Task.CompletedTask;
        }

        public string GetMultiLanguage(int nMultiLangID)
        {
            RofLanguageRow rRow = RofLanguageTable.GetDataByID(nMultiLangID);
            // A text id with no row gives an empty string rather than null.
            return rRow != null ? rRow.Text : string.Empty;
        }
    }

    /// <summary>
    /// A table's bytes are UTF-8 text: a header line naming the columns, then one row a line.
    /// </summary>
    public class RofTable<T> where T : RofRow, new()
    {
        private List<T> mRows = new List<T>();
        private Dict<int, T> mRowsByID = new Dict<int, T>();

        public RofTable(byte[] rData)
        {
            // Starts just past the first newline, skipping the header. Data with no newline gives
            // IndexOf -1, so the offset is 0 and the loop below never runs, leaving the table
            // empty.
            int nOffset = Array.IndexOf(rData, (byte)'\n') + 1;
            // ReadBody returns the start of the next line. After the last line that is the data's
            // length, with or without a final newline, so the loop ends there.
            while (nOffset > 0 && nOffset < rData.Length)
            {
                T rRow = new T();
                nOffset = rRow.ReadBody(rData, nOffset);
                mRows.Add(rRow);
                // With a duplicate ID, both rows stay in row order, but lookup by ID finds the
                // later one.
                mRowsByID[rRow.ID] = rRow;
            }
        }

        public int RowNum
        {
            get { return mRows.Count; }
        }

        public T GetDataByRow(int nRow)
        {
            return mRows[nRow];
        }

        /// <summary>
        /// Null when no row has the ID.
        /// </summary>
        public T GetDataByID(int nID)
        {
            T rRow = null;
            mRowsByID.TryGetValue(nID, ref rRow);
            return rRow;
        }
    }

    /// <summary>
    /// A row's fields are tab-separated in its field order, the ID first.
    /// </summary>
    public abstract class RofRow : IRofBase
    {
        public int ID;

        public int ReadBody(byte[] rData, int nOffset)
        {
            // A row ends at the next newline or, on the last line, at the end of the data.
            int nEnd = Array.IndexOf(rData, (byte)'\n', nOffset);
            if (nEnd < 0)
            {
                nEnd = rData.Length;
            }
            // The trailing \r is trimmed so CRLF files parse too. Worked example: in
            // "ID\tText\n5\tHi\r\n" the row starts at 8 and its newline is at 13. The fields are
            // "5" and "Hi", ID is 5, and 14, the data's length, is returned.
            string[] rFields = Encoding.UTF8.GetString(rData, nOffset, nEnd - nOffset).TrimEnd('\r').Split('\t');
            // An empty line gives an empty ID field, which int.Parse rejects with FormatException.
            ID = ToInt(rFields[0]);
            ReadFields(rFields);
            return nEnd + 1;
        }

        protected abstract void ReadFields(string[] rFields);

        protected static int ToInt(string rField)
        {
            // The invariant culture makes numbers parse the same in every locale, with "." as the
            // decimal point.
            return int.Parse(rField, CultureInfo.InvariantCulture);
        }

        protected static float ToFloat(string rField)
        {
            return float.Parse(rField, CultureInfo.InvariantCulture);
        }
    }

    public class RofParameterRow : RofRow
    {
        public int Param1;

        protected override void ReadFields(string[] rFields)
        {
            Param1 = ToInt(rFields[1]);
        }
    }

    public class RofGameStageRow : RofRow
    {
        public float InitSpeed;
        public float SpeedAccTime;
        public float MaxSpeed;
        public string AssetPaths;
        public int SenceCount;

        /// <summary>
        /// Columns are read by fixed position after the ID. A line with fewer than six fields
        /// throws IndexOutOfRangeException.
        /// </summary>
        protected override void ReadFields(string[] rFields)
        {
            InitSpeed = ToFloat(rFields[1]);
            SpeedAccTime = ToFloat(rFields[2]);
            MaxSpeed = ToFloat(rFields[3]);
            AssetPaths = rFields[4];
            SenceCount = ToInt(rFields[5]);
        }
    }

    public class RofItemRow : RofRow
    {
        public string Name;
        public int Type;
        public int ObtainType;
        public int Price;
        public string IconName;
        public string ResName;

        protected override void ReadFields(string[] rFields)
        {
            Name = rFields[1];
            Type = ToInt(rFields[2]);
            ObtainType = ToInt(rFields[3]);
            Price = ToInt(rFields[4]);
            IconName = rFields[5];
            ResName = rFields[6];
        }
    }

    public class RofTurntableRow : RofRow
    {
        public int Probality;
        public string AwardConfigItem;

        protected override void ReadFields(string[] rFields)
        {
            Probality = ToInt(rFields[1]);
            AwardConfigItem = rFields[2];
        }
    }

    public class RofLanguageRow : RofRow
    {
        public string Text;

        protected override void ReadFields(string[] rFields)
        {
            Text = rFields[1];
        }
    }
}

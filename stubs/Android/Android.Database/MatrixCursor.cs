// Stands in for Mono.Android's Android.Database.MatrixCursor (a cursor over rows held in memory).
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Runtime;

namespace Android.Database
{
    [Register ("android/database/MatrixCursor", DoNotGenerateAcw = true)]
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows = new List<object[]> ();
        int position = -1;

        public MatrixCursor (string[] columnNames)
        {
            columns = columnNames ?? new string [0];
        }

        public void AddRow (object[] columnValues)
        {
            var row = new object [columns.Length];
            // A row whose length differs from the column count is cut short or padded with nulls
            // here, where Android's MatrixCursor throws IllegalArgumentException.
            Array.Copy (columnValues, row, Math.Min (row.Length, columnValues.Length));
            rows.Add (row);
        }

        public int Count => rows.Count;
        public int Position => position;
        public int ColumnCount => columns.Length;
        public bool IsClosed { get; private set; }

        public bool MoveToPosition (int position)
        {
            this.position = Math.Max (-1, Math.Min (rows.Count, position));
            return this.position >= 0 && this.position < rows.Count;
        }

        public bool MoveToFirst () => MoveToPosition (0);
        public bool MoveToNext () => MoveToPosition (position + 1);
        public int GetColumnIndex (string columnName) => Array.IndexOf (columns, columnName);

        public int GetColumnIndexOrThrow (string columnName)
        {
            int index = GetColumnIndex (columnName);
            if (index < 0)
                throw new Java.Lang.IllegalArgumentException ("column '" + columnName + "' does not exist");
            return index;
        }

        public string GetColumnName (int columnIndex) => columns [columnIndex];
        public string[] GetColumnNames () => (string[]) columns.Clone ();

        object Value (int columnIndex)
        {
            if (position < 0 || position >= rows.Count)
                throw new CursorIndexOutOfBoundsException ("Index " + position + " requested, with a size of " + rows.Count);
            return rows [position] [columnIndex];
        }

        /// <summary>
        /// A null value gives an empty string here, because Convert.ToString turns null into empty,
        /// while Android's MatrixCursor returns null.
        /// </summary>
        public string GetString (int columnIndex) => Convert.ToString (Value (columnIndex), CultureInfo.InvariantCulture);
        public int GetInt (int columnIndex) => Convert.ToInt32 (Value (columnIndex) ?? 0, CultureInfo.InvariantCulture);
        public long GetLong (int columnIndex) => Convert.ToInt64 (Value (columnIndex) ?? 0, CultureInfo.InvariantCulture);
        public double GetDouble (int columnIndex) => Convert.ToDouble (Value (columnIndex) ?? 0, CultureInfo.InvariantCulture);
        public byte[] GetBlob (int columnIndex) => Value (columnIndex) as byte[];
        public bool IsNull (int columnIndex) => Value (columnIndex) == null;
        public void Close () => IsClosed = true;
    }

    [Register ("android/database/CursorIndexOutOfBoundsException", DoNotGenerateAcw = true)]
    public class CursorIndexOutOfBoundsException : Java.Lang.IndexOutOfBoundsException
    {
        public CursorIndexOutOfBoundsException (string desc) : base (desc) { }
    }
}

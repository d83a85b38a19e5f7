using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data.SQLite;
using System.Data.Common;

namespace aPlayer2 {
    /// <summary>
    /// The entire result of Query is read into memory in the constructor. The reader is closed
    /// before the constructor returns, and navigation only moves Index over the stored rows.
    /// </summary>
    public class RecordSet {

        // Fields
        private int Count;  // Number of records
        private KeyValuePair<string, object>[][] Data;  // Data
        private string[] Fields;    // Names of fields
        private int Index;  // The index of the current record

        // Constructor
        public RecordSet(string Query) {

            List<KeyValuePair<string, object>[]> Result = new List<KeyValuePair<string, object>[]>();

            Index = 0;  // Initialization

            using (SQLiteCommand cmd = new SQLiteCommand(Query, Database.Connection)) {
                using (SQLiteDataReader rd = cmd.ExecuteReader()) {

                    // Get information about the fields
                    int FieldCount = rd.FieldCount;
                    Fields = new string[FieldCount];
                    for (int i = 0; i < FieldCount; i++)
                        Fields[i] = rd.GetName(i);

                    // Read all records

                    while (rd.Read()) {

                        KeyValuePair<string, object>[] CurrentRecord = new KeyValuePair<string, object>[FieldCount];

                        for (int i = 0; i < FieldCount; i++) {
                            // A NULL value is stored as null.
                            if (rd.IsDBNull(i)) {
                                CurrentRecord[i] = new KeyValuePair<string, object>(Fields[i], null);
                                continue;
                            }
                            // Columns whose declared type name is one of these integer names are
                            // read with GetInt32 and stored boxed as int. Every other type is read
                            // with GetString.
                            switch (rd.GetDataTypeName(i).ToLower()) {
                                case "integer":
                                case "int":
                                case "int64":
                                case "int32":
                                    CurrentRecord[i] = new KeyValuePair<string, object>(Fields[i], rd.GetInt32(i));
                                    break;
                                default:
                                    CurrentRecord[i] = new KeyValuePair<string, object>(Fields[i], rd.GetString(i));
                                    break;
                            }
                        }

                        Result.Add(CurrentRecord);
                    }
                    rd.Close();
                    Data = Result.ToArray();
                    Count = Data.Length;
                }
            }
        }
        /// <summary>
        /// Retrieves the value of the current record stored in the specified field
        /// </summary>
        /// <param name="Field">The index of the field to be retrieved</param>
        /// <returns>The value of the field</returns>
        public object FieldValue(int Field) {
            // There is no bounds check. Callers test EOF before reading, and MovePrevious below 0
            // is not prevented.
            return Data[Index][Field].Value;
        }
        /// <summary>
        /// Retrieves the value of the current record stored in the specified field
        /// </summary>
        /// <param name="Field">The name of the field to be retrieved</param>
        /// <returns>The value of the field</returns>
        public object FieldValue(string Field) {
            // An unknown name makes IndexOf return -1, which throws IndexOutOfRangeException here.
            return Data[Index][IndexOf(Field)].Value;
        }
        /// <summary>
        /// Retrieves the index of a field based on the name provided
        /// </summary>
        /// <param name="Field">The field name whose index will be returned</param>
        /// <returns>The index of the field</returns>
        private int IndexOf(string Field) {
            int i = 0;
            foreach (string name in Fields) { 
                // Matching is exact and case-sensitive. With duplicate column names, the first one
                // wins.
                if(name.Equals(Field)) { 
                    return i;
                }
                i++;
            }
            return -1;
        }
        /// <summary>
        /// This moves to the next record in the recordset
        /// </summary>
        public void MoveNext() { Index++; }
        /// <summary>
        /// This moves back to the previous record in the recordset
        /// </summary>
        public void MovePrevious() { Index--; }

        public int CurrentPosition { get { return Index; } }
        /// <summary>
        /// An empty result is at EOF right away, since Count is 0.
        /// </summary>
        public bool EOF { get { return Index >= Count; } }
        public int RecordCount { get { return Count; } }
    }
}

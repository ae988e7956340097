/*
 * Declares the contracts for moving tabular data between a map and outside files. Export sources
 * and import sources hand out one row at a time through Next, which returns a bool, and through
 * indexers by column name or position. Targets get data through NewCol, NewRow and newValue on
 * export, or give it through indexers on import. All four interfaces start with a Prepare that
 * takes a PnPMap. The structs pair a cell's row id and column with its old and new values.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Data;
using System.Collections.Specialized;
using System.Windows;

namespace Autodesk.ProcessPower.Common
{
    internal delegate void ObjectChecker();

    /// <summary>
    /// Holds the export target's per-column calls; it is disposable, so callers own its release.
    /// </summary>
    public interface PnPExportTarget : IDisposable
    {
        void Prepare(PnPMap classMap);
        void Final();

        void NewCol(string name, bool readOnly);
        void NewRow();
        void newValue(string val);

        string ActiveSheet { get; set;}
        string FilePath { get; set; }
    };

    public interface PnPExportSource : IDisposable
    {
        void Prepare(PnPMap map);
        void Close();

        List<string> GetPropertyNames();
        int NumProperties { get;}
        /// <summary>
        /// Returns every row at once as lists of cell strings, unlike the Next-and-indexer path.
        /// </summary>
        List<List<string>> GetRows();
        bool IsReadOnly(string colname);
        
        bool Next();
        string this[string index] { get;}
        string this[int index] { get;}

        string SheetName { get;}
        System.Data.DataTable DataTable { get; set; }
        bool IsFlag { get; set;}
    };

    public interface PnPImportSource : IDisposable
    {
        void Prepare(PnPMap map);

        StringCollection getPropertyNames();
        bool Next();
        string this[string index] { get;}
        string this[int index] { get;}
        int Count { get;}
        string FileName { get; }
        string SheetName { get; }
    };

    public interface PnPImportTarget
    {
        void Prepare(PnPMap map);
        void Finish();

        StringCollection getPropertyNames();
        string GetBoundPropertyName(string propName);
        void Reset();
        bool Next();
        /// <summary>
        /// Reads a cell by column and row position; the other indexers take a name or the current
        /// row.
        /// </summary>
        string this[int xindex, int yindex] { get;}
        string this[string col, int row] { get;}
        string this[string index] { get;}
        string this[int index] { get;}

        /// <summary>
        /// Builds a MapCellKey for a row index, with keyCol naming the column that supplies the id.
        /// </summary>
        MapCellKey MakeDiffKey(string keyCol, string colName, int rowIdx);
    };

    public struct MapCellKey
    {
        public int id;
        public string colName;
    };

    /// <summary>
    /// Keeps the before and after text of one changed cell, with the file it came from.
    /// </summary>
    public struct MapCellValue
    {
        public string cellOldValue;
        public string cellNewValue;
        public string excelFileName;
    };

    public interface PnPAbstractCollection<T>
    {
        T this[int idx] { get; }
        int Count { get; }
    };

    public interface ISheetDescription
    {
        string SheetName { get; set; }
    };

    /// <summary>
    /// Has explicit values 0, 1 and 2, so stored numbers keep their meaning.
    /// </summary>
    public enum QuotaStatus
    {
        BeginWith = 0,
        EndWith = 1,
        NA = 2
    };
}

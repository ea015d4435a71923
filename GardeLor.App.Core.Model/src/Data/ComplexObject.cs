/*
 * Dictionary of column values that can be cut down to the columns a set of column options selects.
 * Each Get method keeps the options whose flag is set, takes their column ids, and copies the
 * matching values into a new ComplexObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static GardeLor.App.Core.Model.Definition.DataSetBrick;

namespace GardeLor.App.Core.Model.Data
{
    public class ComplexObject : DataDictionary
    {
        public ComplexObject()
        {
        }

        public ComplexObject(IDictionary<string, object> dictionary) : base(dictionary)
        {
            if (dictionary == null) throw new ArgumentNullException(nameof(dictionary));
        }

        public ComplexObject GetResults(IEnumerable<ColumnOption> options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            // Options with a null ColumnId are dropped by OfType<string>. A selected id missing
            // from this object makes the indexer throw KeyNotFoundException, and two options with
            // the same id make ToDictionary throw ArgumentException. Example: options A
            // (DisplayResult set) and B (not set) on {A:1,B:2,C:3} give {A:1}.
            return new ComplexObject(options.Where(o => o.DisplayResult).Select(o => o.ColumnId).OfType<string>().ToDictionary(columnId => columnId, columnId => this[columnId]));
        }

        public ComplexObject GetValues(IEnumerable<ColumnOption> options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            return new ComplexObject(options.Where(o => o.IsValue).Select(o => o.ColumnId).OfType<string>().ToDictionary(columnId => columnId, columnId => this[columnId]));
        }

        public ComplexObject GetDetails(IEnumerable<ColumnOption> options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            return new ComplexObject(options.Where(o => o.DisplayDetail).Select(o => o.ColumnId).OfType<string>().ToDictionary(columnId => columnId, columnId => this[columnId]));
        }

        public ComplexObject GetSearchable(IEnumerable<ColumnOption> options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            return new ComplexObject(options.Where(o => o.CanSearch).Select(o => o.ColumnId).OfType<string>().ToDictionary(columnId => columnId, columnId => this[columnId]));
        }

        public ComplexObject GetSorted(IEnumerable<ColumnOption> options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            // No flag filter here, so every option with a non-null column id is copied.
            return new ComplexObject(options.Select(o => o.ColumnId).OfType<string>().ToDictionary(columnId => columnId, columnId => this[columnId]));
        }
    }
}

/*
 * Answers text searches over the complex objects of a data set brick's asset, keeping the objects
 * of the last brick in memory so repeated searches on the same brick skip the asset read.
 * SearchAsync first loads through LoadAsync, then either lists every object when the text is blank
 * or hands off to Search, which filters lazily through CheckColumns and StringContains. Registered
 * as a singleton, so the cached brick and list are shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(DataSetBrickSearchService), ServiceBehaviour.Singleton)]
    public class DataSetBrickSearchService
    {
        // Fields

        private DataSetBrick? currentBrick;

        /// <summary>
        /// Objects of currentBrick's asset; after the constructor only LoadAsync replaces it, and
        /// always as a whole list.
        /// </summary>
        private List<ComplexObject> complexObjects;
        private readonly ISmapAssetService smapAssetService;


        // Constructors

        public DataSetBrickSearchService(ISmapAssetService smapAssetService)
        {
            complexObjects = new List<ComplexObject>();
            this.smapAssetService = smapAssetService ?? throw new ArgumentNullException(nameof(smapAssetService));
        }


        // Public Methods

        public async Task<IEnumerable<DataSet>> SearchAsync(string searchValue, DataSetBrick brick, TokenDescriptor smapToken)
        {
            if (searchValue is null)
            {
                throw new ArgumentNullException(nameof(searchValue));
            }

            if (brick is null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (smapToken is null)
            {
                throw new ArgumentNullException(nameof(smapToken));
            }

            await LoadAsync(brick, smapToken).ConfigureAwait(false);

            // A blank search matches every object: each gets no matched columns, and the last two
            // arguments are its position and its position plus one, so the object at 0 is shown as
            // 1.
            if (string.IsNullOrWhiteSpace(searchValue))
            {
                var columnOptions = brick.Columns ?? throw new InvalidOperationException();
                return complexObjects.Select((o, i) => new DataSet(o, columnOptions, Enumerable.Empty<string>(), i, i + 1));
            }

            return Search(searchValue);
        }


        // Private Methods

        private IEnumerable<DataSet> Search(string searchValue)
        {
            // Splits on single spaces and drops empty pieces, so "ab  12" gives the terms ab and
            // 12; the caller has already ruled out blank text, so at least one term remains.
            List<string> searchValues = searchValue.Split(' ')
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Select(s => s.Trim())
                .ToList();

            var searchIndex = 1;
            foreach (ComplexObject complexObject in complexObjects)
            {
                List<DataSetBrick.ColumnOption> columnOptions = currentBrick?.Columns ?? throw new InvalidOperationException();
                // A null result means some term matched no value, so the object is left out.
                IEnumerable<string>? searchableColumns = CheckColumns(complexObject.GetSearchable(columnOptions), searchValues);
                if (searchableColumns is null)
                {
                    continue;
                }

                // The index is the object's position in the full list, while searchIndex counts
                // only hits, starting at 1.
                int index = complexObjects.IndexOf(complexObject);
                yield return new DataSet(complexObject, currentBrick.Columns, searchableColumns, index, searchIndex++);
            }
        }

        /// <summary>
        /// Every term must occur in at least one value, and the result is the union of the keys
        /// whose values held any term. Example: terms ab and 12 against Name=Abc and Code=x12 give
        /// [Name, Code], while an object with no value containing 12 gives null.
        /// </summary>
        private static IEnumerable<string>? CheckColumns(ComplexObject complexObject, IEnumerable<string> searchValues)
        {
            var columns = new List<string>();
            foreach (var searchValue in searchValues)
            {
                List<string> searchableColumns = complexObject
                    .Where(pair => StringContains(pair.Value?.ToString(), searchValue))
                    .Select(pair => pair.Key)
                    .ToList();

                if (!searchableColumns.Any())
                {
                    return null;
                }

                columns = columns.Concat(searchableColumns).Distinct().ToList();
            }

            return columns;
        }

        private async Task LoadAsync(DataSetBrick brick, TokenDescriptor smapToken)
        {
            if (brick is null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (smapToken is null)
            {
                throw new ArgumentNullException(nameof(smapToken));
            }

            // The cache is reused only for the same brick (compared with ==) and a non-empty list,
            // so an asset that yielded no objects is read again on each search.
            if (currentBrick == brick && complexObjects.Any())
            {
                return;
            }

            // The cache is replaced whole after the await, so a search running at the same time on
            // this singleton keeps the list it started with and never sees it cleared or refilled.
            CustomAsset asset = EnsureNotNull.ForArgumentMember(() => brick.Asset);
            List<ComplexObject> complexObjectsOfAsset = await smapAssetService.ReadComplexObjectsAsync(smapToken, asset);
            currentBrick = brick;
            complexObjects = complexObjectsOfAsset;
        }

        /// <summary>
        /// Null values never match; the default comparison ignores case using the current culture.
        /// </summary>
        private static bool StringContains(string? source, string toCheck, StringComparison comp = StringComparison.CurrentCultureIgnoreCase)
        {
            if (source is null)
            {
                return false;
            }

            return source.Contains(toCheck, comp);
        }
    }
}

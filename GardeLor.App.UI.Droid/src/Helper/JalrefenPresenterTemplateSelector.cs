/*
 * Chooses the layout for each brick view model in a recycler list. At construction it collects, by
 * reflection, the names of all Resource.Layout constants starting with Brick_; a view model's view
 * type is then the id of the layout named after its class, and that view type doubles as the
 * layout id. Items with no matching layout, and null items, get the BrickNotImplemented layout.
 */
using System.Linq;
using System.Reflection;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;

using System.Collections.Generic;
using Android.Content.Res;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace GardeLor.App.UI.Droid.Helper
{
    public class JalrefenPresenterTemplateSelector : IMvxTemplateSelector
    {
        private const string BrickResourcePrefix = "Brick_";
        private const int DefaultErrorLayoutId = Resource.Layout.BrickNotImplemented;
        private readonly List<string> availableViews;
        private readonly string resourcePackageName;
        private readonly Resources resources;

        public JalrefenPresenterTemplateSelector()
        {
            availableViews = typeof(Resource.Layout)
                .GetFields()
                .Where(fi => fi.IsLiteral && !fi.IsInitOnly && fi.Name.StartsWith(BrickResourcePrefix))
                .Select(fi => fi.Name).ToList();

            var androidContext = Android.App.Application.Context;
            resources = androidContext.Resources;
            resourcePackageName = androidContext.PackageName;
        }

        public int GetItemViewType(object forItemObject)
        {
            if (forItemObject == null)
                return DefaultErrorLayoutId;

            var viewModel = (IBrickViewModel) forItemObject;
            const string prefix = BrickResourcePrefix;
            // Example: a TextBrickViewModel yields Brick_Text, lowercased to brick_text for the
            // resource lookup by name. Items that are not IBrickViewModel fail the cast above with
            // an exception.
            var viewname = prefix + viewModel.GetType().Name.Replace("BrickViewModel", "");
            if (availableViews.Contains(viewname))
                return resources?.GetIdentifier(viewname.ToLowerInvariant(), "layout", resourcePackageName)
                       ?? DefaultErrorLayoutId;

            return DefaultErrorLayoutId;
        }

        public int GetItemLayoutId(int fromViewType)
        {
            // In this case the viewType is the same as the layoutResource
            return fromViewType;
        }

        public int ItemTemplateId { get; set; }
    }
}

/*
 * Chooses a row layout for start page list items. Static page info gets the information panel
 * cell, form page info gets the form cell, and anything else falls back to ItemTemplateId.
 */
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.IoC;
using GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition.SmapPageInfo;

namespace GardeLor.App.UI.Droid.Helper
{
    public class SmapStartPageListTemplateSelector : IMvxTemplateSelector
    {
        public int GetItemViewType(object item)
        {
            switch (item)
            {
                case IStaticSmapPageInfoViewModel:
                    return Resource.Layout.cell_found_smap_information_panel;
                case SmapFormPageInfoViewModel:
                    return Resource.Layout.cell_found_smap_form;
                default:
                    return -1;
            }
        }

        public int GetItemLayoutId(int viewType)
        {
            // -1 marks an unknown item; otherwise the view type is itself the layout id.
            return viewType != -1 ? viewType : ItemTemplateId;
        }

        public int ItemTemplateId { get; set; }
    }
}

/*
 * Visibility context for a section divider that hides the divider while its section is the first
 * visible section on its parent page. In every other case it takes the visibility reported by the
 * base context.
 */
using System;
using System.Linq;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext
{
    public class SectionDividerViewModelVisibilityContext : BrickViewModelVisibilityContext
    {
        public SectionDividerViewModelVisibilityContext(ISectionBrickModule brickModule, SectionDividerBrickViewModel brickViewModel) : base(brickModule, brickViewModel)
        {
            if (brickModule == null)
            {
                throw new ArgumentNullException("brickModule");
            }
            if (brickViewModel == null)
            {
                throw new ArgumentNullException("brickViewModel");
            }
        }

        #region IBrickViewModelVisibilityContext

        /// <summary>
        /// The divider is shown only if the base context reports it visible and its own section is
        /// not the page's first visible section.
        /// </summary>
        public override bool IsVisible => base.IsVisible && !IsFirstVisibleSection;

        private bool IsFirstVisibleSection
        {
            get
            {
                // If the module's parent is not an IPageModule, the null-conditional operator
                // yields null. The comparison below then fails and this check does not hide the
                // divider.
                var parentPageModule = ((IModule)brickModule).Parent as IPageModule;

                var firstVisibleBrickPageModule = parentPageModule?.Sections.FirstOrDefault(x => ((IBrickModule)x).IsVisible);
                // The cast to object makes this a reference comparison against the first section
                // whose IsVisible is true.
                return (object)brickModule == firstVisibleBrickPageModule;
            }
        }

        #endregion
    }
}

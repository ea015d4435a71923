/*
 * Exposes one process-wide AppResources instance, shared by every accessor, through an instance
 * property.
 */
using System.Resources;

namespace GardeLor.App.Core.Shared.Localization
{
    public class AppResourcesAccessor
    {
        private static readonly AppResources Resources = new AppResources();

        public AppResources Strings => Resources;
    }
}

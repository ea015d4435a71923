/*
 * Walks a module descriptor's Parent chain to find its context. Hierarchy lists the chain from the
 * root down. GetPageModuleDescriptor climbs to the nearest page descriptor, and DataRecordId and
 * SmapToken read their values from it, falling back to empty defaults when no page descriptor sits
 * above.
 */
using System;
using System.Collections.Generic;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Model
{
    public static class ModuleDescriptorExtension
    {
        public static IEnumerable<IModuleDescriptor> Hierarchy(this IModuleDescriptor descriptor)
        {
            // Because this is an iterator, the check only throws once the result is enumerated,
            // not at the call.
            if (descriptor == null)
            {
                throw new ArgumentNullException(nameof(descriptor));
            }

            // Parents are yielded before the descriptor itself: for a field inside a section
            // inside a page, Hierarchy(field) gives page, section, field.
            if (descriptor.Parent != null)
            {
                foreach (IModuleDescriptor parentDesc in descriptor.Parent.Hierarchy())
                {
                    yield return parentDesc;
                }
            }

            yield return descriptor;
        }

        public static Guid DataRecordId(this IModuleDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException(nameof(descriptor));
            }

            PageModuleDescriptor pageModuleDescriptor = descriptor.GetPageModuleDescriptor();
            // Guid.Empty when no page descriptor is found on the chain.
            return pageModuleDescriptor?.DataRecordId ?? Guid.Empty;
        }

        public static TokenDescriptor SmapToken(this IModuleDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException(nameof(descriptor));
            }

            PageModuleDescriptor pageModuleDescriptor = descriptor.GetPageModuleDescriptor();
            return pageModuleDescriptor?.SmapToken;
        }

        public static PageModuleDescriptor GetPageModuleDescriptor(this IModuleDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException(nameof(descriptor));
            }

            // A page descriptor returns itself. Otherwise the search recurses upward until one is
            // found or a null parent ends it.
            if (descriptor is PageModuleDescriptor moduleDescriptor)
            {
                return moduleDescriptor;
            }

            IModuleDescriptor parent = descriptor.Parent;
            if (parent == null)
            {
                return null;
            }

            return parent.GetPageModuleDescriptor();
        }
    }
}

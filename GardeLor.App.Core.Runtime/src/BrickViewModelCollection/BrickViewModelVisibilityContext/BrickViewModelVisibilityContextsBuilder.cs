/*
 * Turns a tree of brick modules into the flat, ordered list of visibility contexts that the
 * manager shows. A section becomes a divider, the section brick and a spacer, followed by its
 * children. An inline group is flattened into its children, wrapped in start and end markers when
 * emphasized. Report-mail modules produce nothing, and any other module becomes its brick followed
 * by a spacer. The output is built lazily, so each enumeration creates new view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FluentResults;

using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.Factory;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext {
    [Service(typeof(IBrickViewModelVisibilityContextsBuilder), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class BrickViewModelVisibilityContextsBuilder : IBrickViewModelVisibilityContextsBuilder {
        private readonly IBrickViewModelFactory brickViewModelFactory;

        public BrickViewModelVisibilityContextsBuilder(IBrickViewModelFactory brickViewModelFactory) {
            if (brickViewModelFactory == null) {
                throw new ArgumentNullException(nameof(brickViewModelFactory));
            }
            this.brickViewModelFactory = brickViewModelFactory;
        }
        public IEnumerable<IBrickViewModelVisibilityContext> Build(IEnumerable<IBrickModule> brickModules) {
            if (brickModules == null) {
                throw new ArgumentNullException(nameof(brickModules));
            }

            // A spacer with false always leads. Example: section S with child A and an emphasized
            // inline group G holding B yields spacer(false), divider S, S, spacer(false), A,
            // spacer(false), start G, spacer(true), B, spacer(true), end G, spacer(false).
            return brickModules.SelectMany(CreateBrickVisibilityContexts)
                               .Prepend(new SpacerBrickViewModelVisibilityContext(false));
        }

        private IEnumerable<IBrickViewModelVisibilityContext> CreateBrickVisibilityContexts(IBrickModule module, Int32 index) {
            // Cases are tried in order, so a section module takes the section path even if it also
            // matches a later case; groups shown on their own page fall to the default case and
            // appear as a single brick.
            switch (module) {
                case ISectionBrickModule sectionModule: {
                        foreach (var context in this.CreateBrickVisibilityContextsForSection(sectionModule)) {
                            yield return context;
                        }
                        yield break;
                    }
                case IGroupBrickModule groupBrickModule when !groupBrickModule.DisplayOnOwnPage: {
                        foreach (var context in this.CreateBrickVisibilityContextsForInlineGroup(groupBrickModule)) {
                            yield return context;
                        }
                        yield break;
                    }
                case ISendReportMailBrickModule _: {
                        yield break;
                    }
                default: {
                        yield return new BrickViewModelVisibilityContext(module, this.brickViewModelFactory.Create(module));
                        yield return new SpacerBrickViewModelVisibilityContext(IsWithinVisibleGroup(module));
                        yield break;
                    }
            }
        }

        private IEnumerable<IBrickViewModelVisibilityContext> CreateBrickVisibilityContextsForInlineGroup(IGroupBrickModule groupBrickModule) {
            if (groupBrickModule.IsEmphasized) {
                // The start and end markers use the group module, so they hide together with the
                // group.
                yield return new BrickViewModelVisibilityContext(groupBrickModule, new GroupStartBrickViewModel());
                yield return new SpacerBrickViewModelVisibilityContext(true);
            }

            // Children are expanded with the same rules, so nested sections and groups flatten
            // recursively.
            foreach (var context in groupBrickModule.ChildModules.SelectMany(this.CreateBrickVisibilityContexts)) {
                yield return context;
            }

            if (groupBrickModule.IsEmphasized) {
                yield return new BrickViewModelVisibilityContext(groupBrickModule, new GroupEndBrickViewModel());
                yield return new SpacerBrickViewModelVisibilityContext(false);
            }
        }

        private IEnumerable<IBrickViewModelVisibilityContext> CreateBrickVisibilityContextsForSection(ISectionBrickModule sectionModule) {
            yield return new SectionDividerViewModelVisibilityContext(sectionModule, new SectionDividerBrickViewModel());
            yield return new BrickViewModelVisibilityContext(sectionModule, this.brickViewModelFactory.Create(sectionModule));
            yield return new SpacerBrickViewModelVisibilityContext(false);

            foreach (var context in sectionModule.ChildModules.SelectMany(this.CreateBrickVisibilityContexts)) {
                yield return context;
            }
        }

        private static bool IsWithinVisibleGroup(IModule module) {
            // True only when the direct parent is an emphasized group; a missing parent or any
            // other parent type gives false.
            return (module.Parent as IGroupBrickModule)?.IsEmphasized ?? false;
        }
    }
}

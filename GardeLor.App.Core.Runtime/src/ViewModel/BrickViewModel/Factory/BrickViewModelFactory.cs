/*
 * Builds the view model for a brick module by resolving, from the Autofac lifetime scope, the
 * implementation registered under the brick's type name, with the module passed in as a
 * constructor argument.
 */
using Autofac;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.Factory
{
  [Service(typeof(IBrickViewModelFactory))]
  public class BrickViewModelFactory : IBrickViewModelFactory
  {
    private readonly ILifetimeScope lifetimeScope;

    public BrickViewModelFactory(ILifetimeScope lifetimeScope)
    {
      this.lifetimeScope = lifetimeScope ?? throw new System.ArgumentNullException(nameof(lifetimeScope));
    }

    public IIdentifiedBrickViewModel Create(IBrickModule module)
    {
      if (module == null)
        throw new System.ArgumentNullException(nameof(module));

      var named = module.Brick.Type;
      // The parameter is typed by the module's runtime class, not by IBrickModule, so constructors
      // that ask for a concrete module class receive it.
      var typedParameter = new TypedParameter(module.GetType(), module);

      return lifetimeScope.ResolveNamed<IIdentifiedBrickViewModel>(named, typedParameter);
    }
  }
}

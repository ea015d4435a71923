namespace GardeLor.App.Core.Shared.IoC
{
    public enum ServiceBehaviour
    {
        /// <summary>
        /// The numeric values are explicit, so reordering the members does not change any stored or
        /// compared value.
        /// </summary>
        NewInstance = 0,    // Short Term
        Singleton = 1,      // Singleton Response
        InstancePerLifetimeScope = 2
    }
}

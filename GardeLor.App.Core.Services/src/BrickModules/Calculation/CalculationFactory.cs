using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.BrickModules.Calculation
{
    /// <summary>
    /// A new factory per dependency; it only passes the logic factory through to each calculation.
    /// </summary>
    [Service(typeof(CalculationFactory), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class CalculationFactory
    {
        private readonly ILogicFactory logicFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="CalculationFactory"/> class.
        /// </summary>
        /// <param name="logicFactory">The logic factory.</param>
        /// <exception cref="System.ArgumentNullException">logicFactory</exception>
        public CalculationFactory(ILogicFactory logicFactory)
        {
            if (logicFactory == null)
            {
                throw new System.ArgumentNullException(nameof(logicFactory));
            }

            this.logicFactory = logicFactory;
        }

        /// <summary>
        /// Creates the specified brick module.
        /// </summary>
        /// <param name="brickModule">The brick module.</param>
        /// <exception cref="System.ArgumentNullException">brickModule</exception>
        public Calculation<T> Create<T>(ICalculatable<T> brickModule)
        {
            if (brickModule == null)
            {
                throw new System.ArgumentNullException(nameof(brickModule));
            }

            return new Calculation<T>(brickModule, logicFactory);
        }
    }
}

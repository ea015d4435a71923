/*
 * Builds BrickViewModelManager instances for a given set of brick modules. Registered as a
 * singleton, it shares the injected dispatcher, space calculator, contexts builder and device
 * information with every manager it creates, while each Create call gets its own contexts and view
 * models. The platform reported by the device information service chooses which collection variant
 * the manager uses.
 */
using MvvmCross.Base;

using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared.IoC;


namespace GardeLor.App.Core.Runtime.BrickViewModelCollection {

    [Service(typeof(IBrickViewModelManagerFactory), ServiceBehaviour.Singleton)]
    public class BrickViewModelManagerFactory : IBrickViewModelManagerFactory {
        private readonly BrickViewModelVisibilityContext.BrickSpaceCalculator.IBrickSpaceCalculator brickSpaceCalculator;
        private readonly BrickViewModelVisibilityContext.IBrickViewModelVisibilityContextsBuilder brickViewModelVisibilityContextsBuilder;
        private readonly IMvxMainThreadAsyncDispatcher mainThreadDispatcher;
        private readonly IDeviceInformationService deviceInformationService;

        public BrickViewModelManagerFactory(IMvxMainThreadAsyncDispatcher mainThreadDispatcher,
            BrickViewModelVisibilityContext.BrickSpaceCalculator.IBrickSpaceCalculator brickSpaceCalculator,
            BrickViewModelVisibilityContext.IBrickViewModelVisibilityContextsBuilder brickViewModelVisibilityContextsBuilder,
            IDeviceInformationService deviceInformationService) {
            // Each dependency is checked here, so a missing one fails when the factory is built
            // rather than on the first Create call.
            if (mainThreadDispatcher == null) {
                throw new System.ArgumentNullException(nameof(mainThreadDispatcher));
            }
            if (brickSpaceCalculator == null) {
                throw new System.ArgumentNullException(nameof(brickSpaceCalculator));
            }
            if (brickViewModelVisibilityContextsBuilder == null) {
                throw new System.ArgumentNullException(nameof(brickViewModelVisibilityContextsBuilder));
            }
            if (deviceInformationService == null) {
                throw new System.ArgumentNullException(nameof(deviceInformationService));
            }
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.brickSpaceCalculator = brickSpaceCalculator;
            this.brickViewModelVisibilityContextsBuilder = brickViewModelVisibilityContextsBuilder;
            this.deviceInformationService = deviceInformationService;
        }
        public IBrickViewModelManager Create(System.Collections.Generic.IEnumerable<IBrickModule> brickModules) {
            if (brickModules == null) {
                throw new System.ArgumentNullException(nameof(brickModules));
            }
            // Build returns a deferred sequence. The view models are only created when the
            // manager's constructor copies it to a list, so passing it straight through means they
            // are created once per Create call.
            var contexts = brickViewModelVisibilityContextsBuilder.Build(brickModules);
            return new BrickViewModelManager(mainThreadDispatcher, brickSpaceCalculator, contexts, deviceInformationService.Platform);
        }
    }
}

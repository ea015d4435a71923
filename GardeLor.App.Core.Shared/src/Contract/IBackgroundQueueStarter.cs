namespace GardeLor.App.Core.Shared.Contract
{
    /// <summary>
    /// Heavy weight service, that is responsible for starting and stopping
    /// platform-specific background queue handling.
    /// </summary>
    public interface IBackgroundQueueStarter
    {
        /// <summary>
        /// Only starting is part of the contract; stopping is left to each platform.
        /// </summary>
        void Start();
    }
}

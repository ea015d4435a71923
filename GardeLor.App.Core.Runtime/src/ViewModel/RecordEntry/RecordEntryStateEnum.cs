/*
 * States a record entry can take, from None, the default value 0, through local, roaming and error
 * states to device assignment and updating.
 */
namespace GardeLor.App.Core.Runtime.ViewModel.RecordEntry
{
    public enum RecordEntryStateEnum
    {
        None,
        Local,
        IsRoaming,
        HasError,
        IsAssignedToOtherDevice,
        IsLocalObsoleteButReassignable,
        IsUpdating
    }
}

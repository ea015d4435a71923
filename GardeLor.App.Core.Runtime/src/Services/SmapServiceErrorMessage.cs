/*
 * A messenger message that carries a SmapServiceErrorStateEnum value from its sender to
 * subscribers.
 */
using MvvmCross.Plugin.Messenger;

namespace GardeLor.App.Core.Runtime.Services
{
	public class SmapServiceErrorMessage : MvxMessage
	{
		//--------------------------------------------------------------------------
		// Constructors
		//--------------------------------------------------------------------------

		public SmapServiceErrorMessage(object sender, SmapServiceErrorStateEnum errorStateEnum) : base(sender)
		{
			// The error state is set only here and is read-only afterwards, so a subscriber sees
			// the value the sender passed.
			ErrorStateEnum = errorStateEnum;
		}

		//--------------------------------------------------------------------------
		// Properties
		//--------------------------------------------------------------------------

		public SmapServiceErrorStateEnum ErrorStateEnum { get; }
	}
}

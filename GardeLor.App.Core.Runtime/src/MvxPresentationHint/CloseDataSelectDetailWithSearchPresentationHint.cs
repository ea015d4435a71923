/*
 * A presentation hint with no bundle. Because it holds no data, presenters can tell it apart only
 * by its type.
 */
using MvvmCross.ViewModels;

namespace GardeLor.App.Core.Runtime.MvxPresentationHint
{
	public class CloseDataSelectDetailWithSearchPresentationHint : MvvmCross.ViewModels.MvxPresentationHint
	{
		//--------------------------------------------------------------------------
		// Constructors
		//--------------------------------------------------------------------------

		public CloseDataSelectDetailWithSearchPresentationHint() : base((MvxBundle?)null)
		{
		}
	}
}

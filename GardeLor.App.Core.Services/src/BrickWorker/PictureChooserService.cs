/*
 * Lets the user pick a picture from the library or take one with the camera, and returns the
 * picture's stream. Both calls resolve the platform picture chooser from the MvvmCross container
 * each time they run.
 */
using System.IO;
using System.Threading.Tasks;
using MvvmCross;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.BrickWorker
{
	[Service(typeof(IPictureChooserService), ServiceBehaviour.Singleton, ServiceScope.Runtime)]
	public class PictureChooserService : IPictureChooserService
	{
		private IPictureChooser pictureChooser;

		public bool IsBusy { get; private set; }

		public async Task<Stream> ChoosePictureAsync(int maxPixelDimension)
		{
			IsBusy = true;

			pictureChooser = Mvx.IoCProvider.Resolve<IPictureChooser>();

			try
			{
				return await pictureChooser.ChoosePictureFromLibraryAsync(maxPixelDimension, 75).ConfigureAwait(false);
			}
			finally
			{
				// Reset in finally, so IsBusy clears even when the chooser call throws.
				IsBusy = false;
			}
		}

		public async Task<Stream> TakePictureAsync(int maxPixelDimension)
		{
			IsBusy = true;

			pictureChooser = Mvx.IoCProvider.Resolve<IPictureChooser>();

			try
			{
				return await pictureChooser.TakePictureAsync(maxPixelDimension, 75).ConfigureAwait(false);
			}
			finally
			{
				IsBusy = false;
			}
		}
	}
}

/*
 * Provides the preview-mode detail page with its localized title and two titled paragraphs. Each
 * value is read from AppResources on every get, and the class holds no state of its own.
 */
using MvvmCross.ViewModels;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.PreviewMode
{
    [Service(typeof(PreviewModeDetailViewModel), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class PreviewModeDetailViewModel : MvxViewModel
    {
        public string Title => AppResources.PreviewMode_DetailPage_Title;

        public string FirstParagraphTitle => AppResources.PreviewMode_DetailPage_FirstParagraph_Title;

        public string FirstParagraphText => AppResources.PreviewMode_DetailPage_FirstParagraph_Text;

        public string SecondParagraphTitle => AppResources.PreviewMode_DetailPage_SecondParagraph_Title;

        public string SecondParagraphText => AppResources.PreviewMode_DetailPage_SecondParagraph_Text;
    }
}

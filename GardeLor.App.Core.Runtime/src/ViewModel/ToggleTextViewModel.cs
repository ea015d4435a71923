/*
 * Toggles a block of text between a collapsed form limited to a few lines and an expanded form. It
 * starts collapsed, and one command flips the state. The line limit and the show more or show less
 * button label are both derived from that single flag.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    public class ToggleTextViewModel : MvxNotifyPropertyChanged
    {
        private bool shouldShowShortText;
        private MvxCommand toggleTextCommand;

        /// <summary>
        /// shortTextMaxLineCount defaults to 2 and is the line limit used while collapsed.
        /// </summary>
        public ToggleTextViewModel(string text, int shortTextMaxLineCount = 2)
        {
            this.shouldShowShortText = true;
            this.Text = text.EnsureNotNull(nameof(text));
            this.ShortTextMaxLineCount = shortTextMaxLineCount;
        }

        public bool ShouldShowShortText
        {
            get { return this.shouldShowShortText; }
            private set { this.SetProperty(ref this.shouldShowShortText, value); }
        }

        public int ShortTextMaxLineCount { get; }

        /// <summary>
        /// With the default of 2, this gives 2 while collapsed and 0 after toggling to the expanded
        /// state.
        /// </summary>
        [Attributes.DependsOn.DependsOn(nameof(ShouldShowShortText))]
        public int TextMaxLines => this.ShouldShowShortText ? this.ShortTextMaxLineCount : 0;

        public string Text { get; }

        [Attributes.DependsOn.DependsOn(nameof(ShouldShowShortText))]
        public string ToggleTextText =>
            this.ShouldShowShortText ? AppResources.ToggleText_ShowMoreButton_Text : AppResources.ToggleText_ShowLessButton_Text;

        public MvxCommand ToggleTextCommand => this.toggleTextCommand ?? (this.toggleTextCommand = new MvxCommand(this.ToggleText));

        /// <summary>
        /// Goes through the property setter so that change notification reaches TextMaxLines and
        /// ToggleTextText.
        /// </summary>
        private void ToggleText() => this.ShouldShowShortText = !this.ShouldShowShortText;
    }
}

/*
 * Exposes a scan-code brick's string value, commands that hand off to the module's scan and reset,
 * localized button texts, and a single-line form of the value for display.
 */
using System;

using MvvmCross.Commands;

using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

#nullable enable

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "ScanCode", ServiceBehaviour.NewInstance)]
    public class ScanCodeBrickViewModel : AbstractSingleValueBrickViewModel<
        ScanCodeBrickModule,
        ScanCodeBrick,
        string>
    {
        private const char CarriageReturnChar = '\r';
        private const char NewLineChar = '\n';
        private const char WhitespaceChar = ' ';
        private AsyncCommand? scanCodeCommand;
        private MvxCommand? resetBrickCommand;

        public ScanCodeBrickViewModel(ScanCodeBrickModule brickModule)
            : base(brickModule)
        {
        }

        /// <summary>
        /// A null or empty value both count as nothing scanned.
        /// </summary>
        public bool IsCodeScanned => !string.IsNullOrEmpty(Value);

        /// <summary>
        /// Created once, on first read, and bound directly to the module's ResetBrick.
        /// </summary>
        public MvxCommand ResetCommand => resetBrickCommand ??= new MvxCommand(BrickModule.ResetBrick);

        public string ScanCodeText => AppResources.ScanCodeBrickScanCodeButtonTitle;

        public string CodeScannedText => AppResources.ScanCodeBrick_CodeScanned_Text;

        public string ReplaceText => AppResources.ScanCodeBrick_Replace_Text;

        public string CopyText => AppResources.ScanCodeBrick_Copy_Text;

        public string DeleteText => AppResources.ScanCodeBrick_Delete_Text;

        /// <summary>
        /// The module performs the scan; this command only wraps ScanCodeAsync.
        /// </summary>
        public AsyncCommand ScanCodeCommand => scanCodeCommand ??= new AsyncCommand(BrickModule.ScanCodeAsync);

        /// <summary>
        /// Sets the text value of the scan code brick.
        /// </summary>
        /// <param name="value">The value to set</param>
        public void SetValue(string value) => BrickModule.Value = value ?? throw new ArgumentNullException(nameof(value));

        /// <summary>
        /// Each "\n" becomes a space and each "\r" is removed. For "AB\r\nCD" the first step gives
        /// "AB\r CD" and the second gives "AB CD". A null value stays null.
        /// </summary>
        public string? FormattedSingleLineValue => BrickModule.Value
                ?.Replace(NewLineChar, WhitespaceChar)
                .Replace(CarriageReturnChar.ToString(), string.Empty);
    }
}

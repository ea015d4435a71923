/*
 * Fills a single string value by scanning a code with the device barcode scanner. ScanCodeAsync
 * publishes a sub-page request with false, runs the scan with the brick's label and validation
 * pattern, then publishes again with true. A non-null result is stored through the inherited Value
 * setter. ResetBrick drops the data field, and the value retriever returns the inherited Value.
 */
using System;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition.Logic.Conditions;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Services.Validators;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Messages;
using MvvmCross.Plugin.Messenger;

using Brick = GardeLor.App.Core.Model.Definition.ScanCodeBrick;

namespace GardeLor.App.Core.Services.BrickModules
{
    [Service(typeof(IBrickModule), "ScanCode")]
    public class ScanCodeBrickModule :
        AbstractSingleValueBrickModule<Brick, StringDataField, string>,
        IValueRetriever<string>
    {
        private readonly IBarcodeScannerService barcodeScannerService;
        private readonly IMvxMessenger messenger;

        public ScanCodeBrickModule(
            Brick brick,
            IDataField dataField,
            IContainerModule parent,
            IBarcodeScannerService barcodeScannerService,
            IMvxMessenger messenger)
            : base(brick, dataField, parent)
        {
            if (brick == null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (barcodeScannerService == null)
            {
                throw new ArgumentNullException(nameof(barcodeScannerService));
            }

            if (messenger == null)
            {
                throw new ArgumentNullException(nameof(messenger));
            }

            this.barcodeScannerService = barcodeScannerService;
            this.messenger = messenger;
        }

        public async Task ScanCodeAsync()
        {
            // The false message goes out before the scanner opens and the true message after it
            // returns, whether or not anything was scanned.
            this.messenger.Publish(new BrickSubPageRequestMessage(this, this.BrickId, false));
            // A missing label is passed as an empty string, so the scanner never receives null for
            // its question.
            var question = this.Brick.Label ?? string.Empty;
            var pattern = this.Brick.ValidationPattern;
            // ValidationPattern is handed to the scanner as is. ConfigureAwait(true) resumes on
            // the captured context before the second message and the value update.
            var scanResult = await this.barcodeScannerService.ScanTextAsync(question, pattern).ConfigureAwait(true);
            this.messenger.Publish(new BrickSubPageRequestMessage(this, this.BrickId, true));
            // A null scan result leaves the stored value as it was, so the previous scan survives.
            if (scanResult != null)
            {
                this.Value = scanResult;
            }
        }

        public void ResetBrick()
        {
            // Clears the value by removing the data field rather than storing an empty string.
            this.DataField = null;
        }

        string IValueRetriever<string>.GetValue()
        {
            return this.Value;
        }

        protected override IModuleValidator CreateNewValidator()
        {
            return new ScanCodeBrickModuleValidator(this);
        }
    }
}

/*
 * Turns an IHumanReadableError into an Acr.UserDialogs AlertConfig by copying its human-readable
 * title and message and setting the confirm button text. The button text is either the fixed "OK"
 * or text the caller supplies, and both overloads reject a null error.
 */
using Acr.UserDialogs;
using GardeLor.App.Core.Services.BrickModules.Attachment.Errors;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Runtime
{
    public static class HumanReadableErrorExtensions
    {
        /// <summary>
        /// Button text for the one-argument overload; it is a literal, not taken from AppResources.
        /// </summary>
        private const string OkText = "OK";

        public static AlertConfig ToAlertConfig(this IHumanReadableError humanReadableError)
        {
            if (humanReadableError == null)
            {
                throw new System.ArgumentNullException(nameof(humanReadableError));
            }

            var alertConfig = new AlertConfig
            {
                Title = humanReadableError.HumanReadableTitle,
                Message = humanReadableError.HumanReadableMessage,                
                OkText = OkText
            };

            return alertConfig;
        }

        /// <summary>
        /// Same mapping as the overload above, but the button label comes from okText, which must
        /// not be null.
        /// </summary>
        public static AlertConfig ToAlertConfig(this IHumanReadableError humanReadableError, string okText)
        {
            if (humanReadableError == null)
            {
                throw new System.ArgumentNullException(nameof(humanReadableError));
            }
            if (okText == null)
            {
                throw new System.ArgumentNullException(nameof(okText));
            }

            var alertConfig = new AlertConfig
            {
                Title = humanReadableError.HumanReadableTitle,
                Message = humanReadableError.HumanReadableMessage,                
                OkText = okText
            };

            return alertConfig;
        }
    }
}

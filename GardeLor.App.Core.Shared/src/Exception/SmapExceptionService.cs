/*
 * Turns a failed HTTP response into a typed exception and throws it. CreateAndThrowAsync reads the
 * body, parses it as a CustomError, and maps the error's numeric code to a specific exception,
 * falling back to SmapException carrying that code. When the body has no parseable error, or
 * reading or mapping fails, a generic server exception is built, logged with the raw body, and
 * thrown. A 404 status becomes a connection exception instead.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Json;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Shared.Exception
{
	[Service(typeof(SmapExceptionService), ServiceBehaviour.Singleton, ServiceScope.Every)]
	public class SmapExceptionService
	{
		private readonly ILogService logService;

		public SmapExceptionService(ILogService logService)
		{
			if (logService == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("logService");
			}
			this.logService = logService;
		}

		/// <summary>
		/// Never returns normally: every path ends in a throw, so callers can await it inside a
		/// failure branch.
		/// </summary>
		public async Task CreateAndThrowAsync(HttpResponseMessage response)
		{
			if (response == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("response");
			}

			// Declared outside the try so the catch can still log whatever body was read; it stays
			// null if reading itself failed.
			string content = null;
			BaseJalrefenException exception;
			
			try
			{
				content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

				exception = GetBaseExceptionFromResponseInternal(response, content);
			}
			catch (System.Exception ex)
			{
				// Any failure while reading or mapping, including a JSON parse error, is replaced
				// by the generic exception, and the original exception is not kept as an inner
				// cause.
				throw CreateGenericSmapServerException(ex.Message, content, response.StatusCode);
			}

			// Thrown outside the try so that a mapped exception is not caught and swapped for the
			// generic one.
			throw exception;
		}

		private BaseJalrefenException GetBaseExceptionFromResponseInternal(
			HttpResponseMessage response,
			string content)
		{
			var customError = CustomJsonConverter.ReadFromJson<CustomError>(content);

			// A null parse result falls back to the generic exception with a fixed German message
			// for the user.
			if (customError == null)
			{
				return CreateGenericSmapServerException(
					"Das gardeLor-Team kümmert sich darum.",
					content,
					response.StatusCode);
			}

			BaseJalrefenException exception;

			// Each known server code selects its dedicated type. Most receive only the error text,
			// while DataValidationException, DataRecordOperationForbiddenException and
			// UserNotFoundException receive the whole CustomError.
			switch (customError.Code)
			{
				case DataValidationException.ServerErrorCode:
					exception = new DataValidationException(customError);
					break;

				case TokenNotInRuntimeInstanceException.TokenNotInRuntimeInstanceErrorCode:
					exception = new TokenNotInRuntimeInstanceException(customError.Text);
					break;

				case InvalidTokenException.InvalidTokenErrorCode:
					exception = new InvalidTokenException(customError.Text);
					break;

				case InvalidSecurityCodeException.InvalidSecurityCodeErrorCode:
					exception = new InvalidSecurityCodeException(customError.Text);
					break;

				case InvalidCommunicationSecurityKeyException.InvalidCommunicationSecurityKeyErrorCode:
					exception = new InvalidCommunicationSecurityKeyException(customError.Text);
					break;

				case ClientOutDatedException.ServerErrorCode:
					exception = new ClientOutDatedException(customError.Text);
					break;

				case ServerDataRecordNotFoundException.ResourceNotFoundErrorCode:
					exception = new ServerDataRecordNotFoundException(customError.Text);
					break;

				case MissingStaticKeyException.MissingStaticKeyErrorCode:
					exception = new MissingStaticKeyException(customError.Text);
					break;

				case CantUnregisterUserWithInstallationsException.ErrorCode:
					exception = new CantUnregisterUserWithInstallationsException(customError.Text);
					break;

				case RuntimeRegistrationNotFoundException.ErrorCode:
					exception = new RuntimeRegistrationNotFoundException(customError.Text);
					break;

				case RuntimeInstanceRegistrationException.ErrorCode:
					exception = new RuntimeInstanceRegistrationException(customError.Text);
					break;

				case DataRecordOperationForbiddenException.ErrorCode:
					exception = new DataRecordOperationForbiddenException(customError);
					break;

                case ResourceNotFoundException.ResourceNotFoundErrorCode:
                    exception = new ResourceNotFoundException(customError.Text);
                    break;

				case InvalidTokenTypeException.InvalidTokenTypeErrorCode:
					exception = new InvalidTokenTypeException(customError.Text);
					break;

                case InvalidSubscriptionException.ErrorCode:
                    exception = new InvalidSubscriptionException(customError.Text);
                    break;
				
				case UserNotFoundException.ServerErrorCode:
					exception = new UserNotFoundException(customError);
					break;
				
				case EmailUsedException.ServerErrorCode:
					exception = new EmailUsedException(customError.Text);
					break;

				case InsufficientPermissionsException.ServerErrorCode:
					exception = new InsufficientPermissionsException(customError.Text);
					break;
				
				case SmapVersionIsDeletedException.ErrorCode:
					exception = new SmapVersionIsDeletedException(customError.Text);
					break;

				default:
					//Default if errorCode is not in list => show raw text message
					exception = new SmapException(customError.Text, customError.Code);
					break;
			}

			return exception;
		}

		private BaseJalrefenException CreateGenericSmapServerException(string message, string content, HttpStatusCode statusCode)
		{
			// A 404 is treated as a connectivity problem: it returns a connection exception with a
			// German hint to check the internet connection, and nothing is logged.
			if (statusCode == HttpStatusCode.NotFound)
			{
				return new SmapConnectionException("Bitte Internetverbindung prüfen.");
			}

			var exception = new SmapServerException(message);

			// The raw body goes into the log properties under "content", using an empty string
			// when no body was read.
			var dictionary = new System.Collections.Generic.Dictionary<string, string>
			{
				{ "content", content ?? string.Empty }
			};

			logService.Error(exception, dictionary);

			return exception;
		}
	}
}

// Backend stand-in: the error codes the client maps (SmapExceptionService) and the
// exception that carries one to the error-writing middleware as {Code, Text, Data}.
using Newtonsoft.Json.Linq;

namespace GardeLor.Backend.Stub;

public static class ErrorCodes
{
    public const int TokenNotInRuntimeInstance = 10104;
    public const int ClientOutDated = 10106;
    public const int CantUnregisterUserWithInstallations = 10107;
    public const int RuntimeInstanceRegistration = 10108;
    public const int InvalidToken = 10202;
    public const int InvalidSecurityCode = 10204;
    public const int MissingStaticKey = 10207;
    public const int InvalidTokenType = 10209;
    public const int InvalidCommunicationSecurityKey = 10210;
    public const int InsufficientPermissions = 10211;
    public const int DataValidation = 10301;
    public const int InvalidSubscription = 10302;
    public const int UserNotFound = 10305;
    public const int RuntimeRegistrationNotFound = 10306;
    public const int ResourceNotFound = 10308;
    public const int ServerDataRecordNotFound = 10320;
    public const int DataRecordOperationForbidden = 10324;
    public const int SmapVersionIsDeleted = 10332;
    public const int EmailUsed = 10401;
}

/// <summary>Thrown by handlers; written as a CustomError body with a non-2xx, non-500 status.</summary>
public sealed class ApiException : Exception
{
    public ApiException(int code, string text, JToken data = null) : base(text)
    {
        Code = code;
        Data = data;
    }

    public int Code { get; }
    public new JToken Data { get; }

    public int StatusCode => Code switch
    {
        ErrorCodes.MissingStaticKey or ErrorCodes.InvalidCommunicationSecurityKey => 401,
        ErrorCodes.InvalidToken or ErrorCodes.InvalidSecurityCode or ErrorCodes.TokenNotInRuntimeInstance
            or ErrorCodes.InvalidTokenType or ErrorCodes.InsufficientPermissions
            or ErrorCodes.DataRecordOperationForbidden => 403,
        ErrorCodes.UserNotFound or ErrorCodes.RuntimeRegistrationNotFound or ErrorCodes.ResourceNotFound
            or ErrorCodes.ServerDataRecordNotFound or ErrorCodes.InvalidSubscription => 404,
        ErrorCodes.SmapVersionIsDeleted => 410,
        ErrorCodes.CantUnregisterUserWithInstallations or ErrorCodes.RuntimeInstanceRegistration
            or ErrorCodes.EmailUsed => 409,
        _ => 400,
    };

    public JObject ToBody() => new() { ["Code"] = Code, ["Text"] = Message, ["Data"] = Data ?? JValue.CreateNull() };

    /// <summary>
    /// 10324 with Data = the reason as a plain string, which the client parses into
    /// DataRecordOperationForbiddenException.State (Readonly, WrongRevision, WrongRuntime,
    /// RecordIncomplete, WrongToken).
    /// </summary>
    public static ApiException Forbidden(string reason, string text)
        => new(ErrorCodes.DataRecordOperationForbidden, text, new JValue(reason));
}

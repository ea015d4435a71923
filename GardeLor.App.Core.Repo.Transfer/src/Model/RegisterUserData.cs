/*
 * Holds the email for user registration. The constructor rejects null but not an empty string, and
 * the property cannot change afterwards.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace GardeLor.App.Core.Repo.Transfer.Model;

[SuppressMessage( "Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings" )]
public class RegisterUserData
{
    public RegisterUserData(string email)
    {
        if(email == null)
        {
            throw new ArgumentNullException(nameof(email));
        }

        this.Email = email;
    }

    public string Email { get; }
}

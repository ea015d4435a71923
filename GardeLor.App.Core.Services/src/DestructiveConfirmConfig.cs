/*
 * Adds no members to ConfirmConfig; it differs from its base only by type.
 */
using Acr.UserDialogs;

namespace GardeLor.App.Core.Services
{
    public class DestructiveConfirmConfig : ConfirmConfig
    {
    }
}

/*
 * Settings for migrations: the last migration number run and a runtime Guid that the V8 step
 * writes into sent records.
 */
using System;
using Newtonsoft.Json;
using Plugin.Settings;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Repo.Storage.Migrations
{
    public interface IMigrationSettings
    {
        int LastRunnedMigration { get; set; }

        Guid AppSettingsRuntimeId { get; set; }
    }
}

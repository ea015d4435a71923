/*
 * Keeps the migration state in the Plugin.Settings store, so every new instance reads and writes
 * the same two values: the runtime id and the version of the last finished migration step.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Repo.Storage.Migrations
{
    [Service(typeof(IMigrationSettings), ServiceBehaviour.NewInstance, ServiceScope.Runtime)]
    public class MigrationSettings : IMigrationSettings
    {
        private const string RuntimeIdKey = "runtime_id";
        private const string LastRunnedMigrationKey = "last_runned_migration";

        private static ISettings AppSettings => CrossSettings.Current;

        public Guid AppSettingsRuntimeId
        {
            get => AppSettings.GetValueOrDefault(RuntimeIdKey, Guid.Empty);
            set => AppSettings.AddOrUpdateValue(RuntimeIdKey, value);
        }

        public int LastRunnedMigration
        {
            // 0 when nothing is stored, so every step with a positive version counts as pending
            // for Migrator.
            get => AppSettings.GetValueOrDefault(LastRunnedMigrationKey, 0);
            set => AppSettings.AddOrUpdateValue(LastRunnedMigrationKey, value);
        }
    }
}

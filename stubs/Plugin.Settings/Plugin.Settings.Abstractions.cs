// Stand-in for the unserved library Plugin.Settings: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Unlike the plugin's ISettings, this interface declares no Clear, so JsonFileSettings offers
    /// Clear only as a method of the class.
    /// </summary>
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue = default!, string? fileName = null);
        string GetValueOrDefault(string key, string defaultValue, string? fileName = null);
        Guid GetValueOrDefault(string key, Guid defaultValue, string? fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string? fileName = null);
        int GetValueOrDefault(string key, int defaultValue, string? fileName = null);
        bool AddOrUpdateValue<T>(string key, T value, string? fileName = null);
        bool AddOrUpdateValue(string key, string value, string? fileName = null);
        bool AddOrUpdateValue(string key, Guid value, string? fileName = null);
        bool AddOrUpdateValue(string key, bool value, string? fileName = null);
        bool AddOrUpdateValue(string key, int value, string? fileName = null);
        void Remove(string key, string? fileName = null);
        bool Contains(string key, string? fileName = null);
    }
}

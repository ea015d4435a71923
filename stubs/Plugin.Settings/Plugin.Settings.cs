// Stand-in for the unserved library Plugin.Settings: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Settings { public static class CrossSettings { public static Plugin.Settings.Abstractions.ISettings Current { get; set; } = null!; } }

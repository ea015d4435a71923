// Stand-in for the unserved library Plugin.Connectivity: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Connectivity { public static class CrossConnectivity { public static Plugin.Connectivity.Abstractions.IConnectivity Current { get; set; } = null!; } }

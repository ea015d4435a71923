// Stand-in for the unserved library MvvmCross: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Logging
{
    public interface IMvxLog { void Trace(string message); void Debug(string message); void Info(string message); void Warn(string message); void Error(string message); void ErrorException(string message, Exception exception); }
}

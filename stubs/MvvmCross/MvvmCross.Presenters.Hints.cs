// Stand-in for the unserved library MvvmCross: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Presenters.Hints
{
    public class MvxPopPresentationHint : MvvmCross.ViewModels.MvxPresentationHint { public MvxPopPresentationHint(Type viewModelToPopTo, bool animated = true) { ViewModelToPopTo = viewModelToPopTo; } public Type ViewModelToPopTo { get; } }
}

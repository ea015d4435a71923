// Stand-in for the unserved library Autofac.Extras.MvvmCross: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Autofac.Extras.MvvmCross
{
    public class AutofacMvxIocProvider : IDisposable, global::MvvmCross.IoC.IMvxIoCProvider
    {
        public AutofacMvxIocProvider(Autofac.IContainer container) { }
        public T Resolve<T>() where T : class => throw new NotImplementedException();
        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class { }
        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class { }
        public void Dispose() { }
    }
}

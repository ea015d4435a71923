/*
 * Wraps INotifyPropertyChanged events as Rx observables: one stream fires for any change, the
 * other for a single property chosen by an expression. Each subscription attaches its own
 * PropertyChanged handler, and disposing the subscription detaches it. Neither stream emits an
 * initial value on subscribe.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Runtime
{
    public static class NotifyPropertyChangedExtensions
    {
        public static IObservable<T> OnAnyPropertyChanges<T>(this T source) where T : INotifyPropertyChanged
        {
            // Emits the source object itself on each event, whichever property changed, rather
            // than the event arguments.
            return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                handler => source.PropertyChanged += handler,
                handler => source.PropertyChanged -= handler)
                .Select(a => source);
        }

        public static IObservable<TProperty> OnPropertyChanges<T, TProperty>(this T source, Expression<Func<T, TProperty>> property) 
            where T : INotifyPropertyChanged
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            // The property name is resolved and the selector compiled inside Create, so both
            // happen again on every subscription, not once when this method is called.
            return Observable.Create<TProperty>(o =>
            {
                var propertyName = GetPropertyInfo(property).Name;

                var propertySelector = property.Compile();

                return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                        handler => source.PropertyChanged += handler,
                        handler => source.PropertyChanged -= handler)
                    .Select(e => e.EventArgs.PropertyName)
                    .Where(propName => propName.IsNullOrEmpty() || propName == propertyName)
                    .Select(a => propertySelector(source))
                    .Subscribe(o);
            });
        }

        private static PropertyInfo GetPropertyInfo<TSource, TValue>(Expression<Func<TSource, TValue>> property)
        {
            // Accepts only a body that ends in a property access, such as x => x.Name; fields,
            // method calls and conversion-wrapped bodies are rejected. For x => x.A.B the name
            // matched is B.
            var memberExpression = property.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException($"Expression is not a property", nameof(property));
            }

            var propertyInfo = memberExpression.Member as PropertyInfo;
            if (propertyInfo == null)
            {
                throw new ArgumentException($"Expression is not a property", nameof(property));
            }

            return propertyInfo;
        }
    }
}

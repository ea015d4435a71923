/*
 * Binds a string two ways to the Query of the app's SearchView control. SetValueImpl writes the
 * query into the view, and SubscribeToEvents weakly subscribes to AfterQueryChanged so that each
 * query change is pushed back to the source. Dispose releases that subscription, and CurrentText
 * exposes the live query through IMvxEditableTextView.
 */
using System;
using MvvmCross.Binding;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.WeakSubscription;
using GardeLor.App.UI.Droid.Controls;

namespace GardeLor.App.UI.Droid.Bindings
{
	public class SearchViewQueryTargetBinding : MvxAndroidTargetBinding, IMvxEditableTextView
	{
		private IDisposable subscription;
		
		#region Construstor, finalizer
		public SearchViewQueryTargetBinding(object target) : base(target)
		{
			// A target of any other type only logs an error here. Later calls then find SearchView
			// null and do nothing.
			if (this.SearchView == null)
			{
				MvxBindingLog.Error("Error - SearchView is null in " + nameof(SearchViewQueryTargetBinding));
			}
		}

		#endregion


		#region Target helpers

		private SearchView SearchView
		{
			get { return Target as SearchView; }
		}

		public override Type TargetType
		{
			get { return typeof (string); }
		}

		#endregion

		#region implement abstract functionality

		protected override void SetValueImpl(object target, object toSet)
		{
			var textView = this.SearchView;
			if (textView != null)
			{
				// The source value must be a string or null; null is passed straight to Query.
				textView.Query = (string) toSet;
			}
		}

		public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

		public override void SubscribeToEvents()
		{
			var view = this.SearchView;
			if (view == null)
			{
				return;
			}

			subscription = view.WeakSubscribe(nameof(view.AfterQueryChanged), this.SearchViewOnAfterTextChanged);
		}

		private void SearchViewOnAfterTextChanged(object sender, EventArgs e)
		{
			var view = this.SearchView;
			this.FireValueChanged(view?.Query);
		}
		
		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				subscription?.Dispose();
				subscription = null;
			}
			
			base.Dispose(isDisposing);
		}

		#endregion

		#region implement IMvxEditableTextView interface

		public string CurrentText => SearchView?.Query;

		#endregion
	}
}

/*
 * Configures MvvmCross for the Android app. It replaces the default IoC with the app's own
 * bootstrapper and adds extra assemblies for view and view model lookup. It also registers the
 * naming convention, presenter, custom target bindings and value combiners. MvvmCross calls these
 * overrides during its setup sequence, and the later ones resolve services through the provider
 * that InitializeIoC returns. In InitializeLastChance it starts AppCenter without waiting,
 * installs the custom dialog implementation, and runs storage migrations to completion before
 * setup continues. A migration failure is stored on AppStart instead of being thrown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Navigation;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Repo.Storage.Migrations;
using GardeLor.App.Core.Runtime;
using GardeLor.App.Core.Runtime.MvxApp;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.UI.Droid.Bindings;
using GardeLor.App.UI.Droid.Controls;
using GardeLor.App.UI.Droid.Converter;
using AndroidX.ViewPager.Widget;
using AndroidX.Fragment.App;
using AndroidX.DrawerLayout.Widget;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Android.Views;
using Binding = MvvmCross.Binding.Bindings.Target.Construction.MvxCustomBindingFactory<Android.Views.View>;
using SearchView = GardeLor.App.UI.Droid.Controls.SearchView;

namespace GardeLor.App.UI.Droid.Setup
{
	public class Setup : MvxAndroidSetup<MvxApp>
	{
		/// <summary>
		/// Assemblies MvvmCross searches when a layout names a view type; adding the Material and
		/// AndroidX assemblies lets layouts use NavigationView, FloatingActionButton, DrawerLayout,
		/// ViewPager and MvxRecyclerView.
		/// </summary>
		protected override IEnumerable<Assembly> AndroidViewAssemblies
		{
			get 
			{
                // ToList copies the base sequence, so the additions do not change what the base
                // property returns.
                var tmp = base.AndroidViewAssemblies.ToList();
                tmp.Add(typeof(NavigationView).Assembly);
                tmp.Add(typeof(FloatingActionButton).Assembly);
                //Add androidx dll's
                tmp.Add(typeof(DrawerLayout).Assembly);
                tmp.Add(typeof(ViewPager).Assembly);
                tmp.Add(typeof(MvvmCross.DroidX.RecyclerView.MvxRecyclerView).Assembly);
                return tmp;
            }
		}


        protected override IMvxIoCProvider InitializeIoC()
        {
            // Uses the runtime type's assembly, so the bootstrapper scans the assembly that holds
            // this setup.
            var appAssembly = GetType().GetTypeInfo().Assembly;
            IocBootstrapper.InitializeIoC(appAssembly);

            // MvvmCross uses the returned provider as its container, so every later
            // Mvx.IoCProvider.Resolve in this class goes through the bootstrapped container.
            return IocContainer.Current.IoCProvider;
        }

		protected override void RegisterDefaultSetupDependencies(IMvxIoCProvider iocProvider)
        {
            // Registered before the base call runs its own default registrations.
            var naming = CreateViewToViewModelNaming();
            Mvx.IoCProvider.RegisterSingleton(naming);

            base.RegisterDefaultSetupDependencies(iocProvider);
		}

        protected override void InitializeLastChance()
        {
            base.InitializeLastChance();

            // Runs without being awaited, so setup is not held up by AppCenter start or by
            // fetching the runtime id.
            Async.Run(InitializeAppCenterAsync());

            // Takes a delegate rather than an activity, so each dialog looks up the current top
            // activity when it is shown instead of keeping the one from startup.
            UserDialogs.Instance = new SoUserDialogs(GetTopActivity);

            // Blocks setup until migrations finish; running them on the thread pool with
            // ConfigureAwait(false) means their continuations never need this blocked thread.
            Task.Run(InitializeLastChanceAsync).Wait();
        }

        private async Task InitializeLastChanceAsync()
        {
            try
            {
                await Mvx.IoCProvider.Resolve<Migrator>().RunMigrationsAsync()
                        .ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                // The failure is not rethrown; it is only kept when the registered IMvxAppStart is
                // an AppStart, and otherwise the exception is not recorded anywhere.
                if (Mvx.IoCProvider.Resolve<IMvxAppStart>() is AppStart appStart)
                {
                    appStart.MigrationException = ex;
                }
            }
        }

        static Activity GetTopActivity()
        {
            return Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
        }

        protected override IMvxApplication CreateApp()
        {
			// Resolved through the container so MvxApp receives its constructor dependencies.
			var app = Mvx.IoCProvider.Resolve<MvxApp>();
            return app;
		}

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // Also registered as a singleton so other code resolving IMvxAndroidViewPresenter gets
            // this same instance.
            var presenter = new SoMvxAppCompatViewPresenter(AndroidViewAssemblies);
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            
            return presenter;
        }

        public override IEnumerable<Assembly> GetViewModelAssemblies()
        {
            var result = base.GetViewModelAssemblies().ToList();
            // Adds the UI assembly so view models defined here are found along with the base set.
            result.Add(GetType().Assembly);
            return result;
        }

        protected override IDictionary<string, string> ViewNamespaceAbbreviations
        {
            get
            {
                IDictionary<string, string> abbreviations = base.ViewNamespaceAbbreviations;
                // Lets layouts write cc.SearchView instead of the full
                // GardeLor.App.UI.Droid.Controls.SearchView.
                abbreviations["cc"] = "GardeLor.App.UI.Droid.Controls";
                return abbreviations;
            }
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // The defaults are registered first, and the custom factories are added after them.
            base.FillTargetFactories(registry);

            // Binding is the alias for MvxCustomBindingFactory<View>, so these seven properties
            // can be bound on any Android view.
            registry.RegisterFactory(new Binding("RightMargin", view => new RightMarginBinding(view)));
            registry.RegisterFactory(new Binding("LayoutGravity", view => new LayoutGravityBinding(view)));
            registry.RegisterFactory(new Binding("BackgroundResource", view => new BackgroundResourceBinding(view)));
            registry.RegisterFactory(new Binding("PhoneNumber", view => new PhoneNumberBinding(view)));
            registry.RegisterFactory(new Binding("Hyperlink", view => new HyperlinkBinding(view)));
            registry.RegisterFactory(new Binding("GroupElevation", view => new GroupElevationBinding(view)));
            registry.RegisterFactory(new Binding("BrickSpacing", view => new BrickSpacingBinding(view)));

            // Factories typed to TextView also apply to its subclasses, such as EditText.
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("Gravity", textView => new TextViewGravityBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("TextStyle", textView => new TextStyleBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("TextBold", textView => new TextBoldBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("TextItalic", textView => new TextItalicBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("InlineGroupHeader", textView => new InlineGroupHeaderBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("MaxLines", textView => new TextViewMaxlinesBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("InputFilter", textView => new InputFilterBinding(textView)));

            registry.RegisterFactory(new MvxCustomBindingFactory<EditText>("FocusLost", textView => new FocusLostBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<DateEditText>("DateFormat", textView => new DateFormatBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<SmapMenuLine>("DataCount", SmapMenuLine => new DataCountBinding(SmapMenuLine)));
            registry.RegisterFactory(new MvxCustomBindingFactory<EditText>("TimeFormat", editText => new TimeFormatBinding(editText)));
            registry.RegisterFactory(new MvxCustomBindingFactory<EditTextWithBindableSelection>("Selection", editText => new SelectionBinding(editText)));

            registry.RegisterFactory(new MvxCustomBindingFactory<MvxSpinner>("PlaceholderSelectedItem", spinner => new SpinnerPlaceholderSelectedItemBinding(spinner)));
            // The binding name is spelled NummericText, and layouts must use exactly that
            // spelling.
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("NummericText", textView => new NumericTextViewTextTargetBinding(textView)));

            registry.RegisterFactory(new MvxCustomBindingFactory<ImageTextView>("BeforeIcon", textView => new ImageTextViewBeforeIconBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageTextView>("BeforeIconColor", textView => new ImageTextViewBeforeIconColorBinding(textView)));

            registry.RegisterFactory(new MvxCustomBindingFactory<SearchView>("Query", searchView => new SearchViewQueryTargetBinding(searchView)));

            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("SrcCompat", imageView => new MvxCompatImageViewDrawableTargetBinding(imageView)));
        }

        protected override void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            // Kept as a local function so it can be passed as the deferred callback below.
            void RegisterCallback(IMvxValueCombinerRegistry combinerRegistry)
            {
                combinerRegistry.AddOrOverwrite("NumberBrickHeaderCombiner", new NumberBrickHeaderCombiner());
                combinerRegistry.AddOrOverwrite("RequiredBrickHeader", new RequiredBrickHeaderCombiner());
            }

            base.FillValueConverters(registry);
            // CallbackWhenRegistered runs the callback once IMvxValueCombinerRegistry is
            // registered, which may be later than this call; AddOrOverwrite replaces any combiner
            // that already has the same name.
            Mvx.IoCProvider.CallbackWhenRegistered<IMvxValueCombinerRegistry>(RegisterCallback);
        }

        private async Task InitializeAppCenterAsync()
        {
            AppCenter.Start(
                Mvx.IoCProvider.Resolve<IAppConfiguration>().AppCenterIdDroid,
                    typeof(Analytics), typeof(Crashes));

            // Set after Start, so the user id is in place only once the runtime id has been
            // fetched.
            AppCenter.SetUserId((await Mvx.IoCProvider.Resolve<IRuntimeRepo>().GetRuntimeIdAsync()).ToString());
        }
    }
}

/*
 * Loads TrueType fonts from the app assets under fonts/<name>.ttf and caches each successfully
 * created Typeface by name for later calls. A null result or any load error yields the default
 * typeface, which is not cached, so the same name is tried again next time. Errors are logged
 * through the MvvmCross log.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;

using MvvmCross;
using MvvmCross.Logging;

using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.UI.Droid.Services
{
    [Service(typeof(IFontService), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class FontService : IFontService
    {
        private readonly Dictionary<string, Typeface> cache = new Dictionary<string, Typeface>();

        public Typeface Get(Context c, string name)
        {
            if (cache.ContainsKey(name))
            {
                return cache[name];
            }
            try
            {
                Typeface tf = Typeface.CreateFromAsset(c?.Assets, $"fonts/{name}.ttf");
                if (tf == null)
                {
                    return Typeface.Default;
                }
                cache.Add(name, tf);
                return tf;
            }
            catch (Exception e)
            {
                Mvx.IoCProvider.Resolve<IMvxLog>().Error(e, $"Could not find Font {name}", e);
                return Typeface.Default;
            }
        }
    }
}

/*
 * Extends the UserDialogs implementation for two edge cases. Alert returns a disposable that does
 * nothing when there is no top activity, instead of showing the dialog. ShowDialog creates the
 * dialog fragment and shows it on the UI thread. If that throws IllegalStateException, a confirm
 * dialog is answered with false and the failure is recorded in a flag.
 */
using System;
using Acr.UserDialogs;
using Android.App;
using AndroidX.AppCompat.App;

namespace GardeLor.App.UI.Droid.Setup
{
    public class SoUserDialogs : UserDialogsImpl
    {
        public SoUserDialogs(Func<Activity> getTopActivity) 
            : base(getTopActivity)
        {
            
        }

        public override IDisposable? Alert(AlertConfig config)
        {
            // TopActivityFunc is the delegate passed to the constructor; null means no activity is
            // available to host the dialog.
            if (TopActivityFunc() is null)
            {
                IDisposable? tmp = new DisposableAction(() =>
                {
                });

                return tmp;
            }
            return base.Alert(config);
        }

        protected override IDisposable? ShowDialog<TFragment, TConfig>(
           AppCompatActivity activity, TConfig config)
        {
            // The fragment is created on the calling thread, but it is configured and shown on the
            // UI thread.
            TFragment? frag = (TFragment)Activator.CreateInstance(typeof(TFragment));
            var hadException = false;
            // RunOnUiThread may run the action later, so hadException can still be false when the
            // disposable below is built.
            activity.RunOnUiThread(
                () =>
                {
                    try
                    {
                        if (frag == null)
                        {
                            return;
                        }
                        frag.Config = config;
                        frag.Show(activity.SupportFragmentManager, FragmentTag);
                    }
                    catch (Java.Lang.IllegalStateException)
                    {
                        //Can be ignored, just indicates that we switching from one
                        //Pop-Up to another, no need to logg as error -> info should be enough
                        if (config is ConfirmConfig confirmConfig)
                        {
                            // Answers the confirm callback with false so the caller gets a reply
                            // even though the dialog was never shown.
                            confirmConfig.OnAction(false);
                        }
                        hadException = true;
                    }
                }
            );

            IDisposable ? dialog = new DisposableAction(
                () =>
                {
                    try
                    {
                        if ((frag is null) || (hadException == true))
                        {
                            return;
                        }
                    }
                    catch
                    {
                        //not our problem
                    }
                }
            );
            return dialog;
        }
    }
}

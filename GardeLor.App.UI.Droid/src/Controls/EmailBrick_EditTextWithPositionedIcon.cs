/*
 * A LinearLayout holding a text field and a contact-picker image button for e-mail bricks. A
 * button click resolves IMailChooserTask from the MvvmCross IoC container and awaits an address
 * picked for the view model's BrickId. It writes the result into the text field and then executes
 * the view model's UserEditingEndedCommand. The DataContext is a plain property filled by the
 * data-consumer mechanism, with no binding context of its own.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross;
using MvvmCross.Base;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.UI.Droid.Helper;

namespace GardeLor.App.UI.Droid.Controls
{
    public sealed class EmailBrick_EditTextWithPositionedIcon : LinearLayout, IMvxDataConsumer
    {
        #region Constructors

        /// <summary>
        /// Wraps an existing Java instance without inflating, so editText stays null and Text reads
        /// and writes are ignored.
        /// </summary>
        public EmailBrick_EditTextWithPositionedIcon(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public EmailBrick_EditTextWithPositionedIcon(Context context, IAttributeSet attrs = null)
            : this(context, attrs, 0)
        {
        }

        public EmailBrick_EditTextWithPositionedIcon(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public EmailBrick_EditTextWithPositionedIcon(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (context != null)
            {
                // Inflates directly into this layout, which raises OnViewAdded and hooks up the
                // button.
                LayoutInflater.FromContext(context)?.Inflate(Resource.Layout.UC_EmailBrick_TextBoxWithLeftIcon, this, true);
            }

            // Looked up once here, because the field is readonly.
            editText = FindViewById<TextView>(Resource.Id.editText1);
        }

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);

            // The button is looked up again on every child change, since it is not cached at
            // construction.
            selectContactButton = FindViewById<ImageButton>(Resource.Id.imgbutton1);

            if (selectContactButton != null)
            {
                selectContactButton.Click += SelectContactButtonOnClick;
            }
        }

        public override void OnViewRemoved(View child)
        {
            base.OnViewRemoved(child);

            selectContactButton = FindViewById<ImageButton>(Resource.Id.imgbutton1);

            if (selectContactButton != null)
            {
                selectContactButton.Click -= SelectContactButtonOnClick;
            }
        }

        /// <summary>
        /// Both the awaited pick and the command run only when the DataContext is an
        /// EmailBrickViewModel. The command runs after the picked text has been written.
        /// </summary>
        private async void SelectContactButtonOnClick(object sender, System.EventArgs eventArgs)
        {
            var mailChooserTask = Mvx.IoCProvider.Resolve<IMailChooserTask>();
            var viewModel = DataContext as EmailBrickViewModel;
            if (viewModel != null)
            {
                Text = await mailChooserTask.PickMailFromContactAsync(viewModel.BrickId);
            }
            viewModel?.UserEditingEndedCommand.Execute();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Not forwarded anywhere; SelectContactButtonOnClick reads it on each click.
        /// </summary>
        public object DataContext { get; set; }

        public string Text
        {
            get
            {
                return editText?.Text;
            }
            set
            {
                if (editText != null)
                {
                    editText.Text = value;
                }
            }
        }

        #endregion

        #region Fields

        private readonly TextView editText;
        private ImageButton selectContactButton;

        #endregion
    }
}

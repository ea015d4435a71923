/*
 * Wraps a text view from an inflated template in a linear layout, exposing its text as Text and a
 * DataContext for the binding layer. Every public context-based constructor chains into the
 * four-argument one, which inflates the template and throws if the text view is missing.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Base;

namespace GardeLor.App.UI.Droid.Controls
{
    public sealed class InputBrick_EditTextWithPositionedIcon : LinearLayout, IMvxDataConsumer
    {
        private readonly TextView editText;

        /// <summary>
        /// This constructor inflates nothing, so editText stays null for a view created this way.
        /// </summary>
        public InputBrick_EditTextWithPositionedIcon(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        public InputBrick_EditTextWithPositionedIcon(Context context) : this(context, null)
        { }

        public InputBrick_EditTextWithPositionedIcon(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        { }

        public InputBrick_EditTextWithPositionedIcon(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        { }

        public InputBrick_EditTextWithPositionedIcon(Context context, IAttributeSet attrs = null, int defStyleAttr = 0, int defStyleRes = 0)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            LayoutInflater.FromContext(context)?.Inflate(Resource.Layout.input_brick_edittext_with_positioned_icon_template, this, true);
            editText = FindViewById<TextView>(Resource.Id.InputBrick_EditTextWithPositionedIcon_EditText) ?? throw new Exception("Input Text not found");
        }

        public object DataContext { get; set; }

        /// <summary>
        /// Reads and writes go straight to the inner text view; no copy is held here.
        /// </summary>
        public string Text
        {
            get => editText.Text;
            set => editText.Text = value;
        }
    }
}

using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using static GardeLor.App.Core.Services.BrickModules.InputBrickModule;

namespace GardeLor.App.UI.Droid.Controls
{
    /// <summary>
    /// EditText erweitert um das Binden der Cursor-Position (Selection).
    /// </summary>
    /// <seealso cref="Android.Widget.EditText" />
    public sealed class EditTextWithBindableSelection : EditText
    {
        #region Fields

        private Selection selection;

        #endregion

        #region Constructors

        public EditTextWithBindableSelection(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public EditTextWithBindableSelection(Context context, IAttributeSet attrs = null)
            : this(context, attrs, 0)
        {
        }

        public EditTextWithBindableSelection(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public EditTextWithBindableSelection(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        #endregion

        #region Methods

        protected override void OnSelectionChanged(int selStart, int selEnd)
        {
            base.OnSelectionChanged(selStart, selEnd);
            // Only a missing selection (negative positions) is not reported; a cursor at the very
            // start of the text reaches subscribers as well.
            if (selStart >= 0 && selEnd >= 0)
            {
                SelectionChanged?.Invoke(new Selection(selStart, selEnd));
            }
        }

        /// <summary>
        /// ACHTUNG: Wird ein Wert aus einem binding gesetzt, wird Selection(selStart, selEnd) in OnSelectionChanged aufgerufen.
        /// GetterSetter arbeiten hier synchron. Dieses Callback wiederrum ändert den Wert, was eine Endlosschleife auslösen würde.
        /// Jedes set auf Selection wird daher nur verarbeitet, wenn die derzeitige Selection null ist.
        /// </summary>
        public Selection Selection
        {
            get
            {
                return selection;
            }
            set
            {
                // Only the first non-null value moves the cursor; later sets just store the value,
                // because SetSelection would raise OnSelectionChanged, which feeds back into this
                // setter.
                if (selection == null && value != null)
                {
                    SetSelection(value.Start, value.End);
                }

                // Stored even when null, so assigning null re-arms the next non-null value to move
                // the cursor again.
                selection = value;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised with a new Selection instance on every reported change; the value is not written
        /// back to the Selection property here.
        /// </summary>
        public event Action<Selection> SelectionChanged;

        #endregion
    }
}

/*
 * Limits typed text to a signed decimal number with an optional exponent, and accepts either '.'
 * or ',' as the decimal point. For each edit, FilterFormatted first lets the base number filter
 * drop characters outside the accepted set. It then scans the existing text before and after the
 * replaced range for a sign, a decimal point and an exponent. Finally it walks the inserted text
 * backwards and deletes any character that would add a second one. A null result keeps the
 * insertion as the base filtered it, and an empty string rejects the insertion.
 */
using Android.Text;
using Android.Text.Method;
using Java.Lang;
using String = Java.Lang.String;

namespace GardeLor.App.UI.Droid.Helper
{
    public class DecimalSignedDigitsKeyListener : NumberKeyListener
    {
        public override InputTypes InputType
        {
            get
            {
                return InputTypes.ClassNumber | InputTypes.NumberFlagDecimal | InputTypes.NumberFlagSigned;
            }
        }

        public override ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend) 
        {
            // A non-null base result replaces the inserted range, so the later indices run from 0
            // over the filtered text.
            ICharSequence superFilter = base.FilterFormatted(source, start, end, dest, dstart, dend);

            if (superFilter != null)
            {
                source = superFilter;
                start = 0;
                end = superFilter.Length();
            }

            int sign = -1, decimalPoint = -1, exponent = -1;
            int count = dest != null ? dest.Length() : 0;

            if (dest != null)
            {
                // A sign counts as the number's own sign only when it does not directly follow 'e'
                // or 'E'; a sign in that position belongs to the exponent.
                for (int i = 0; i < dstart; i++)
                {
                    char c = dest.CharAt(i);
                    char? prevCharacter = (i >= 1) ? dest.CharAt(i - 1): (char?) null;
                    
                    if (IsSignChar(c) && !IsExpChar(prevCharacter))
                    {
                        sign = i;
                    }
                    else if (IsDecimalPointChar(c))
                    {
                        decimalPoint = i;
                    }
                    else if (IsExpChar(c))
                    {
                        exponent = i;
                    }
                }

                // A number sign anywhere after the replaced range rejects the whole insertion,
                // since any typed text would land in front of that sign. For example, typing "5"
                // at position 0 of "-3" returns an empty string.
                for (int i = dend; i < count; ++i)
                {
                    char c = dest.CharAt(i);
                    char? prevCharacter = (i >= 1) ? dest.CharAt(i - 1): (char?) null;
                    
                    if (IsSignChar(c) && !IsExpChar(prevCharacter))
                    {
                        return new String(string.Empty);
                    }
                    else if (IsDecimalPointChar(c))
                    {
                        decimalPoint = i;
                    }
                    else if (IsExpChar(c))
                    {
                        exponent = i;
                    }
                }
            }

            SpannableStringBuilder stripped = null;

            if (source != null)
            {
                // Remove sign and decimal point character
                for (int i = end - 1; i >= start; --i)
                {
                    char c = source.CharAt(i);
                    char? prevCharacter = (i > start) ? source.CharAt(i - 1)
                        : (dest != null && dstart >= 1) ? dest.CharAt(dstart - 1) : (char?) null;
                    
                    bool strip = false;

                    if (IsSignChar(c) && !IsExpChar(prevCharacter))
                    {
                        // A standalone sign is kept only when it becomes the very first character
                        // of the whole text.
                        if (i != start || dstart > 0)
                        {
                            strip = true;
                        }
                        else if(sign >= 0)
                        {
                            strip = true;
                        }
                        else
                        {
                            sign = i;
                        }
                    }
                    else if (IsSignChar(c) && IsExpChar(prevCharacter))
                    {
                        // Stripped if its exponent is in the inserted text and another exponent was
                        // already recorded, or if a sign already follows the insertion point.
                        if ((exponent >= 0 && i > start)
                            || (i == end - 1 && dest != null && dend < count && IsSignChar(dest.CharAt(dend))))
                        {
                            strip = true;
                        }
                    }
                    else if (IsDecimalPointChar(c))
                    {
                        // The whole text may hold at most one decimal point, counting the existing
                        // text on both sides of the insertion.
                        if(decimalPoint >= 0)
                        {
                            strip = true;
                        }
                        else
                        {
                            decimalPoint = i;
                        }
                    }
                    else if (IsExpChar(c))
                    {
                        if (exponent >= 0)
                        {
                            strip = true;
                        }
                        else
                        {
                            exponent = i;
                        }
                    }

                    if (strip)
                    {
                        // A single rejected character rejects the edit outright. Otherwise the
                        // inserted range is copied once, on the first deletion, and only that copy
                        // is edited.
                        if (end == start + 1)
                        {
                            return new String(string.Empty);
                        }
                        if (stripped == null)
                        {
                            stripped = new SpannableStringBuilder(source, start, end);
                        }
                                
                        // Indices are shifted by start because the builder holds only the inserted
                        // range. For example, inserting "1.2.3" at offset 0 when the existing text
                        // already has a '.' deletes index 3 and then index 1, which leaves "123".
                        stripped.Delete(i - start , i + 1- start);
                    }
                }
            }

            return stripped ?? superFilter;
        }

        private static bool IsDecimalPointChar(char c)
        {
            return (c == '.' || c == ',');
        }

        private static bool IsSignChar(char c)
        {
            return (c == '-' || c == '+');
        }
        
        private static bool IsExpChar(char? c)
        {
            return c == 'e' || c == 'E';
        }

        /// <summary>
        /// Only uppercase 'E' is accepted here, so the base filter drops a typed lowercase 'e' even
        /// though IsExpChar recognizes both cases.
        /// </summary>
        protected override char[] GetAcceptedChars()
        {
            return "0123456789-+.,E".ToCharArray();
        }
    }
}

/*
 * Keeps an Entry's text a whole number while the behavior is attached, by handling TextChanged.
 * Empty text becomes "0", a leading zero is dropped, and text that does not parse reverts to the
 * old text. Text that parses goes on to AdditionalCheck for further limits set by subclasses. Each
 * step records exceptions instead of throwing them.
 */
using System;
using CaltaNia.Extensions;
using Xamarin.Forms;

namespace CaltaNia.Controls
{
    public class PlainNumericEntryBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            try
            {
                base.OnAttachedTo(bindable);
                bindable.TextChanged += TextChanged_Handler;
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            try
            {
                base.OnDetachingFrom(bindable);
                // Unsubscribing stops a detached behavior from rewriting the entry's text.
                bindable.TextChanged -= TextChanged_Handler;
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        protected virtual void TextChanged_Handler(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Assigning "0" raises TextChanged again. That pass parses and reaches
                // AdditionalCheck.
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    ((Entry)sender).Text = 0.ToString();
                    return;
                }

                // A leading zero is replaced by the second character alone, so typing 5 after "0"
                // gives "5"; with "07" pasted in, the result is "7". Text that is no whole number,
                // such as "0.", is reverted below instead.
                if (e.NewTextValue[0] == '0' && e.NewTextValue.Length > 1 && int.TryParse(e.NewTextValue, out _))
                {
                    ((Entry)sender).Text = e.NewTextValue[1].ToString();
                }
                else if (!int.TryParse(e.NewTextValue, out _))
                {
                    ((Entry)sender).Text = e.OldTextValue;
                }
                else
                {
                    // Reached only for text that int.TryParse accepts, including a lone "0" or a
                    // signed value such as "-5".
                    AdditionalCheck?.Invoke((Entry)sender, e.OldTextValue);
                }
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        /// <summary>
        /// Stays null unless a subclass sets it. It receives the entry and the text from before the
        /// change.
        /// </summary>
        protected Action<Entry, string> AdditionalCheck;
    }
}

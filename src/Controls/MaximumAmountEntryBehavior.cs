/*
 * Caps a numeric Entry at MaximumAmount by plugging a check into the AdditionalCheck hook of
 * PlainNumericEntryBehavior. The base handler calls that hook only after the text has parsed as a
 * whole number. The overrides below call the base members and record any exception instead of
 * throwing it.
 */
using System;
using CaltaNia.Extensions;
using Xamarin.Forms;

namespace CaltaNia.Controls
{
    public class MaximumAmountEntryBehavior : PlainNumericEntryBehavior
    {
        public decimal MaximumAmount { get; set; }

        public MaximumAmountEntryBehavior()
        {
            try
            {
                // Text above MaximumAmount is replaced by the previous text, otherwise kept. With
                // MaximumAmount 100, typing 0 after "15" gives "150", which reverts to "15".
                // MaximumAmount starts at 0 unless set, so any positive value reverts.
                AdditionalCheck = (e, old) => e.Text = Convert.ToInt32(e.Text) > MaximumAmount ? old : e.Text.ToString();
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            try
            {
                base.OnAttachedTo(bindable);
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            try
            {
                base.OnDetachingFrom(bindable);
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }

        }

        protected override void TextChanged_Handler(object sender, TextChangedEventArgs e)
        {
            try
            {
                base.TextChanged_Handler(sender, e);
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }
    }
}

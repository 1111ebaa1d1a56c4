/*
 * Checks an Entry's text as an exact dd.MM.yyyy date on every text change and pushes the answer
 * out through the OneWayToSource IsValid property, so a bound view model receives it. The handler
 * is hooked when the behaviour is attached and unhooked when it is detached.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaltaNia.Behaviors
{
    /// <summary>
    /// Tells through IsValid whether the entry holds a real date written as dd.MM.yyyy.
    /// </summary>
    public class DateValidatorBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(DateValidatorBehavior), false, BindingMode.OneWayToSource);

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The culture is invariant and no styles are allowed, so "05.03.2024" is valid, but
            // "5.3.2024", a padded string, "31.02.2024" or null text give false.
            IsValid = DateTime.TryParseExact(e.NewTextValue, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
        }
    }
}

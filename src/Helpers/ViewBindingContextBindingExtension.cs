/*
 * A XAML markup extension that returns a Binding whose source is the element named by Name and
 * whose path is Path. Path is the content property, so the extension's inner value sets it.
 * ProvideValue gets the XAML services it needs and throws ArgumentException when one is absent. It
 * returns null when the target is not a BindableObject or the target property is not a
 * BindableProperty. The non-generic interface method forwards to the typed one.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace CaltaNia.Helpers
{
    [ContentProperty(nameof(Path))]
    public class ViewBindingContextBindingExtension : IMarkupExtension<BindingBase>
    {
        public XReference Name { get; set; }
        public string Path { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            var valueTargetProvider = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            if(valueTargetProvider == null)
            {
                throw new ArgumentException($"IProvideValueTarget not found in servive provider");
            }

            // Returning null here leaves the target without a binding, for example when the
            // extension is applied to a non-bindable object.
            var targetObject = valueTargetProvider.TargetObject as BindableObject;
            if (targetObject == null)
                return null;

            var namescopeProvider = (IReferenceProvider)serviceProvider.GetService(typeof(IReferenceProvider));
            if(namescopeProvider == null)
            {
                throw new ArgumentException($"IReferenceProvider not found in servive provider");
            }

            // The lookup uses the name scopes the XAML provider knows, so an element nested inside
            // the page finds the page's names; the cast fails if the named element is not a View.
            View element = (View)namescopeProvider.FindByName(Name.Name);

            // This check comes after the name lookup, so an unknown or non-View name throws even
            // when the target property is not bindable.
            var targetProperty = valueTargetProvider.TargetProperty as BindableProperty;
            if (targetProperty == null)
                return null;

            var xamlTypeResolver = (IXamlTypeResolver)serviceProvider.GetService(typeof(IXamlTypeResolver));
            if (xamlTypeResolver == null)
            {
                throw new ArgumentException($"IXamlTypeResolver not found in servive provider");
            }

            // Path is resolved against the named element itself, so reaching a member of its
            // context needs a path that starts with BindingContext, such as BindingContext.Title.
            Binding binding = new Binding
            {
                Source = element,
                Path = Path
            };
            return binding;
        }
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}

// Stand-in for Prism.Mvvm (Prism.Core / Prism.Forms): BindableBase and the view model locator.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Prism's BindableBase also has an overload that takes an action run after the value
        /// changes; this stub has only this one.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
    }

    public static class ViewModelLocator
    {
        private static readonly Dictionary<Type, Type> viewModelTypes = new Dictionary<Type, Type>();

        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        // Set by the application: builds a view model of the given type for the given view.
        internal static Func<BindableObject, Type, object> ViewModelFactory { get; set; }

        public static bool? GetAutowireViewModel(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool? value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        internal static void Register(Type viewType, Type viewModelType)
        {
            lock (viewModelTypes)
            {
                viewModelTypes[viewType] = viewModelType;
            }
        }

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((newValue as bool?) != true)
            {
                return;
            }

            // A view whose view model is neither registered nor named by the rule keeps its binding context.
            var viewModelType = GetViewModelType(bindable.GetType());
            if (viewModelType == null)
            {
                return;
            }

            var factory = ViewModelFactory ?? ((view, type) => Activator.CreateInstance(type));
            bindable.BindingContext = factory(bindable, viewModelType);
        }

        // A registered mapping first, else the naming rule: Views.X -> ViewModels.XViewModel
        // (Views.XView -> ViewModels.XViewModel) in the view's assembly.
        private static Type GetViewModelType(Type viewType)
        {
            lock (viewModelTypes)
            {
                if (viewModelTypes.TryGetValue(viewType, out var registered))
                {
                    return registered;
                }
            }

            var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
            name += name.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(name);
        }
    }
}

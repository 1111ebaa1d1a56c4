// Stand-in for Prism.Services.Dialogs (Prism.Forms): dialogs shown as a modal page over a mask.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs.Xaml;
using Xamarin.Forms;

namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public static class IDialogServiceExtensions
    {
        public static void ShowDialog(this IDialogService dialogService, string name)
        {
            dialogService.ShowDialog(name, null, null);
        }

        public static Task<IDialogResult> ShowDialogAsync(this IDialogService dialogService, string name, IDialogParameters parameters = null)
        {
            var completion = new TaskCompletionSource<IDialogResult>();
            dialogService.ShowDialog(name, parameters, result => completion.TrySetResult(result));
            return completion.Task;
        }
    }

    public interface IDialogAware
    {
        event Action<IDialogParameters> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);
    }

    /// <summary>
    /// Only the empty constructor exists in this stub; Prism's DialogParameters can also be built
    /// from a query string.
    /// </summary>
    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }

        Exception Exception { get; }
    }

    internal class DialogResult : IDialogResult
    {
        public DialogResult(IDialogParameters parameters, Exception exception)
        {
            Parameters = parameters ?? new DialogParameters();
            Exception = exception;
        }

        public IDialogParameters Parameters { get; }

        public Exception Exception { get; }
    }

    internal class DialogService : IDialogService
    {
        private readonly IContainerProvider container;

        public DialogService(IContainerProvider container)
        {
            this.container = container;
        }

        public async void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            try
            {
                var view = (View)container.Resolve(typeof(View), name);
                if (ViewModelLocator.GetAutowireViewModel(view) == null)
                {
                    ViewModelLocator.SetAutowireViewModel(view, true);
                }

                if (!(view.BindingContext is IDialogAware dialogAware))
                {
                    throw new InvalidOperationException($"The view model of dialog '{name}' ({view.BindingContext?.GetType().FullName ?? "none"}) does not implement IDialogAware.");
                }

                var mainPage = Application.Current?.MainPage ?? throw new InvalidOperationException($"There is no page to show dialog '{name}' on.");
                var host = new DialogHostPage(view, dialogAware, callback);
                await mainPage.Navigation.PushModalAsync(host, false);
                dialogAware.OnDialogOpened(parameters ?? new DialogParameters());
            }
            catch (Exception e)
            {
                Trace.TraceError("Prism: showing dialog '{0}' failed: {1}", name, e);
                callback?.Invoke(new DialogResult(null, e));
            }
        }
    }

    // The modal page a dialog is shown in: an AbsoluteLayout holding the mask (child 0) and a
    // ContentView with the dialog view, centred (child 1).
    internal class DialogHostPage : ContentPage
    {
        private readonly IDialogAware dialogAware;
        private readonly Action<IDialogResult> callback;
        private bool closed;

        public DialogHostPage(View view, IDialogAware dialogAware, Action<IDialogResult> callback)
        {
            this.dialogAware = dialogAware;
            this.callback = callback;
            BackgroundColor = Color.Transparent;

            var mask = DialogLayout.GetUseMask(view) == false
                ? new BoxView { Color = Color.Transparent }
                : DialogLayout.GetMask(view) ?? new BoxView { Color = Color.Black, Opacity = 0.4 };
            mask.BindingContext = view.BindingContext;
            AbsoluteLayout.SetLayoutFlags(mask, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mask, new Rectangle(0, 0, 1, 1));
            var maskTap = new TapGestureRecognizer();
            maskTap.Tapped += (sender, e) =>
            {
                if (DialogLayout.GetCloseOnBackgroundTapped(view) == true)
                {
                    OnRequestClose(new DialogParameters());
                }
            };
            mask.GestureRecognizers.Add(maskTap);

            var content = new ContentView { Content = view };
            AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            Content = new AbsoluteLayout { Children = { mask, content } };
            dialogAware.RequestClose += OnRequestClose;
        }

        // The hardware back button closes the dialog as its view model would.
        protected override bool OnBackButtonPressed()
        {
            OnRequestClose(new DialogParameters());
            return true;
        }

        private async void OnRequestClose(IDialogParameters parameters)
        {
            try
            {
                if (closed || !dialogAware.CanCloseDialog())
                {
                    return;
                }

                if (PageUtilities.GetModalStack().LastOrDefault() != this)
                {
                    throw new InvalidOperationException("The dialog is not the top modal page.");
                }

                await PageUtilities.PopModalAsync();
                Close(parameters);
            }
            catch (Exception e)
            {
                Trace.TraceError("Prism: closing dialog {0} failed: {1}", dialogAware.GetType().FullName, e);
            }
        }

        // Called once the page is off the modal stack, also when the host popped it.
        internal void Close(IDialogParameters parameters)
        {
            if (closed)
            {
                return;
            }

            closed = true;
            dialogAware.RequestClose -= OnRequestClose;
            dialogAware.OnDialogClosed();
            callback?.Invoke(new DialogResult(parameters, null));
        }
    }
}

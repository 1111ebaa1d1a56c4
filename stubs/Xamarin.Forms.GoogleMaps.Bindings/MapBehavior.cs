// Stand-in for the base of Xamarin.Forms.GoogleMaps.Bindings' behaviors: the behavior's BindingContext follows the map it is attached to.
using System.Windows.Input;

namespace Xamarin.Forms.GoogleMaps.Bindings
{
    public abstract class MapBehavior : Behavior<Map>
    {
        protected Map AttachedMap { get; private set; }

        protected override void OnAttachedTo(Map bindable)
        {
            base.OnAttachedTo(bindable);
            AttachedMap = bindable;
            bindable.BindingContextChanged += OnMapBindingContextChanged;
            BindingContext = bindable.BindingContext;
        }

        protected override void OnDetachingFrom(Map bindable)
        {
            bindable.BindingContextChanged -= OnMapBindingContextChanged;
            AttachedMap = null;
            BindingContext = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnMapBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = AttachedMap.BindingContext;
        }
    }

    /// <summary>
    /// Runs Command with the args of one of the map's events.
    /// </summary>
    public abstract class MapEventToCommandBehavior : MapBehavior
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MapEventToCommandBehavior), null);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected void Run(object args)
        {
            if (Command != null && Command.CanExecute(args))
            {
                Command.Execute(args);
            }
        }
    }
}

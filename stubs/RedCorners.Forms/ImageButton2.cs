// Stand-in for RedCorners.Forms' ImageButton2: an image over a label (Children[0] and Children[1]); a tap runs Command.
using System.Windows.Input;
using Xamarin.Forms;

namespace RedCorners.Forms
{
    public class ImageButton2 : StackLayout
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ImageButton2), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ImageButton2), null);

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageButton2), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ImageButton2)bindable).image.Source = (ImageSource)newValue);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ImageButton2), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ImageButton2)bindable).TextLabel.Text = (string)newValue);

        private readonly Image image = new Image();

        public ImageButton2()
        {
            Children.Add(image);
            Children.Add(TextLabel);
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        internal Label TextLabel { get; } = new Label();

        private void OnTapped()
        {
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}

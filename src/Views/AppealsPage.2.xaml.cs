using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
  {
  public partial class AppealsPage:ContentView
    {
    /// <summary>
    /// Builds one appeal row: bold name, wrapped address, then a faint divider, stacked in three
    /// grid rows.
    /// </summary>
    private object LoadAppealItemTemplate ( )
      {
      Label label1 = new Label ( );
      Label label2 = new Label ( );
      BoxView boxView1 = new BoxView ( );
      Grid grid1 = new Grid ( );
      grid1.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 5));
      grid1.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(10, 0));
      grid1.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
      grid1.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 10d);
      grid1.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 40d);
      // The name and address rows split the remaining height equally, and the Auto row takes only
      // the divider's height, so the 40-unit row height is shared by all three.
      grid1.SetValue(global::Xamarin.Forms.Grid.RowDefinitionsProperty, new global::Xamarin.Forms.RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,*,Auto"));

      label1.SetValue(Grid.RowProperty, (Int32)0);
      // Dynamic resource, so the font follows a later change to the resource dictionaries; colors
      // below are read once when the row is built.
      label1.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
      label1.SetValue(Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("14"));
      label1.SetValue(Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start"));
      label1.SetBinding(Label.TextProperty, "Name");
      // The cast throws if the key resolves to something other than a Color.
      label1.TextColor = (global::Xamarin.Forms.Color)FindStaticResource( "Gray-700" );
      label1.SetValue(Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
      grid1.Children.Add(label1);

      label2.SetValue(Grid.RowProperty, (Int32)1);
      label2.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
      label2.SetValue(Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("14"));
      label2.SetValue(Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start"));
      // Wrapped addresses still share the fixed row height, so long text can be clipped.
      label2.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
      label2.SetBinding(Label.TextProperty, "Address");
      label2.TextColor = (global::Xamarin.Forms.Color)FindStaticResource( "Gray-700" );
      label2.SetValue(Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
      grid1.Children.Add(label2);

      boxView1.SetValue(Grid.RowProperty, (Int32)2);
      boxView1.SetValue(View.MarginProperty, new global::Xamarin.Forms.Thickness(0,5,0,0));
      boxView1.BackgroundColor = (global::Xamarin.Forms.Color)FindStaticResource( "Blue" );
      boxView1.SetValue(VisualElement.HeightRequestProperty, 1d);
      // Opacity 0.1 turns the blue line into a faint separator.
      boxView1.SetValue(View.OpacityProperty, 0.1d);
      grid1.Children.Add(boxView1);
      return grid1;
      }

    private object FindStaticResource ( string key )
      {
      // Local resources win over application resources with the same key; a key found in neither
      // throws.
      if ( Resources != null && Resources.TryGetValue( key, out object value ) )
        return value;
      return Application.Current.Resources[ key ];
      }
    }
  }

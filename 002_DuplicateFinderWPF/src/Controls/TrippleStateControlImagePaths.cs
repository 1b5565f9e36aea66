/*
 * Defines three attached string properties that hold image paths for a TrippleStateControl's
 * selected, unselected and partially selected states. The Set and Get accessors write and read the
 * value on the control's Backgrounds object, not on the control itself. All three properties share
 * one change callback. When the changed object is a TrippleStateControl, that callback copies the
 * new path into the Backgrounds property whose name matches the attached property.
 */
using System.Windows;

namespace DuplicateFinder.WPF.Controls
{

  public class TrippleStateControlImagePaths : DependencyObject
  {
    /// <summary>
    /// Defaults to null. A change marks the owner and its parent for re-measure and redraw, then
    /// runs PropertyChanged.
    /// </summary>
    public static readonly DependencyProperty SelectedProperty =
    DependencyProperty.RegisterAttached("Selected", typeof(string),
    typeof(TrippleStateControlImagePaths), new FrameworkPropertyMetadata(null,
                      FrameworkPropertyMetadataOptions.AffectsMeasure |
        FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsRender, PropertyChanged));
    public static void SetSelected(TrippleStateControl element, string ImagePath)
    {
      element.Backgrounds.SetValue(SelectedProperty, ImagePath);
    }
    public static string GetSelected(TrippleStateControl element)
    {
      return (string)element.Backgrounds.GetValue(SelectedProperty);
    }

    public static readonly DependencyProperty UnSelectedProperty =
      DependencyProperty.RegisterAttached("UnSelected", typeof(string),
      typeof(TrippleStateControlImagePaths), new FrameworkPropertyMetadata(null,
        FrameworkPropertyMetadataOptions.AffectsMeasure |
        FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsRender, PropertyChanged));
    public static void SetUnSelected(TrippleStateControl element, string ImagePath)
    {
      element.Backgrounds.SetValue(UnSelectedProperty, ImagePath);
    }
    public static string GetUnSelected(TrippleStateControl element)
    {
      return (string)element.Backgrounds.GetValue(UnSelectedProperty);
    }

    public static readonly DependencyProperty PartiallySelectedProperty =
      DependencyProperty.RegisterAttached("PartiallySelected", typeof(string),
      typeof(TrippleStateControlImagePaths), new FrameworkPropertyMetadata(null,
      FrameworkPropertyMetadataOptions.AffectsMeasure |
        FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsRender, PropertyChanged));
    public static void SetPartiallySelected(TrippleStateControl element, string ImagePath)
    {
      element.Backgrounds.SetValue(PartiallySelectedProperty, ImagePath);
    }
    public static string GetPartiallySelected(TrippleStateControl element)
    {
      return (string)element.Backgrounds.GetValue(PartiallySelectedProperty);
    }
    private static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
     
      // The callback does nothing unless the changed object is a TrippleStateControl.
      if (d is TrippleStateControl TrippleStateControl )
      {
        // The registered property name picks the target, so these case labels must match the
        // strings passed to RegisterAttached. Any other name matches no case, and nothing is
        // copied.
        switch(e.Property.Name)
        {
          case "Selected":
            // Clearing the value gives a null NewValue, which the cast passes on as null.
            TrippleStateControl.Backgrounds.Selected = (string)e.NewValue;
            break;
          case "UnSelected":
            TrippleStateControl.Backgrounds.UnSelected = (string)e.NewValue;
            break;
          case "PartiallySelected":
            TrippleStateControl.Backgrounds.PartiallySelected = (string)e.NewValue;
            break;
        }
      }
    }
    }
  }

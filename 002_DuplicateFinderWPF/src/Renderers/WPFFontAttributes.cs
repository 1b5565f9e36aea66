/*
 * Pairs a WPF font style and weight so both travel as one value.
 */
using System.Windows;

namespace DuplicateFinder.WPF.Renderers
{
  public struct WPFFontAttributes
  {
      public FontStyle Style;
      public FontWeight Weight;
  }
}

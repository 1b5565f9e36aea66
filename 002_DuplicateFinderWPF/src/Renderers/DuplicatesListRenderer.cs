using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.WPF.Controls;
using System.ComponentModel;
using Xamarin.Forms.Platform.WPF;
using Xamarin.Forms;

namespace DuplicateFinder.WPF.Renderers
{
   /// <summary>
   /// Hosts the WPF DuplicatesList. DataSource is the only property carried over from the element.
   /// </summary>
   internal class DuplicatesListRenderer: ViewRenderer<XDuplicatesList, DuplicateFinder.WPF.Controls.DuplicatesList>
    {
        private Controls.DuplicatesList _duplicatesList;

        /// <summary>
        ///  Invoked when an object is created based on a xamarin forms control
        /// </summary>
        /// <param name="e"> Data </param>
        protected override void OnElementChanged(ElementChangedEventArgs<XDuplicatesList> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                // There is no try block here, unlike the other renderers, so a failure while
                // building the list reaches the caller.
                _duplicatesList = new Controls.DuplicatesList();
                _duplicatesList.DataSource = Element.DataSource;
                SetNativeControl(_duplicatesList);
            }

            if (e.OldElement != null)
            {
                // Unsubscribe
                e.OldElement.PropertyChanged -= PropertyChanged;
            }

            if (e.NewElement != null)
            {
                // Subscribe
                e.NewElement.PropertyChanged += PropertyChanged;
            }
        }

        /// <summary>
        /// Occurs when one of the control properties changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new DataSource replaces the list's whole source. Changes inside the existing
            // collection do not reach this handler.
            switch (e.PropertyName)
            {
                case "DataSource":
                    Control.DataSource = Element.DataSource;
                    break;
            }
        }

    }
}

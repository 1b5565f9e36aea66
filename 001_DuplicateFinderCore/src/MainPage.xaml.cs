/*
 * Shows one screen at a time in row 1 of the page's root grid and switches between the
 * application's views through the Show methods. Each Show method creates a fresh view, some with a
 * view model built from the given file list, and assigns it on the main thread so that worker
 * threads can call them. ShowStartView also ends an elevated copy started by another instance,
 * reporting ExternalCleaned so the waiting parent restores its window.
 */
using System;
using System.Collections.Generic;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.Resources;
using DuplicateFinder.Core.ViewModels;
using DuplicateFinder.Core.ViewModels.ListView;
using DuplicateFinder.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DuplicateFinder.Core
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Bindable so the current view can be observed; the private setter means only the Show
        /// methods change it.
        /// </summary>
        public static readonly BindableProperty CurrentViewProperty =
          BindableProperty.Create("CurrentView", typeof(ContentView), typeof(MainPage), null,
              defaultBindingMode: BindingMode.OneWay);

        public ContentView CurrentView
        {
            get { return (ContentView)GetValue(CurrentViewProperty); }
            private set
            {
                // The new view is added and laid out before the old one is hidden and removed, and
                // only then is the property replaced. The old view is read from the property
                // itself, so this order matters.
                if ( this.CurrentView != value ) {
                    value.SetValue(Grid.RowProperty, 1 );
                    rootGrid.Children.Add(value);
                    rootGrid.ForceLayout();
                }

                if ( (CurrentView) != null ) {
                    CurrentView.IsVisible = false;
                    rootGrid.Children.Remove(CurrentView);
                }
                SetValue(CurrentViewProperty, value);
            }
        }



        public MainPage ()
        {
            InitializeComponent ();

            NavigationPage.SetHasNavigationBar(this, false);
            // Example: on the WPF platform this resolves to ResourceDirectory followed by
            // Background_WPF.png.
            this.BackgroundImage = String.Format(GlobalsCore.ResourceDirectory + @"Background_{0}.png", Device.RuntimePlatform);
        }




        public void ShowStartView(object sender)
        {
            // The App constructor passes itself as sender, so the initial start view never
            // triggers a close. A later call in an instance launched with /StartedByMe requests
            // exit with ExternalCleaned, which the parent's StartDuplicateSearch checks to restore
            // its window.
            if ( Device.RuntimePlatform == "WPF" && 
                !(sender is App) && GlobalsCore.CommandLineArgs.StartedByMe == true ) {
                EventAggregator.Invoke_RequestCloseProgram(this, (int)IdleViewType.ExternalCleaned);
            }

            Device.BeginInvokeOnMainThread(() => {
                this.CurrentView = new StartView();
            });
        }

        public void ShowProgressView()
        {
            Device.BeginInvokeOnMainThread(() => {
                this.CurrentView = new ProgressView();
            });
        }

        public void ShowResultView()
        {
            Device.BeginInvokeOnMainThread(() => {
                this.CurrentView = new ResultView();
            });
        }

        public void ShowCleaningView()
        {
            Device.BeginInvokeOnMainThread(() => {
                this.CurrentView = new CleaningView();
            });
        }


        public void ShowCleaningProgressView ( List<ListItemViewModel_IFileInfo> fileInfoVMs  )
        {
            Device.BeginInvokeOnMainThread(() => {
                var viewModel = ViewModelManager.GetCleaningProgressViewViewModel(fileInfoVMs, true);

                this.CurrentView = new CleaningProgressView(viewModel);
            });
        }

        public void ShowCleaningResultView ( List<ListItemViewModel_IFileInfo> fileInfoVMs  )
        {
            Device.BeginInvokeOnMainThread(() => {
                var viewModel = ViewModelManager.GetCleaningResultViewViewModel(fileInfoVMs);

                this.CurrentView = new CleaningResultView(viewModel);
            });
        }

        public void ShowUpdatePage ( UpdateInfo updateInfo )
        {
            Device.BeginInvokeOnMainThread(() => {
                this.CurrentView = new UpdateView(updateInfo);
            });
        }
    }
}

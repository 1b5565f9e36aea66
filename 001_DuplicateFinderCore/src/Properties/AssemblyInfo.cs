using Xamarin.Forms.Xaml;

// Every XAML file of the core is compiled (XamlC).
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

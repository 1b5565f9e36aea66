// Stand-in for Xamarin.Forms.Platform.WPF's ExportRendererAttribute: names the renderer of a
// Xamarin.Forms element type for the Xamarin.Forms registrar.
using System;

namespace Xamarin.Forms.Platform.WPF
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

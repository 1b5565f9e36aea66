using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

using DuplicateFinder.Core.Resources;

namespace DuplicateFinder.WPF.Controls
{
    public partial class RadialProgress : UserControl
    {
        // Dependency properties register.
        public static readonly DependencyProperty ProgressBarWidthProperty = DependencyProperty.Register("ProgressBarWidth", typeof(double), typeof(RadialProgress));
        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register("TextColor", typeof(Color), typeof(RadialProgress));
        public static readonly DependencyProperty ProgressBarColorProperty = DependencyProperty.Register("ProgressBarColor", typeof(Color), typeof(RadialProgress));
        /// <summary>
        /// Bindings and styles call SetValue directly, so the checks and side effects in the
        /// setters below run only when code assigns the properties.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RadialProgress));
        public static readonly DependencyProperty ProgressBarStyleProperty = DependencyProperty.Register("ProgressBarStyle", typeof(ProgressStyle), typeof(RadialProgress));

        public double ProgressBarWidth
        {
            get { return (double)GetValue(ProgressBarWidthProperty); }
            set
            {
                // Negative widths are ignored; zero is accepted.
                if (value >= 0)
                {
                    SetValue(ProgressBarWidthProperty, value);

                    // Update the progress bar, its background, and text.
                    BuildLayout();
                    UpdateProgressBar();
                }
            }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set
            {
                if (value != TextColor)
                {
                    SetValue(TextColorProperty, value);
                    this.ProgressTextBlock.Foreground = new SolidColorBrush(this.TextColor);
                }
            }
        }

        public Color ProgressBarColor
        {
            get { return (Color)GetValue(ProgressBarColorProperty); }
            set
            {
                if (value != ProgressBarColor)
                {
                    SetValue(ProgressBarColorProperty, value);
                    this.PathProgressBar.Stroke = new SolidColorBrush(this.ProgressBarColor);
                    this.outerRing.Stroke = new SolidColorBrush(this.ProgressBarColor);
                    this.innerRing.Stroke = new SolidColorBrush(this.ProgressBarColor);
                    this.gsStartColor.Color = ProgressBarColor;
                    this.gsEndColor.Color = ProgressBarColor;
                }
            }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set
            {
                // Values outside 0 to 100 are ignored, and the previous value stays.
                if (value >= 0 && value <= 100)
                {
                    SetValue(ValueProperty, value);
                    UpdateProgressBar();
                }
            }
        }

        public enum ProgressStyle { Normal, Marquee }

        public ProgressStyle ProgressBarStyle
        {
            get { return (ProgressStyle)GetValue(ProgressBarStyleProperty); }
            set
            {
                SetValue(ProgressBarStyleProperty, value);

                if (value == ProgressStyle.Marquee)
                {
                    // Hide information text label.
                    this.ProgressTextBlock.Visibility = Visibility.Hidden;
                    if (this.IsLoaded) StartMarqueeAnimation();
                }
                else
                {
                    // Show information text label since we want something to represent the status of a normal progress bar.
                    this.ProgressTextBlock.Visibility = Visibility.Visible;
                    if (_marqueeAnimationRunning) StopMarqueeAnimation();
                }
            }
        }

        public RadialProgress()
        {
            InitializeComponent();

            // The rings have no geometry until BuildLayout runs, so they stay hidden until then.
            this.innerRing.Visibility = System.Windows.Visibility.Hidden;
            this.outerRing.Visibility = System.Windows.Visibility.Hidden;

            this.Loaded += RadialProgress_Loaded;
            this.imgBackground.Source = new BitmapImage(new Uri(ImagePaths.ProgressBackground));
        }

        private void RadialProgress_Loaded(object sender, RoutedEventArgs e)
        {
            this.BuildLayout();

            // Only the marquee style spins; a normal progress bar shows its value. Once loaded,
            // the ProgressBarStyle setter starts or stops the spin.
            if (this.ProgressBarStyle == ProgressStyle.Marquee) StartMarqueeAnimation();
        }

        private bool _marqueeAnimationRunning;
        private double _radiusX;
        private double _radiusY;

        private void BuildLayout()
        {
            // Before the grid has a size this does nothing; SizeChanged runs it again once the
            // size is known.
            if (this.RootGrid.ActualHeight > 0 && this.RootGrid.ActualWidth > 0)
            {
                // This is the outer ring's stroke thickness, used as an inset from the control's
                // edge.
                var outerRadius = this.outerRing.StrokeThickness;

                this._radiusY = this.RootGrid.ActualHeight / 2.0;
                this._radiusX = this.RootGrid.ActualWidth / 2.0;

                this.RotationTransform.CenterY = this._radiusY;
                this.RotationTransform.CenterX = this._radiusX;

                // Progress bar background.
                this.ProgressBarGradientBrush.MappingMode = BrushMappingMode.Absolute;
                this.ProgressBarGradientBrush.Center = new Point(_radiusX, this._radiusY);
                this.ProgressBarGradientBrush.GradientOrigin = new Point(_radiusX, this.RootGrid.ActualHeight / 2);
                this.ProgressBarGradientBrush.RadiusX = this._radiusX - outerRadius;
                this.ProgressBarGradientBrush.RadiusY = this._radiusY - outerRadius;

                // The variables we need for the progress bar path.
                Point startPoint = new Point(this._radiusX, outerRadius);

                // Progress bar arc (start):
                this.arc.Size = new Size(this._radiusX - outerRadius, this._radiusY - outerRadius);
                this.arc.Point = startPoint;

                // Progress bar lines (start and end):
                this.figure.StartPoint = startPoint;
                // The figure runs from the top, to the centre, to the end point, then arcs back to
                // the top and closes, which fills a pie wedge.
                this.start.Point = new System.Windows.Point(_radiusX, _radiusY);

                // Beginning value of the progress bar.
                if (this.end.Point.X == 0)
                {
                    this.end.Point = new System.Windows.Point(_radiusX, outerRadius);
                }

                // Calculate the location of which the background progress bar will end, and the real values start.
                this.gsEndTransparent.Offset = 1 - ProgressBarWidth / this._radiusY;
                // The 0.001 gap gives a hard edge between the transparent centre and the coloured
                // band. Example: a height of 100 gives radiusY 50, and a width of 10 puts the
                // colour from offset 0.8 outward.
                this.gsStartColor.Offset = gsEndTransparent.Offset + .001;

                // Draw the outline of the progress bar (outer ring)
                this.outerPath180.StartPoint = new Point(this._radiusX, outerRadius);
                // Only the right half of each ring is outlined, because the arc runs clockwise
                // from top to bottom.
                this.outerArc180.Point = new Point(this._radiusX, this.RootGrid.ActualHeight - outerRadius);
                this.outerArc180.Size = new Size(this._radiusX - (this.outerRing.StrokeThickness * 2), this._radiusY - outerRadius * 2);
                this.outerRing.Visibility = System.Windows.Visibility.Visible;

                // Draw the outline of the progress bar (inner ring)
                this.innerPath180.StartPoint = new Point(this._radiusX, this.ProgressBarWidth);
                this.innerArc180.Point = new Point(this._radiusX, this.RootGrid.ActualHeight - this.ProgressBarWidth);
                this.innerArc180.Size = new Size(this._radiusX - this.ProgressBarWidth * 2, this._radiusY - this.ProgressBarWidth * 2);
                this.innerRing.Visibility = System.Windows.Visibility.Visible;

                // The radii may have changed, so the end point is recomputed from the current
                // Value.
                UpdateProgressBar();
            }
        }

        private void UpdateProgressBar()
        {
            // The format rounds to a whole number, so 99.6 shows as "100%".
            this.ProgressTextBlock.Text = string.Format("{0:0}%", this.Value);
            SetEndPointPos(this.Value);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Update the progress bar and background.
            this.BuildLayout();
        }

        private void StartMarqueeAnimation()
        {
            // If at 0% or last state set to 0% then put it at 100% so the animation looks correct.
            if (this.end.Point.X == this._radiusX || this.end.Point.X == 0)
                SetEndPointPos(1);

            // The storyboard rotates the whole path about the centre that BuildLayout sets on
            // RotationTransform.
            Storyboard sb = (Storyboard)FindResource("PathStoryBoard");
            sb.Begin();
            this._marqueeAnimationRunning = true;
        }

        private void StopMarqueeAnimation()
        {
            Storyboard sb = (Storyboard)FindResource("PathStoryBoard");
            sb.Stop();
            this._marqueeAnimationRunning = false;
        }

        private void SetEndPointPos(double ProcentValue)
        {
            // While spinning, values below 1 are raised to 1 so the rotating wedge never shrinks
            // to nothing.
            if (_marqueeAnimationRunning)
                // Is currently animating so restrict value so we can loop the animation until we stop it.
                if (ProcentValue < 1) ProcentValue = 1; // Do not allow value below 1.

            // Worked example: 25% gives 25 / 100 * 360 - 90 = 0 degrees, so the end point lands at
            // the right edge, and 0% gives -90, the top.
            double angle = ProcentValue / 100 * 360 - 90; // -90 so we draw the percentage from start (0% on top).
            double outerRadius = this.outerRing.StrokeThickness;

            // There are 2 * Math.PI radians in a circle and 360 degrees so calculate radians from angles.
            double radian = angle / 360f * 2f * Math.PI;

            // The wedge sweeps more than 180 degrees from 50% on, so the arc must switch to the
            // large-arc form there.
            if (ProcentValue < 50)
            {
                this.arc.IsLargeArc = false;
            }
            else
            {
                this.arc.IsLargeArc = true;
            }

            // Calculate the X and Y position of where the end point should be.
            double targetX = ((_radiusX - outerRadius) * Math.Cos(radian)) + _radiusX;
            // Screen Y grows downward, so rising angles move the end point clockwise from the top.
            double targetY = ((_radiusY - outerRadius) * Math.Sin(radian)) + _radiusY;

            // At 100% the end point would sit on the start point and the arc would draw nothing,
            // so it is moved 0.1 left of the top to close an almost full ring.
            this.end.Point = new Point(targetX, targetY);

            // This allows us to give the user a 100% visual progress bar.
            if (ProcentValue == 100)
                this.end.Point = new Point(this._radiusX - .100, outerRadius);
        }
    }
}

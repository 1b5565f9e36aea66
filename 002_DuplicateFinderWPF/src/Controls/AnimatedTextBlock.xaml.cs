/*
 * Shows one line of text that, when wider than its viewport, scrolls back and forth while the
 * pointer is over it and stops when the pointer leaves. Mouse enter starts a timer whose ticks run
 * on the UI dispatcher and move the inner scroll viewer's horizontal offset. The sweep direction
 * is kept in a field between ticks and between hovers. Wheel, button and key input is caught in
 * the preview phase and raised again from the control itself, so the inner scroll viewer does not
 * act on it.
 */
using DuplicateFinder.WPF.Helpers;
using System.Globalization;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DuplicateFinder.WPF.Controls
{
    public partial class AnimatedTextBlock : UserControl
    {
        private enum AnimationDirection
        {
            LeftToRight,
            RightToLeft
        }

        /// <summary>
        /// Replaced by a new timer on each hover that starts an animation; only the latest one is
        /// stopped on leave.
        /// </summary>
        private Timer animationTimer;

        /// <summary>
        /// Starts as LeftToRight, the enum default, and keeps its last value after the pointer
        /// leaves, so the next hover resumes the same way.
        /// </summary>
        private AnimationDirection currentAnimationDirection_;

        public static readonly DependencyProperty AnimatedTextProperty = DependencyProperty.Register("AnimatedText", typeof(string), typeof(AnimatedTextBlock), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Milliseconds for one sweep from one end to the other, not counting the pauses at the
        /// ends.
        /// </summary>
        public static readonly DependencyProperty AnimationDurationProperty = DependencyProperty.Register("AnimationDuration", typeof(double), typeof(AnimatedTextBlock), new PropertyMetadata(1000.0));

        public static readonly DependencyProperty AnimatedTextAlignmentProperty = DependencyProperty.Register("AnimatedTextAlignment", typeof(System.Windows.TextAlignment), typeof(AnimatedTextBlock), new FrameworkPropertyMetadata(System.Windows.TextAlignment.Left));

        public string AnimatedText
        {
            get
            {
                return (string)GetValue(AnimatedTextProperty);
            }
            set
            {
                SetValue(AnimatedTextProperty, value);
            }
        }

        public double AnimationDuration
        {
            get
            {
                return (double)GetValue(AnimationDurationProperty);
            }
            set
            {
                SetValue(AnimationDurationProperty, value);
            }
        }

        public System.Windows.TextAlignment AnimatedTextAlignment
        {
            get
            {
                return (System.Windows.TextAlignment)GetValue(AnimatedTextAlignmentProperty);
            }
            set
            {
                SetValue(AnimatedTextAlignmentProperty, value);
            }
        }

        public AnimatedTextBlock()
        {
            InitializeComponent();
        }

        private void StartAnimation()
        {
            animationTimer = new Timer();
            // The maximum offset and step are fixed when the hover begins. For an extent of 600
            // and a viewport of 400 the maximum is 200; with the default 1000 ms there are 50
            // ticks of 20 ms, giving a step of 4 per tick.
            double maxScrollOffset = scrollViewer.ExtentWidth - scrollViewer.ViewportWidth;
            double delta = maxScrollOffset / (AnimationDuration / 20.0);
            // Elapsed fires on a thread-pool thread, so the scroll viewer is only touched through
            // the application dispatcher.
            animationTimer.Elapsed += delegate
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    // Restores the normal tick after a 500 ms pause set at an end.
                    animationTimer.Interval = 20.0;
                    double currentOffset = scrollViewer.HorizontalOffset;
                    currentOffset = ((currentAnimationDirection_ == AnimationDirection.LeftToRight) ? (currentOffset + delta) : (currentOffset - delta));
                    // Past either end the offset is clamped, the direction reverses and the next
                    // tick waits 500 ms.
                    if (currentOffset > maxScrollOffset)
                    {
                        currentAnimationDirection_ = AnimationDirection.RightToLeft;
                        currentOffset = maxScrollOffset;
                        animationTimer.Interval = 500.0;
                    }
                    if (currentOffset < 0.0)
                    {
                        currentAnimationDirection_ = AnimationDirection.LeftToRight;
                        currentOffset = 0.0;
                        animationTimer.Interval = 500.0;
                    }
                    scrollViewer.ScrollToHorizontalOffset(currentOffset);
                });
            };
            animationTimer.Interval = 20.0;
            animationTimer.Start();
        }

        private Size MeasureString(string candidate)
        {
            FormattedText formattedText = new FormattedText(candidate, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground, new NumberSubstitution(), 1.0);
            // The width includes trailing spaces and is multiplied by the ScalingFactor from
            // DisplayInformation; the height is returned as measured.
            return new Size(formattedText.WidthIncludingTrailingWhitespace * new DisplayInformation().ScalingFactor, formattedText.Height);
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the preview handled keeps the inner elements from acting on the wheel; the
            // copy raised from this control with the same delta bubbles up to its ancestors
            // instead.
            e.Handled = true;
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            };
            RaiseEvent(eventArg);
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Text that fits needs no scrolling, so no timer is created.
            if (scrollViewer.ExtentWidth > scrollViewer.ViewportWidth)
            {
                StartAnimation();
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            animationTimer?.Stop();
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same handled-and-re-raise pattern as the wheel, used for button down, button up, key
            // down and key up.
            e.Handled = true;
            MouseButtonEventArgs eventArg = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton)
            {
                RoutedEvent = UIElement.MouseDownEvent,
                Source = sender
            };
            RaiseEvent(eventArg);
        }

        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            MouseButtonEventArgs eventArg = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton)
            {
                RoutedEvent = UIElement.MouseUpEvent,
                Source = sender
            };
            RaiseEvent(eventArg);
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            KeyEventArgs eventArg = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, e.Key)
            {
                RoutedEvent = UIElement.KeyDownEvent,
                Source = sender
            };
            RaiseEvent(eventArg);
        }

        private void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            KeyEventArgs eventArg = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, e.Key)
            {
                RoutedEvent = UIElement.KeyUpEvent,
                Source = sender
            };
            RaiseEvent(eventArg);
        }
    }
}

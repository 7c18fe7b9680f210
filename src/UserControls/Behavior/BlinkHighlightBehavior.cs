/*
 * Makes the key and value backgrounds of a UCKeyValueBase blink with HighlightColor while the
 * mouse is over HoverSource or ToolTipSource is open. On attach it swaps both background brushes
 * for fresh copies it can animate and records their starting colors. Mouse and tooltip events set
 * two flags, UpdateIsActive ORs them into IsActive, and the IsActive callback starts or stops a
 * repeating, auto-reversing color animation on both brushes. Stopping removes the animation and
 * restores the recorded colors, and changes to color, duration or either source rebuild or rehook
 * while attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using AuroraUIComponent.UserControls.KeyValueBase;

namespace AuroraUIComponent.UserControls.Behavior
{
    public class BlinkHighlightBehavior : Microsoft.Xaml.Behaviors.Behavior<UCKeyValueBase>
    {
        /// <summary>
        /// Only UpdateIsActive changes this. The callback fires only when the value actually
        /// changes, so repeated enter or open events do not restart the blink.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(BlinkHighlightBehavior),
                new PropertyMetadata(false, OnIsActiveChanged));

        public static readonly DependencyProperty HighlightColorProperty =
            DependencyProperty.Register("HighlightColor", typeof(Color), typeof(BlinkHighlightBehavior),
                new PropertyMetadata(Colors.Orange, OnAnimParamChanged));

        /// <summary>
        /// Length of one sweep toward HighlightColor. With AutoReverse a full blink takes twice
        /// this, 800 ms at the default.
        /// </summary>
        public static readonly DependencyProperty DurationMillisProperty =
            DependencyProperty.Register("DurationMillis", typeof(int), typeof(BlinkHighlightBehavior),
                new PropertyMetadata(400, OnAnimParamChanged));

        // 마우스/툴팁 외부 전파 프로퍼티 2개
        public static readonly DependencyProperty HoverSourceProperty =
            DependencyProperty.Register("HoverSource", typeof(FrameworkElement), typeof(BlinkHighlightBehavior),
                new PropertyMetadata(null, OnSourceChanged));

        public static readonly DependencyProperty ToolTipSourceProperty =
            DependencyProperty.Register("ToolTipSource", typeof(ToolTip), typeof(BlinkHighlightBehavior),
                new PropertyMetadata(null, OnSourceChanged));

        private bool _hover;
        private bool _open;
        private SolidColorBrush _keyBgBrush, _valueBgBrush;
        /// <summary>
        /// The colors the copied brushes had on attach, which Stop restores. They are Transparent
        /// when the control had no brush.
        /// </summary>
        private Color _originKeyColor, _originValueColor;
        private ColorAnimation _anim;

        public bool IsActive { get => (bool)GetValue(IsActiveProperty); private set => SetValue(IsActiveProperty, value); }
        public Color HighlightColor { get => (Color)GetValue(HighlightColorProperty); set => SetValue(HighlightColorProperty, value); }
        public int DurationMillis { get => (int)GetValue(DurationMillisProperty); set => SetValue(DurationMillisProperty, value); }
        public FrameworkElement HoverSource { get => (FrameworkElement)GetValue(HoverSourceProperty); set => SetValue(HoverSourceProperty, value); }
        public ToolTip ToolTipSource { get => (ToolTip)GetValue(ToolTipSourceProperty); set => SetValue(ToolTipSourceProperty, value); }

        protected override void OnAttached()
        {
            base.OnAttached();

            // 고정 인스턴스 → 항상 런타임 Brush 교체
            _keyBgBrush   = EnsureRuntimeBrush(AssociatedObject.KeyTextBgColor,   out _originKeyColor);
            _valueBgBrush = EnsureRuntimeBrush(AssociatedObject.ValueTextBgColor, out _originValueColor);
            // The control must show the copies, or the animation would run on brushes it does not
            // display. A brush shared from resources may also be frozen, and animating a frozen
            // brush throws.
            AssociatedObject.KeyTextBgColor   = _keyBgBrush;
            AssociatedObject.ValueTextBgColor = _valueBgBrush;

            // The animation must exist before UpdateIsActive, which may start it at once if the
            // mouse is already over HoverSource or the tooltip is already open.
            RebuildAnimation();
            HookSources();
            UpdateIsActive(); // 초기 상태 반영
        }

        protected override void OnDetaching()
        {
            // Stop leaves the copied brushes on the control, set back to their recorded colors.
            UnhookSources();
            Stop();
            base.OnDetaching();
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (BlinkHighlightBehavior)d;
            // Before attach there are no brushes; OnAttached applies the current state itself
            // through UpdateIsActive.
            if (c.AssociatedObject == null) return;
            if ((bool)e.NewValue) c.Start(); else c.Stop();
        }

        private static void OnAnimParamChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (BlinkHighlightBehavior)d;
            if (c.AssociatedObject == null) return;
            // BeginAnimation with the new timeline replaces the running one on each brush, so a
            // color or duration change takes effect while blinking.
            c.RebuildAnimation();
            if (c.IsActive) c.Start();
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (BlinkHighlightBehavior)d;
            if (c.AssociatedObject == null) return;
            // The old value is already gone from the property here, so the previous source is
            // unhooked from e.OldValue and its state dropped; UnhookSources then keeps the current
            // sources from being hooked twice.
            if (e.Property == HoverSourceProperty && e.OldValue is FrameworkElement oldHover)
            {
                oldHover.MouseEnter -= c.HoverSource_MouseEnter;
                oldHover.MouseLeave -= c.HoverSource_MouseLeave;
                c._hover = false;
            }
            if (e.Property == ToolTipSourceProperty && e.OldValue is ToolTip oldToolTip)
            {
                oldToolTip.Opened -= c.ToolTipSource_Opened;
                oldToolTip.Closed -= c.ToolTipSource_Closed;
                c._open = false;
            }
            c.UnhookSources();
            c.HookSources();
            c.UpdateIsActive();
        }

        private SolidColorBrush EnsureRuntimeBrush(SolidColorBrush source, out Color original)
        {
            var c = source?.Color ?? Colors.Transparent;
            original = c;
            // 항상 새 인스턴스
            return new SolidColorBrush(c);
        }

        private void RebuildAnimation()
        {
            // No From is set, so each brush animates between its own current color and
            // HighlightColor. Math.Max keeps a zero or negative DurationMillis at 1 ms, and
            // RepeatBehavior.Forever keeps it running until Stop.
            _anim = new ColorAnimation
            {
                To = HighlightColor,
                Duration = TimeSpan.FromMilliseconds(Math.Max(1, DurationMillis)),
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever
            };
        }

        private void Start()
        {
            _keyBgBrush?.BeginAnimation(SolidColorBrush.ColorProperty, _anim);
            _valueBgBrush?.BeginAnimation(SolidColorBrush.ColorProperty, _anim);
        }

        private void Stop()
        {
            if (_keyBgBrush != null)
            {
                // A null timeline removes the animation from the property, and then the recorded
                // color is written back.
                _keyBgBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
                _keyBgBrush.Color = _originKeyColor;
            }
            if (_valueBgBrush != null)
            {
                _valueBgBrush.BeginAnimation(SolidColorBrush.ColorProperty, null);
                _valueBgBrush.Color = _originValueColor;
            }
        }

        private void HookSources()
        {
            if (HoverSource != null)
            {
                HoverSource.MouseEnter += HoverSource_MouseEnter;
                HoverSource.MouseLeave += HoverSource_MouseLeave;
                // Reads the current mouse and tooltip state, because enter or open events that
                // have already happened will not be raised again.
                _hover = HoverSource.IsMouseOver;
            }
            if (ToolTipSource != null)
            {
                ToolTipSource.Opened += ToolTipSource_Opened;
                ToolTipSource.Closed += ToolTipSource_Closed;
                _open = ToolTipSource.IsOpen;
            }
        }

        private void UnhookSources()
        {
            if (HoverSource != null)
            {
                HoverSource.MouseEnter -= HoverSource_MouseEnter;
                HoverSource.MouseLeave -= HoverSource_MouseLeave;
            }
            if (ToolTipSource != null)
            {
                ToolTipSource.Opened -= ToolTipSource_Opened;
                ToolTipSource.Closed -= ToolTipSource_Closed;
            }
        }

        private void HoverSource_MouseEnter(object s, MouseEventArgs e) { _hover = true; UpdateIsActive(); }
        private void HoverSource_MouseLeave(object s, MouseEventArgs e) { _hover = false; UpdateIsActive(); }
        private void ToolTipSource_Opened(object s, RoutedEventArgs e) { _open = true; UpdateIsActive(); }
        private void ToolTipSource_Closed(object s, RoutedEventArgs e) { _open = false; UpdateIsActive(); }

        private void UpdateIsActive()
        {
            IsActive = _hover || _open;
        }
    }
}

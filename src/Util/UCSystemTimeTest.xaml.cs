/*
 * A test control that shows the current time live and can write hand-entered date and time fields
 * to the system clock, as either local time or UTC. While the control is visible, a
 * DispatcherTimer refreshes TestCurDateTime every 30 ms. The Sync button copies that time into the
 * six editable ushort properties. The two Set buttons build a DateTime from those properties and
 * pass it to SystemTimeUtil.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace AuroraUIComponent.Util
{
    /// <summary>
    /// UCSystemTimeTest.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCSystemTimeTest : UserControl
    {
        #region PROPERTIES
        /// <summary>
        /// Each editable part defaults to 0. The Set handlers need real values first: with Year,
        /// Month or Day at 0, the DateTime constructor throws ArgumentOutOfRangeException.
        /// </summary>
        public static readonly DependencyProperty TestYearProperty =
            DependencyProperty.Register("TestYear", typeof(ushort), typeof(UCSystemTimeTest), new FrameworkPropertyMetadata(default(ushort)));
        public ushort TestYear { get => (ushort)GetValue(TestYearProperty); set => SetValue(TestYearProperty, value); }

        public static readonly DependencyProperty TestMonthProperty =
            DependencyProperty.Register("TestMonth", typeof(ushort), typeof(UCSystemTimeTest), new FrameworkPropertyMetadata(default(ushort)));
        public ushort TestMonth { get => (ushort)GetValue(TestMonthProperty); set => SetValue(TestMonthProperty, value); }

        public static readonly DependencyProperty TestDayProperty =
            DependencyProperty.Register("TestDay", typeof(ushort), typeof(UCSystemTimeTest), new FrameworkPropertyMetadata(default(ushort)));
        public ushort TestDay { get => (ushort)GetValue(TestDayProperty); set => SetValue(TestDayProperty, value); }

        public static readonly DependencyProperty TestHourProperty =
            DependencyProperty.Register("TestHour", typeof(ushort), typeof(UCSystemTimeTest), new FrameworkPropertyMetadata(default(ushort)));
        public ushort TestHour { get => (ushort)GetValue(TestHourProperty); set => SetValue(TestHourProperty, value); }

        public static readonly DependencyProperty TestMinuteProperty =
            DependencyProperty.Register("TestMinute", typeof(ushort), typeof(UCSystemTimeTest), new FrameworkPropertyMetadata(default(ushort)));
        public ushort TestMinute { get => (ushort)GetValue(TestMinuteProperty); set => SetValue(TestMinuteProperty, value); }

        public static readonly DependencyProperty TestSecondProperty =
            DependencyProperty.Register("TestSecond", typeof(ushort), typeof(UCSystemTimeTest), new FrameworkPropertyMetadata(default(ushort)));
        public ushort TestSecond { get => (ushort)GetValue(TestSecondProperty); set => SetValue(TestSecondProperty, value); }

        /// <summary>
        /// DateTime.Now in the metadata is evaluated once, at registration, so every instance shows
        /// that moment until its first tick.
        /// </summary>
        public static readonly DependencyProperty TestCurDateTimeProperty =
            DependencyProperty.Register("TestCurDateTime", typeof(DateTime), typeof(UCSystemTimeTest), new FrameworkPropertyMetadata(DateTime.Now));
        public DateTime TestCurDateTime { get => (DateTime)GetValue(TestCurDateTimeProperty); set => SetValue(TestCurDateTimeProperty, value); }


        /// <summary>
        /// Created once in the constructor; it is started and stopped only by visibility changes.
        /// </summary>
        private readonly DispatcherTimer MonitorTimer;
        #endregion
        #region CONSTRCUTOR
        public UCSystemTimeTest()
        {
            InitializeComponent();

            MonitorTimer = new DispatcherTimer();
            MonitorTimer.Tick += new EventHandler(OnMonitoring);
            // The float literal widens to double; 30 ms gives about 33 refreshes per second, so
            // the seconds display never visibly lags.
            MonitorTimer.Interval = TimeSpan.FromMilliseconds(30.0f);

            // The timer is not started here; becoming visible starts it.
            this.IsVisibleChanged += OnVisibleChanged;
        }
        #endregion
        #region LOCAL_METHODS
        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue arrives boxed, so anything other than true stops the timer, and a hidden
            // control does no ticking.
            if (e.NewValue is bool b && b)
            {
                MonitorTimer.Start();
            }
            else
            {
                MonitorTimer.Stop();
            }
        }

        private void OnMonitoring(object sender, EventArgs e)
        {
            // Local time, so Sync fills the fields with local clock values.
            TestCurDateTime = DateTime.Now;
        }

        private void Button_Click_Sync(object sender, RoutedEventArgs e)
        {
            // Copies whole units only; sub-second parts of the current time are lost.
            TestYear = (ushort)TestCurDateTime.Year;
            TestMonth = (ushort)TestCurDateTime.Month;
            TestDay = (ushort)TestCurDateTime.Day;
            TestHour = (ushort)TestCurDateTime.Hour;
            TestMinute = (ushort)TestCurDateTime.Minute;
            TestSecond = (ushort)TestCurDateTime.Second;
        }

        private void Button_Click_SetLocal(object sender, RoutedEventArgs e)
        {
            // The DateTime has Unspecified kind, so SetLocalTime converts it as local time: in
            // UTC+9, fields reading 12:00 set the system clock to 03:00 UTC. The returned error
            // code is ignored.
            DateTime setDT = new DateTime(TestYear, TestMonth, TestDay, TestHour, TestMinute, TestSecond);
            SystemTimeUtil.SetLocalTime(setDT);
        }

        private void Button_Click_SetUTC(object sender, RoutedEventArgs e)
        {
            // The same fields are passed with no conversion, so 12:00 sets the clock to 12:00 UTC.
            DateTime setDT = new DateTime(TestYear, TestMonth, TestDay, TestHour, TestMinute, TestSecond);
            SystemTimeUtil.SetUTCTime(setDT);
        }
        #endregion
        #region PUBLIC_METHODS
        #endregion
        #region EVENT_HANDLERS
        #endregion
        #region STATIC_METHODS
        #endregion
    }
}

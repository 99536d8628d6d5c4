/*
 * Shows a ring of fading dots that spins while the control is visible. StartProgress places the
 * nine ellipses on a circle and shows the control. The IsVisibleChanged handler then hooks the
 * tick and starts the timer, and hiding the control stops and unhooks it, so the timer runs only
 * while the control is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace WSAEdit
{
    public partial class WaitingProgress : UserControl
    {
        readonly DispatcherTimer animationTimer;

        public WaitingProgress()
        {
            this.InitializeComponent();
            
            // ContextIdle makes ticks wait behind layout and input. At 75 ms per 36-degree step, a
            // full turn takes 750 ms.
            this.animationTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, this.Dispatcher);
            this.animationTimer.Interval = new TimeSpan(0, 0, 0, 0, 75);
            // Starts hidden, and the timer stays off because only the visibility handler starts
            // it.
            this.StopProgress();
            this.Visibility = Visibility.Hidden;
        }

        // 시작
        public void StartProgress()
        {
            // Dot i sits at angle PI + i*0.2PI, so the dots are 36 degrees apart and one of ten
            // slots stays empty. For C0, sin(PI)=0 and cos(PI)=-1 give Left 50, Top 0; C5 gives
            // Left 50, Top 100. A 20-pixel dot at 0 to 100 fills the 120-pixel canvas.
            SetPosition(C0, Math.PI, 0, 0.2*Math.PI);
            SetPosition(C1, Math.PI, 1, 0.2 * Math.PI);
            SetPosition(C2, Math.PI, 2, 0.2 * Math.PI);
            SetPosition(C3, Math.PI, 3, 0.2 * Math.PI);
            SetPosition(C4, Math.PI, 4, 0.2 * Math.PI);
            SetPosition(C5, Math.PI, 5, 0.2 * Math.PI);
            SetPosition(C6, Math.PI, 6, 0.2 * Math.PI);
            SetPosition(C7, Math.PI, 7, 0.2 * Math.PI);
            SetPosition(C8, Math.PI, 8, 0.2 * Math.PI);

            this.Visibility = Visibility.Visible;
        }

        // 종료
        public void StopProgress()
        {
            this.Visibility = Visibility.Hidden;
        }
        
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void HandleAnimationTick(object sender, EventArgs e)
        {
            // Turns the canvas exactly one dot slot, and the modulo keeps the angle between 0 and
            // 324.
            this.SpinnerRotate.Angle = (this.SpinnerRotate.Angle + 36) % 360;
        }
        
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isVisible = (bool)e.NewValue;

            if (isVisible)
                this.Start();
            else
                this.Stop();
        }
    
        /// <param name="ellipse">
        /// The ellipse.
        /// </param>
        /// <param name="offset">
        /// The offset.
        /// </param>
        /// <param name="posOffSet">
        /// The pos off set.
        /// </param>
        /// <param name="step">
        /// The step.
        /// </param>
        private void SetPosition(Ellipse ellipse, double offset, double posOffSet, double step)
        {
            ellipse.SetValue(Canvas.LeftProperty, 50 + Math.Sin(offset + (posOffSet * step)) * 50);
            ellipse.SetValue(Canvas.TopProperty, 50 + Math.Cos(offset + (posOffSet * step)) * 50);
        }
    
        private void Start()
        {
            this.animationTimer.Tick += this.HandleAnimationTick;
            this.animationTimer.Start();
        }
    
        private void Stop()
        {
            this.animationTimer.Stop();
            this.animationTimer.Tick -= this.HandleAnimationTick;
        }
    }
}

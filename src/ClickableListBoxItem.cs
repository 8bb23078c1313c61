/*
 * Provides a list box item that raises a bubbling Click routed event when the left button is both
 * pressed and released while the pointer stays over the item. Entering the item arms it, a press
 * marks a pending click, and the release raises Click. Leaving the item cancels any pending click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SpeedBall
{
    public class ClickableListBoxItem : System.Windows.Controls.ListBoxItem
    {
        /// <summary>
        /// Uses the Bubble strategy so that handlers on ancestor elements, such as the containing
        /// ListBox, also receive the event.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
               "Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ClickableListBoxItem));

        // Provide CLR accessors for the event
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        // This method raises the Click event
        protected void OnClick()
        {
            RaiseEvent(new RoutedEventArgs(ClickableListBoxItem.ClickEvent));
        }


        /// <summary>
        /// m_isClickable is true only between mouse enter and mouse leave. m_click records that a
        /// press happened while the pointer was inside.
        /// </summary>
        private bool m_isClickable = false;
        private bool m_click = false;
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            m_isClickable = true;
            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            m_isClickable = false;
            m_click = false;
            base.OnMouseLeave(e);
        }
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The flag is cleared before the event is raised, so each press yields at most one
            // Click. For example, press, drag out (which clears the flag), then release gives no
            // Click. The base handler still runs, so normal selection behaviour is kept.
            if (m_click)
            {
                m_click = false;
                OnClick();
            }
            base.OnMouseLeftButtonUp(e);
        }
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (m_isClickable)
            {
                m_click = true;
            }
            base.OnMouseLeftButtonDown(e);
        }
    }
}

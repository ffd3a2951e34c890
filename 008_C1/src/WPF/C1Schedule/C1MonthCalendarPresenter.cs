/*
 * Shows a month calendar's day slots as a ListBox whose items are wrapped in DaySlotPresenter
 * containers. The calendar comes from the templated parent, and on every visual-children change
 * the presenter clears its previous setup and binds again to that calendar. Binding takes
 * ItemsSource from the calendar's DaySlots and ties item template, items panel and container style
 * one-way to matching calendar properties.
 */
namespace C1.WPF.C1Schedule
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class C1MonthCalendarPresenter : ListBox
    {
        static C1MonthCalendarPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1MonthCalendarPresenter), new FrameworkPropertyMetadata(typeof(C1MonthCalendarPresenter)));
            // A null default focus visual style means no focus rectangle is drawn around the list
            // unless a style sets one.
            FocusVisualStyleProperty.OverrideMetadata(typeof(C1MonthCalendarPresenter), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        }

        #region Members

        private C1MonthCalendar m_calendar;

        #endregion

        #region Construction

        public C1MonthCalendarPresenter() { }

        #endregion

        #region Public properties

        /// <summary>
        /// Null when the presenter is not inside a C1MonthCalendar template, in which case Bind
        /// only clears state.
        /// </summary>
        public C1MonthCalendar Calendar { get { return TemplatedParent as C1MonthCalendar; } }

        #endregion

        #region API

        /// <summary>
        /// Linear scan returning the first slot whose Date equals the given DateTime exactly, time
        /// part included; slots without a date are skipped, and null means no match.
        /// </summary>
        internal DaySlot this[DateTime a_date]
        {
            get
            {
                for (int n = 0; n < Items.Count; ++n)
                {
                    DaySlot daySlot = Items[n] as DaySlot;

                    if (daySlot.Date.HasValue)
                        if (daySlot.Date.Value == a_date)
                            return daySlot;
                } // for (n)

                return null;
            }
        }

        #endregion

        #region Overriden methods

        protected override DependencyObject GetContainerForItemOverride() { return new DaySlotPresenter(); }

        #endregion

        #region Private methods

        private void Bind(C1MonthCalendar a_calendar)
        {
            this.Unbind(this.m_calendar);
            this.m_calendar = a_calendar;

            if (a_calendar != null)
            {
                ItemsSource = a_calendar.DaySlots;

                // Single selection stays in force for a count of 1 because Unbind reset it just
                // before.
                if (a_calendar.MaxSelectionCount > 1)
                    SelectionMode = SelectionMode.Extended;

                this.SetCalendarBinding(a_calendar, "DaySlotTemplate", ItemTemplateProperty);
                this.SetCalendarBinding(a_calendar, "DaysPanel", ItemsPanelProperty);
                this.SetCalendarBinding(a_calendar, "DaySlotStyle", ItemContainerStyleProperty);
            }
        }

        private void Unbind(C1MonthCalendar a_calendar)
        {
            ItemsSource = null;
            SelectionMode = SelectionMode.Single;
            
            BindingOperations.ClearBinding(this, ItemTemplateProperty);
            BindingOperations.ClearBinding(this, ItemsPanelProperty);
            BindingOperations.ClearBinding(this, ItemContainerStyleProperty);
        }

        private void SetCalendarBinding(C1MonthCalendar a_calendar, string a_path, DependencyProperty a_property)
        {
            Binding binding = new Binding(a_path);
            // One-way, so later changes to the calendar's template, panel or style reach this
            // list, but nothing flows back.
            binding.Mode= BindingMode.OneWay;
            binding.Source = a_calendar;
            BindingOperations.SetBinding(this, a_property, binding);
        }

        #endregion

        #region Event handlers

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            // Runs on every visual child change, so the full unbind and rebind repeats each time.
            this.Bind(Calendar);
        }

        #endregion
    }
}

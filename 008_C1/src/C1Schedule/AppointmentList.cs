using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace C1.C1Schedule
{
    /// <summary>
    /// Represents strong-typed collection of <see cref="Appointment"/> objects.
    /// </summary>
    [Serializable]
    public class AppointmentList : Collection<Appointment>
    {
        /// <summary>
        /// Not serialized, so a deserialized list has a null ParentCollection.
        /// </summary>
        [NonSerialized]
        private Collection<Appointment> _parentCollection;

        internal AppointmentList(AppointmentCollection appointmentCollection)
        {
            _parentCollection = appointmentCollection;
        }

        internal Collection<Appointment> ParentCollection
        {
            get { return _parentCollection; }
            set { _parentCollection = value; }
        }

        /// <summary>
        /// Sorts the elements in the entire <see cref="AppointmentList"/> using the default comparer.
        /// </summary>
        public void Sort()
        {
            ((List<Appointment>)this.Items).Sort(DefaultSortKeySelector);
        }
        /// <summary>
        /// Sorts the elements in the entire <see cref="AppointmentList"/> using the specified <see cref="Comparison{Appointment}"/>.
        /// </summary>
        /// <param name="comparison">The Comparison&lt;Appointment&gt; to use when comparing elements.</param>
        public void Sort(Comparison<Appointment> comparison)
        {
            ((List<Appointment>)this.Items).Sort(comparison);
        }
        /// <summary>
        /// Sorts the elements in the entire <see cref="AppointmentList"/> using the specified <see cref="IComparer{Appointment}"/>.
        /// </summary>
        /// <param name="comparer">The <see cref="IComparer{Appointment}"/> implementation to use when comparing elements, 
        /// or a null reference (Nothing in Visual Basic) to use the default comparer.</param>
        public void Sort(IComparer<Appointment> comparer)
        {
            // A null comparer falls back to ordering by Start through AppointmentComparer.Default.
            // The sorts cast Items to List<Appointment>; this holds because the base Collection
            // was built with its default constructor.
            if (comparer == null)
            {
                Sort();
            }
            else
            {
                ((List<Appointment>)this.Items).Sort(comparer);
            }
        }
        /// <summary>
        /// Sorts the elements in a range of elements in <see cref="AppointmentList"/> using the specified comparer.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range to sort.</param>
        /// <param name="count">The length of the range to sort.</param>
        /// <param name="comparer">The <see cref="IComparer{Appointment}"/> implementation to use when comparing elements, 
        /// or a null reference (Nothing in Visual Basic) to use the default comparer.</param>
        public void Sort(int index, int count, IComparer<Appointment> comparer)
        {
            // Same null fallback as the whole-list sort. index and count must describe a range
            // inside the list, or List.Sort throws.
            if (comparer == null)
            {
                ((List<Appointment>)this.Items).Sort(index, count, DefaultSortKeySelector);
            }
            else
            {
                ((List<Appointment>)this.Items).Sort(index, count, comparer);
            }
        }

        /// <summary>
        /// Shallow copy: the new list holds the same Appointment instances and the same parent. The
        /// parent must be an AppointmentCollection or null for the cast to succeed.
        /// </summary>
        internal AppointmentList Clone()
        {
            AppointmentList newList = new AppointmentList((AppointmentCollection)_parentCollection);
            for (int i = 0; i < Count; i++)
			{
                newList.Add(this.Items[i]);
			}
            return newList;
        }

        /// <summary>
        /// Shared by every list; orders by Start only.
        /// </summary>
        [NonSerialized]
        private static AppointmentComparer DefaultSortKeySelector = AppointmentComparer.Default;
    }
}

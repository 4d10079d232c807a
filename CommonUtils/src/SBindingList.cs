/*
 * A BindingList that adds search and sort by a property, for data-bound controls that use
 * IBindingList. FindCore matches items on the string form of a property value. ApplySortCore
 * records the property and direction, then sorts the underlying list in place with a null-aware
 * comparison. IsSortedCore repeats that comparison to check the order, and RemoveSortCore only
 * forgets the settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace CommonUtils
{
    public class SBindingList<T> : System.ComponentModel.BindingList<T>
    {
        /// <summary>
        /// Read by the sort comparer and by IsSortedCore; RemoveSortCore resets it to Ascending.
        /// </summary>
        private ListSortDirection sortDirection;
        /// <summary>
        /// Null means no sort is applied.
        /// </summary>
        private PropertyDescriptor sortProperty;

        // search methods
        protected override bool SupportsSearchingCore { get { return true; } }
        /// <summary>
        /// Returns the index of the first item whose property value, converted to string, equals
        /// key. Key must be a string or null, because it is cast to string; a null property gives
        /// -1.
        /// </summary>
        protected override int FindCore(PropertyDescriptor property, object key)
        {
            if (property == null) return -1;
            foreach (T item in this.Items as List<T>)
            {
                string cur_value = Convert.ToString(property.GetValue(item));
                if ((string)key == cur_value)
                {
                    return IndexOf(item);
                }
            }
            return -1;
        }
        // sort methods
        protected override bool SupportsSortingCore { get { return true; } }
        /// <summary>
        /// Reports sorted if a sort property is set and every adjacent pair is in order; equal
        /// neighbours count as in order.
        /// </summary>
        protected override bool IsSortedCore
        {
            get
            {
                for (int i = 0; i < Items.Count - 1; i++)
                {
                    T lhs = Items[i];
                    T rhs = Items[i + 1];
                    PropertyDescriptor prop = this.SortPropertyCore;
                    if (prop != null)
                    {
                        object lhsValue = (lhs == null) ? null : prop.GetValue(lhs);
                        object rhsValue = (rhs == null) ? null : prop.GetValue(rhs);
                        int comparison;
                        if (lhsValue == null)
                            comparison = (rhsValue == null) ? 0 : -1;
                        else if (rhsValue == null)
                            comparison = 1;
                        else
                            comparison = Comparer.Default.Compare(lhsValue, rhsValue);
                        if (this.SortDirectionCore == ListSortDirection.Descending)
                            comparison *= -1;
                        if (comparison > 0)
                            return false;
                    }
                }
                // An empty or one-item list also reaches here, so such lists count as sorted only
                // while a sort property is set.
                return this.sortProperty != null;
            }
        }
        protected override ListSortDirection SortDirectionCore
        {
            get { return this.sortDirection; }
        }
        protected override PropertyDescriptor SortPropertyCore
        {
            get { return this.sortProperty; }
        }
        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            // Stored before sorting because the comparer reads these fields.
            this.sortProperty = prop;
            this.sortDirection = direction;
            ((List<T>)Items).Sort((lhs, rhs) =>
            {
                if (this.sortProperty != null)
                {
                    object lhsValue = (lhs == null) ? null : sortProperty.GetValue(lhs);
                    object rhsValue = (rhs == null) ? null : sortProperty.GetValue(rhs);
                    int comparison;
                    // Null items and null values rank below all others: ascending turns 3, null, 1
                    // into null, 1, 3, and descending gives 3, 1, null.
                    if (lhsValue == null)
                        comparison = (rhsValue == null) ? 0 : -1;
                    else if (rhsValue == null)
                        comparison = 1;
                    else
                        comparison = Comparer.Default.Compare(lhsValue, rhsValue);
                    if (this.sortDirection == ListSortDirection.Descending)
                        comparison *= -1;
                    return comparison;
                }
                else
                    return 0;
            });
        }
        protected override void RemoveSortCore()
        {
            // Only clears the settings; the items keep their current sorted order.
            this.sortDirection = ListSortDirection.Ascending;
            this.sortProperty = null;
        }
    }
}

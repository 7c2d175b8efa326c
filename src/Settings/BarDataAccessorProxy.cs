/*
 * Forwards bar access to a source that can be swapped at run time and re-raises that source's
 * change event as its own. It also adapts a chart's IDrawSymbolBars to IBarDataAccessor, with a
 * binary search from a time to a bar index. The proxy gives listeners one subscription that
 * survives a change of source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PowerLanguage;

namespace ChartingPlugin.Settings
{
    /// <summary> Stands for the bars it is given; tells when they are replaced. </summary>
    public class BarDataAccessorProxy : IBarDataAccessor
    {
        /// <summary>
        /// Unset until SetImpl is first called; only Count checks for that and returns 0.
        /// </summary>
        private IBarDataAccessor m_impl;

        public event EventHandler EDataChanged;

        /// <summary>
        /// Unhooks the previous source before hooking the new one, so only the current source's
        /// changes are relayed; fire raises EDataChanged at once so listeners re-read the new bars.
        /// </summary>
        public void SetImpl(IBarDataAccessor impl, bool fire)
        {
            if (null != m_impl)
                m_impl.EDataChanged -= impl_EDataChanged;
            m_impl = impl;
            m_impl.EDataChanged += impl_EDataChanged;
            if (fire)
                impl_EDataChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Relays with the proxy as sender, not the source, so listeners see one sender whatever
        /// the current source is.
        /// </summary>
        private void impl_EDataChanged(object sender, EventArgs e)
        {
            if (null != EDataChanged)
                EDataChanged(this, EventArgs.Empty);
        }

        public uint Count
        {
            get { return null == m_impl ? 0u : m_impl.Count; }
        }

        public BarInfo this[uint _index]
        {
            get { return m_impl[_index]; }
        }

        public uint GetIndexByTime(DateTime dateTime)
        {
            return m_impl.GetIndexByTime(dateTime);
        }

        public IEnumerator<BarInfo> GetEnumerator()
        {
            return m_impl.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary> The chart's bars as <see cref="IBarDataAccessor"/>. </summary>
    public class DrawSymbolBarsProvider : IBarDataAccessor
    {
        private readonly IDrawSymbolBars m_bars;

        public DrawSymbolBarsProvider(IDrawSymbolBars bars)
        {
            m_bars = bars;
        }

        /// <summary>
        /// The accessors ignore subscribers, so this provider never raises EDataChanged.
        /// </summary>
        public event EventHandler EDataChanged { add { } remove { } }

        public uint Count
        {
            get { return m_bars.Count; }
        }

        public BarInfo this[uint _index]
        {
            // Each access builds a new BarInfo carrying the bar and its index.
            get { return new BarInfo(m_bars[_index], _index); }
        }

        /// <summary> Index of the first bar that ends at or after the time; the last bar when none does. </summary>
        public uint GetIndexByTime(DateTime dateTime)
        {
            // Clamping Count to at least 1 keeps hi at 0 for no bars instead of wrapping the uint;
            // the loop is then skipped and 0 is returned without reading any bar. Bars must be in
            // time order: with times 10, 20, 30 and a query of 25, mid 1 (20 < 25) sets lo to 2,
            // giving 2; a query of 35 also ends at 2, the last bar.
            uint lo = 0, hi = Math.Max(Count, 1u) - 1;
            while (lo < hi)
            {
                uint mid = (lo + hi) / 2;
                if (m_bars[mid].Time < dateTime)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            return lo;
        }

        public IEnumerator<BarInfo> GetEnumerator()
        {
            // Count is read again on each step, so the enumeration follows the provider's current
            // count.
            for (uint i = 0; i < Count; ++i)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

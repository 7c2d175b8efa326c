/*
 * Holds a snapshot of one bar's time, index, tick id, resolution, session flag and high/low, built
 * from a Bar or a BarPriceLevels. TrueBarRange widens a bar's high/low span so that it also covers
 * the price gap left by the previous bar. It then answers inclusive containment tests. The
 * accessor extensions read bars from an IBarDataAccessor by position and handle the ends of the
 * sequence.
 */
using System;
using System.Linq;

using PowerLanguage;


namespace ChartingPlugin.Settings
{
    public struct BarInfo
    {
        public BarInfo ( DateTime time, uint index, bool _eof, uint tick_id, uint total_res, double _high, double _low )
            : this ( )
        {
            Time = time;
            Index = index;

            EndOfSession = _eof;

            TickID = tick_id;
            TotalRes = total_res;

            High = _high;
            Low = _low;
        }


        /// <summary>
        /// Copies the bar fields and takes the index separately, because Bar does not supply it
        /// here.
        /// </summary>
        public BarInfo ( Bar bar, uint index )
            : this ( bar.Time, index, bar.EndOfSession, bar.TickID, bar.TotalResolution, bar.High, bar.Low )
        {
        }


        public BarInfo ( BarPriceLevels bar )
            : this ( bar.Bar, (uint)bar.Index )
        {
        }


        public DateTime Time { get; set; }
        public uint Index { get; set; }


        public uint TickID { get; private set; }


        public uint TotalRes { get; private set; }
        public bool EndOfSession { get; private set; }


        public double High { get; private set; }
        public double Low { get; private set; }
    }


    class TrueBarRange
    {
        public TrueBarRange ( BarInfo _prev, BarInfo _cur, PriceCtx _ctx )
        {
            High = _cur.High;
            Low = _cur.Low;
            _check_for_gap ( _prev, _cur, _ctx );
        }


        /// <summary>
        /// When the previous high lies below the current low, Low moves down to the previous high
        /// plus 1 in Price arithmetic under _ctx. When the previous low lies above the current
        /// high, High moves up to the previous low minus 1. If the bars overlap, neither branch
        /// runs and the current bar's own range is kept.
        /// </summary>
        private void _check_for_gap ( BarInfo _prev, BarInfo _cur, PriceCtx _ctx )
        {
            if ( _prev.High < _cur.Low )
            {
                Low = ( new Price ( _prev.High, _ctx ) + 1 ).Dbl;
            }
            if ( _prev.Low > _cur.High )
            {
                High = ( new Price ( _prev.Low, _ctx ) - 1 ).Dbl;
            }
        }


        public TrueBarRange ( BarPriceLevels _prev, BarPriceLevels _cur, PriceCtx _ctx ) :
            this ( new BarInfo ( _prev ), new BarInfo ( _cur ), _ctx )
        {
        }


        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        public bool Contains ( double price )
        {
            return ( price >= Low && price <= High );
        }


        private double High;
        private double Low;
    }


    public static class BarDataAccessorExt
    {
        public static BarInfo Last ( this IBarDataAccessor _this )
        {
            return _this[_this.Count - 1];
        }


        public static BarInfo First ( this IBarDataAccessor _this )
        {
            return _this[0];
        }


        /// <summary>
        /// A negative index yields a copy of the first bar with its Index reduced by one. The copy
        /// is a struct, so the stored bar is unchanged.
        /// </summary>
        public static BarInfo GetForBeginOfInterval ( this IBarDataAccessor _this, int _index )
        {
            if ( 0 > _index )
            {
                BarInfo begin_info = _this[0];
                --begin_info.Index;
                return begin_info;
            }

            return _this[(uint)_index];
        }


        public static BarInfo Prev ( this IBarDataAccessor _this, uint _index )
        {
            // Clamps at the start, so index 0 returns bar 0 itself.
            return _this[0 < _index ? _index - 1 : 0];
        }
    }
}

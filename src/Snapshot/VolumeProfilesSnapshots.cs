/*
 * At construction, turns each of one symbol's profiles that has data into a ProfileSnapshot record
 * and keeps them in a read-only list. ToList runs the query there and then, so the list stays
 * fixed after construction. Levels is a dictionary built from the profile's TPO levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChartingPlugin.Snapshot
{
	/// <summary> A copy of an instrument's volume profiles, taken at creation, that studies read. </summary>
	public sealed class VolumeProfilesSnapshots
	{
		public sealed class ProfileSnapshot
		{
			public DateTime From { get; internal set; }
			public DateTime To { get; internal set; }
			public int FromBar { get; internal set; }
			public int ToBar { get; internal set; }
			public double POC { get; internal set; }
			public double VAHigh { get; internal set; }
			public double VALow { get; internal set; }
			public decimal Total { get; internal set; }
			/// <summary> Value of each level by its price. </summary>
			public IDictionary<double, decimal> Levels { get; internal set; }
		}

		internal VolumeProfilesSnapshots(VolumeProfile.VolumeProfilePerSymbol _sym)
		{
			// VAHigh and VALow are the highest and lowest level prices in the value area; Levels
			// is keyed by level price.
			Profiles = _sym.Profiles.Where(_p => _p.HaveData).Select(_p => new ProfileSnapshot
			{
				From = _p.Request.From.Time,
				To = _p.Request.To.Time,
				FromBar = _p.Request.FromBarNumber,
				ToBar = _p.Request.ToBarNumber,
				POC = _p.POC.Price.Dbl,
				VAHigh = _p.ValueArea.Max(_l => _l.Price.Dbl),
				VALow = _p.ValueArea.Min(_l => _l.Price.Dbl),
				Total = _p.TotalValue,
				Levels = _p.TPO.ToDictionary(_l => _l.Price.Dbl, _l => _l.Value),
			}).ToList().AsReadOnly();
		}

		/// <summary>
		/// A read-only wrapper, so studies cannot add or remove snapshots.
		/// </summary>
		public IList<ProfileSnapshot> Profiles { get; private set; }
	}
}

/*
 * Level that carries one total with no buy/sell split: both traded sides report 0, Aggregate adds
 * the other level's Value, and the text ignores the requested style. VolumeLevel fills that total
 * with the total volume from a price-level entry or from a bar placed at its close price.
 */
using ChartingPlugin.Draw;
using ChartingPlugin.Profile;
using ChartingPlugin.Settings;
using PowerLanguage;

namespace ChartingPlugin
{
	internal class SingleCountLevel : BaseLevel
	{
		protected SingleCountLevel(PriceLevel level, PriceCtx ctx)
		{
			Price = new Price(level.Price, ctx);
		}
		protected SingleCountLevel(Bar bar, PriceCtx ctx)
		{
			Price = new Price(bar.Close, ctx);
		}

		public override decimal AskTradedValue { get { return 0; } }

		public override decimal BidTradedValue { get { return 0; } }

		public override void Aggregate(ILevel other)
		{ Value += other.Value; }

		public override string ValueAsString(TextStyle style, VolumeProfileSettings mMainSett)
		{
			return VolumeProfileDrawerBase.Decimal2String(this.Value, mMainSett.AlwaysShowEntireNumber);
		}
	}


	internal sealed class VolumeLevel : SingleCountLevel
	{
		public VolumeLevel(PriceLevel level, PriceCtx ctx)
			: base(level, ctx)
		{
			Value = (decimal)level.TotalVolume;
		}

		public VolumeLevel(Bar bar, PriceCtx ctx)
			: base(bar, ctx)
		{
			Value = (decimal)bar.TotalVolume;
		}
	}
}

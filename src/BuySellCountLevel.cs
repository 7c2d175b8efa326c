/*
 * Level that keeps buy and sell volume apart, built from a price-level entry or from a whole bar
 * placed at its close price. Value and ValueDelta are computed on each read from the two parts, so
 * Aggregate only has to add the parts and both totals stay consistent.
 */
using ChartingPlugin.Draw;
using ChartingPlugin.Profile;
using ChartingPlugin.Settings;
using PowerLanguage;

namespace ChartingPlugin
{
	internal class BuySellCountLevel : BaseLevel
	{
		#region .ctor
		public BuySellCountLevel(PriceLevel level, PriceCtx ctx)
		{
			this.Price = new Price(level.Price, ctx);
			this.BuyValue = (decimal)level.UpVolume;
			this.SellValue = (decimal)level.DownVolume;
		}

		public BuySellCountLevel(Bar bar, PriceCtx ctx)
		{
			this.Price = new Price(bar.Close, ctx);
			this.BuyValue = (decimal)bar.UpVolume;
			this.SellValue = (decimal)bar.DownVolume;
		}
		#endregion

		#region office
		/// <summary>
		/// Example: buy 120 and sell 80 give Value 200 and ValueDelta 40.
		/// </summary>
		public override decimal Value { get { return this.BuyValue + this.SellValue; } }
		public override decimal ValueDelta { get { return this.BuyValue - this.SellValue; } }
		#endregion

		public override decimal AskTradedValue { get { return this.BuyValue; } }

		public override decimal BidTradedValue { get { return this.SellValue; } }

		public decimal BuyValue { get; protected set; }

		public decimal SellValue { get; protected set; }

		public override void Aggregate(ILevel other)
		{
			// A direct cast, so passing a level of any other type throws InvalidCastException.
			var bSLvl = (BuySellCountLevel)other;
			this.BuyValue += bSLvl.BuyValue;
			this.SellValue += bSLvl.SellValue;
		}
			
		public override string ValueAsString(TextStyle style, VolumeProfileSettings mMainSett)
		{
			var full = mMainSett.AlwaysShowEntireNumber;
			switch (style)
			{
				case TextStyle.BuyvsSellVolume:
					// The placeholders are swapped so sell prints first: buy 120 and sell 80 give
					// "80 x 120", with each number formatted by Decimal2String.
					return string.Format("{1} x {0}", VolumeProfileDrawerBase.Decimal2String(this.BuyValue, full),
						VolumeProfileDrawerBase.Decimal2String(this.SellValue, full));
				case TextStyle.Delta:
					return VolumeProfileDrawerBase.Decimal2String(this.ValueDelta, full);
				default:
					return VolumeProfileDrawerBase.Decimal2String(this.Value, full);
			}
		}
	}
}

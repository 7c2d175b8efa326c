using System;
using ChartingPlugin.Settings;
using ChartingPlugin.ViewModel;
using Microsoft.Win32;
using PowerLanguage;
using SimplesNET;
using VolumeProfile.ViewModel;
using Xunit;

namespace ChartingPlugin.Tests
{
	/// <summary> The registry defaults are shared by every test: these run alone. </summary>
	[CollectionDefinition("Registry", DisableParallelization = true)]
	public class RegistryCollection { }

	/// <summary> The properties window's view models: Apply, Cancel and Use as default. </summary>
	[Collection("Registry")]
	public class ViewModelTests
	{
		/// <summary>
		/// Thu Jan 4 10:00 to Fri Jan 5 17:00.
		/// </summary>
		static readonly DateTime s_from = new DateTime(2024, 1, 4, 10, 0, 0), s_to = new DateTime(2024, 1, 5, 17, 0, 0);

		/// <summary> Chooses a value other than the default for each property of the window. </summary>
		static void Edit(VolumeProfileSettingsVM vm)
		{
			vm.IsShowVP = true;
			vm.SelectedProfileType = vm.ProfileTypes.IndexOf(ProfileType.Delta);
			vm.SelectedBreakDownVolume = vm.BreakDownVolumes.IndexOf(BreakDownVolume.AskBidTraded);
			vm.PointsPerRow = 4;
			// Build-from index 1 is expected to map to minute data.
			vm.SelectedBuildFrom = 1;
			// Every is the kind in use, but Last and Interval are edited too, so all three must
			// keep their values.
			vm.IsKindEvery = true;
			vm.CountIntervalUnit_KindEvery = 3;
			vm.SelectedIntervalUnit_KindEvery = vm.IntervalUnits.IndexOf(IntervalUnit.Sessions);
			vm.CountIntervalUnit_KindLast = 7;
			vm.SelectedIntervalUnit_KindLast = vm.IntervalUnits.IndexOf(IntervalUnit.Weeks);
			vm.IsOpenedIntervalUnit_KindInterval = true;
			vm.DateFromIntervalUnit_KindInterval = s_from;
			vm.DateToIntervalUnit_KindInterval = s_to;
			vm.SelectedAligment = vm.Aligments.IndexOf(EAlignment.Right);
			vm.SelectedPBBAligment = vm.ProfByBarAligments.IndexOf(ProfileByBarAlign.LeftBound);
			vm.Width = 60;
			vm.Transparency = 30;
			vm.VASizePcnt = 80;
			vm.DrawAfterBars = true;
			vm.AlwaysShowEntireNumber = true;
		}

		static void AssertEdited(VolumeProfileSettings s)
		{
			var every = (IntervalEvery)s.IntervalSettings[IntervalSettings.EKind.Every];
			var last = (IntervalEvery)s.IntervalSettings[IntervalSettings.EKind.Last];
			var interval = (IntervalFromTo)s.IntervalSettings[IntervalSettings.EKind.Interval];
			Assert.True(s.Visible);
			Assert.Equal(ProfileType.Delta, s.ProfType);
			Assert.Equal(BreakDownVolume.AskBidTraded, s.BreakDownV);
			Assert.Equal(4, s.PointsPerRow);
			Assert.Equal((int)EResolution.MinuteData, s.BuildResolution);
			Assert.Equal(IntervalSettings.EKind.Every, s.IntervalSettings.Kind);
			Assert.Equal(3, every.Count);
			Assert.Equal(IntervalUnit.Sessions, every.Units);
			Assert.Equal(7, last.Count);
			Assert.Equal(IntervalUnit.Weeks, last.Units);
			Assert.True(interval.ToIsOpened);
			Assert.Equal(s_from, interval.From);
			Assert.Equal(s_to, interval.To);
			Assert.Equal(EAlignment.Right, s.Aligment);
			Assert.Equal(ProfileByBarAlign.LeftBound, s.ProfileByBarAlignment);
			Assert.Equal(60, s.Width);
			Assert.Equal(30, s.Transparency);
			Assert.Equal(80, s.VASizePcnt);
			Assert.True(s.DrawAfterBars);
			Assert.True(s.AlwaysShowEntireNumber);
		}

		[Fact]
		public void ApplyWritesEveryValueAndCancelRestoresThePrevious()
		{
			var s = new VolumeProfileSettings();
			var before = VolumeProfileSettings.Serialize(s);
			var vm = new VolumeProfileSettingsVM(ref s);
			Edit(vm);
			vm.Apply();
			AssertEdited(s);

			// Cancel after Apply brings back the settings as they were when the view model was
			// made.
			vm.Cancel();
			Assert.Equal(before, VolumeProfileSettings.Serialize(s));
		}

		[Fact]
		public void CancelUndoesTheValuesShownOnTheChartAtOnce()
		{
			var s = new VolumeProfileSettings();
			var vm = new VolumeProfileSettingsVM(ref s);
			// Edits reach the settings at once, before any Apply.
			vm.Width = 40;
			vm.VASizePcnt = 50;
			Assert.Equal(40, s.Width);
			vm.Cancel();
			Assert.Equal(new VolumeProfileSettings().Width, s.Width);
			// 70 is the default value-area percent.
			Assert.Equal(70, s.VASizePcnt);
		}

		[Fact]
		public void UseAsDefaultSavesTheDefaultsOfSymbolOrDrawnProfiles()
		{
			// Defaults go to a registry key unique to this run. The old root is restored and the
			// key deleted in finally, with no error if it was never created.
			var root = RegHelpers.Root;
			var test_root = "Software\\ChartingPluginTests" + Guid.NewGuid().ToString("N");
			RegHelpers.Root = test_root + "\\";
			try
			{
				var s = new VolumeProfileSettings();
				var vm = new VolumeProfileSettingsVM(ref s);
				Edit(vm);
				vm.IsDefault = true;
				vm.Apply();
				AssertEdited(VolumeProfileSettings.Defaults);
				// Symbol defaults and drawn-profile defaults are kept apart: setting one must not
				// change the other.
				Assert.NotEqual(60, VolumeProfileSettings.DrawDefaults.Width);

				var drawn = new VolumeProfileSettings { IAmDrawing = true };
				vm = new VolumeProfileSettingsVM(ref drawn);
				vm.Width = 45;
				vm.IsDefault = true;
				vm.Apply();
				Assert.Equal(45, VolumeProfileSettings.DrawDefaults.Width);
				Assert.Equal(60, VolumeProfileSettings.Defaults.Width);
			}
			finally
			{
				RegHelpers.Root = root;
				Registry.CurrentUser.DeleteSubKeyTree(test_root, false);
			}
		}
	}
}

/*
 * Holds the FindMyCow options, each chosen from fixed lists or set as a number, and keeps them in
 * the local machine cache under one key. The constructor sets defaults, then starts an
 * asynchronous load that overwrites them with saved values. It then subscribes to every option so
 * that any change writes a full SavedSettings snapshot back. A shared flag stops the loaded
 * values, and the first emission made while the load is still pending, from being saved straight
 * back.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

using Akavache;
using Splat;

namespace BradaRio.Utilities
{
	public class FindMyCowSettings : ReactiveObject
	{
		public class AntennaDefinition
		{
			public string Name { get; set; }
			public int Dbm { get; set; }
		}

		/// <summary>
		/// Saved settings store a position in this list, so reordering or inserting entries changes
		/// which antenna a stored index selects.
		/// </summary>
		public static readonly IList<AntennaDefinition> Antennas = new List<AntennaDefinition>()
		{
			new AntennaDefinition(){ Name = "Dipole (4 dBm)", Dbm = 4},
			new AntennaDefinition(){ Name = "Patch 1,2 (10 dBm)", Dbm = 10},
			new AntennaDefinition(){ Name = "Patch 3 (6 dBm)", Dbm = 6},
		};

        public class SortIntervalDefinition
        {
            public string Name { get; set; }
            public int Interval { get; set; }
        }

        /// <summary>
        /// The Interval value, not the list position, is stored and matched on load; 0 is the
        /// manual entry.
        /// </summary>
        public static readonly IList<SortIntervalDefinition> SortIntervals = new List<SortIntervalDefinition>
        {
			new SortIntervalDefinition() { Name = "Manual", Interval = 0 },
			new SortIntervalDefinition() { Name = "1s", Interval = 1 },
			new SortIntervalDefinition() { Name = "2s", Interval = 2 },
			new SortIntervalDefinition() { Name = "5s", Interval = 5 },
			new SortIntervalDefinition() { Name = "10s", Interval = 10 },
		};

		public static readonly IList<double> Founds = new List<double>
		{
			0.5, 0.7, 1.0, 1.5, 2.0
		};

		public static readonly IList<double> Scales = new List<double>
		{
			2.0, 2.24, 2.51, 2.82, 3.16, 3.55, 3.98
		};

		public static readonly IList<double> Holds = new List<double>
		{
			0.5, 0.6, 0.7, 0.8, 0.9, 1.0
		};

		public static readonly IList<double> Fades = new List<double>
		{
			0.2, 0.4, 0.6, 0.8, 1.0, 1.2
		};

		/// <summary>
		/// Set while loaded values are applied; the save subscription does nothing while it is
		/// true.
		/// </summary>
		bool _suppressChangeUpdates = false;

		[Reactive]
		public AntennaDefinition SelectedAntenna { get; set; }

        [Reactive]
        public SortIntervalDefinition SelectedSortInterval { get; set; }

        [Reactive]
		public double SelectedFound { get; set; }

		[Reactive]
		public double SelectedScale { get; set; }

		[Reactive]
		public double SelectedHold { get; set; }

		[Reactive]
		public double SelectedFade { get; set; }

		[Reactive]
		public bool ShowGroupName { get; set; }

		[Reactive]
		public bool VisuallyStableSort { get; set; }

		[Reactive]
		public int Lqi1m { get; set; }

		[Reactive]
		public int LqiDelta2x { get; set; }

		[Reactive]
		public FindMyCowOrderTypes OrderType { get; set; }

		public FindMyCowSettings()
		{
			// set initial values based on neutral antenna settings
			this.Lqi1m = 154;
			this.LqiDelta2x = -18;

			this.Log().Debug($"Setting FmC setting defaults");
			this.LoadDefaults();

			this.Log().Debug($"Loading FmC settings");
			// Raised before the load starts and cleared on success, error or completion, so a
			// failed load leaves the defaults in place and unsaved.
			this._suppressChangeUpdates = true;
			BlobCache.LocalMachine.GetObject<SavedSettings>($"findmycow_settings")
				.SubscribeOn(RxApp.MainThreadScheduler)
				.Subscribe(
					settings =>
					{
						this.Log().Debug("Start applying known FmC settings");
						try
						{
							// Out-of-range indexes fall back to the first antenna; a stored 5 or
							// -1 selects Antennas[0].
							this.SelectedAntenna = Antennas[settings.AntennaIndex >= 0 && settings.AntennaIndex < Antennas.Count ? settings.AntennaIndex : 0];
							// A stored interval with no match, such as 3, falls back to
							// SortIntervals[1], the 1s entry.
							this.SelectedSortInterval = SortIntervals.FirstOrDefault(definition => definition.Interval == settings.SortInterval) ?? SortIntervals[1];
							this.SelectedFade = settings.Fade;
							this.SelectedFound = settings.Found;
							this.SelectedHold = settings.Hold;
							this.SelectedScale = settings.Scale;
							this.Lqi1m = settings.Lqi1m;
							this.LqiDelta2x = settings.LqiDelta2x;
							this.ShowGroupName = settings.ShowGroupName;
							this.VisuallyStableSort = settings.VisuallyStableSort;
							// The integer is cast without a range check.
							this.OrderType = (FindMyCowOrderTypes)settings.OrderType;
						}
						finally
						{
							this.Log().Debug("Applying known FmC settings done");
							// Clearing the flag in finally re-enables saving even if applying a
							// value throws.
							this._suppressChangeUpdates = false;
						}
					},
					exception =>
					{
						this.Log().Warn(exception, "Error while loading FmC settings");
						this._suppressChangeUpdates = false;
					},
					() =>
					{
						this._suppressChangeUpdates = false;
					}
				);

			// Any change to one of these eleven properties produces Unit, and each one triggers a
			// full save of all fields.
			this.WhenAnyValue(
				model => model.SelectedAntenna,
				model => model.SelectedFade,
				model => model.SelectedFound,
				model => model.SelectedHold,
				model => model.SelectedScale,
				model => model.Lqi1m,
				model => model.LqiDelta2x,
				model => model.ShowGroupName,
                model => model.VisuallyStableSort,
                model => model.SelectedSortInterval,
				model => model.OrderType,
				(a, b, c, d, e, f, g, h, i, j, k) => Unit.Default
			).Subscribe(
				_ =>
				{
					if (!this._suppressChangeUpdates)
					{
						this.Log().Debug("Saving FmC settings");
						BlobCache.LocalMachine.InsertObject(
                            $"findmycow_settings",
                            new SavedSettings()
                            {
                                AntennaIndex = Antennas.IndexOf(this.SelectedAntenna),
                                Lqi1m = this.Lqi1m,
                                LqiDelta2x = this.LqiDelta2x,
                                Fade = this.SelectedFade,
                                Hold = this.SelectedHold,
                                Scale = this.SelectedScale,
                                Found = this.SelectedFound,
                                ShowGroupName = this.ShowGroupName,
                                VisuallyStableSort = this.VisuallyStableSort,
                                SortInterval = this.SelectedSortInterval.Interval,
								OrderType = (int)this.OrderType,
                            }
                        )
							.Subscribe(
								__ => this.Log().Debug("Saving FmC settings done"),
								ex => this.Log().Debug(ex, "Saving FmC settings failed")
							);
					}
				},
				ex => this.Log().Debug(ex, "Saving FmC settings failed")
			);
		}

		/// <summary>
		/// Sets the list-based options and Lqi1m; LqiDelta2x, ShowGroupName, VisuallyStableSort and
		/// OrderType keep their current values.
		/// </summary>
		public void LoadDefaults()
		{
			this.SelectedSortInterval = SortIntervals[1];
			this.SelectedAntenna = Antennas[1];
			this.SelectedFound = 1.25;
			this.SelectedScale = Scales[3];
			this.SelectedHold = Holds[2];
			this.SelectedFade = Fades[2];
			this.Lqi1m = 154;
		}

		public class SavedSettings
        {
			public int AntennaIndex { get; set; }
			public double Found { get; set; }
			public double Scale { get; set; }
			public double Hold { get; set; }
			public double Fade { get; set; }
			public bool ShowGroupName { get; set; }
			public bool VisuallyStableSort { get; set; }
			public int OrderType { get; set; }
			/// <summary>
			/// The stored shape reads these initial values only when it is created without setting
			/// them; 202 differs from the constructor's 154.
			/// </summary>
			public int Lqi1m { get; set; } = 202;
			public int LqiDelta2x { get; set; } = -18;
			public int SortInterval { get; set; } = 1;
		}
	}
}

/*
 * Classifies an AnimalModel by its BiologicalGroup code and FertilityStatus. Also counts whole
 * calendar days from or to its pregnancy, insemination and expected calving dates. Counts compare
 * dates only, using the current UTC time passed through ToLocalTimeWrapper, and each returns 0
 * when its date is missing.
 */
using System;
using System.Linq.Expressions;
using BradaRio.Enums;
using BradaRio.Models;

namespace BradaRio.Utilities
{
	public static class AnimalModelExtension
	{
		public static bool IsDry(this AnimalModel model) => model.BiologicalGroup == "D";

		public static bool IsYoung(this AnimalModel model) => model.BiologicalGroup == "J";

		public static bool IsMilking(this AnimalModel model) => model.BiologicalGroup == "M";

		/// <summary>
		/// True for any status other than the five listed, including statuses not named here.
		/// </summary>
		public static bool IsOpen(this AnimalModel model) => model.FertilityStatus != FertilityStatus.NoBreed
		                                                     && model.FertilityStatus != FertilityStatus.Mating
		                                                     && model.FertilityStatus != FertilityStatus.EmbryoImplantation
		                                                     && model.FertilityStatus != FertilityStatus.DryOff
		                                                     && model.FertilityStatus != FertilityStatus.PregnancyTest_Positive;

		public static bool IsCloseUp(this AnimalModel model)
		{
			// The threshold comes from the CowMgr / CloseUpKoeienMinDagenDrachtig setting, falling
			// back to 266. An animal without PregnancyDate counts 0 days, so it is not close-up
			// while the threshold is positive.
			var closeUpDays = SettingsUtil.GetSetting(SettingsCategories.CowMgr,
													  SettingsTypes.CloseUpKoeienMinDagenDrachtig,
													  266d);
			return model.DaysSinceLastPregnancy() >= closeUpDays;
		}

		public static int DaysSinceLastPregnancy(this AnimalModel model)
		{
			if (!model.PregnancyDate.HasValue)
				return 0;
			var days = (DateTime.UtcNow.ToLocalTimeWrapper().Date - model.PregnancyDate.Value.Date).Days;
			return days;
		}

		public static int DaysSinceLastInseminationDate(this AnimalModel model)
		{
			if (!model.LastInseminationDate.HasValue)
				return 0;
			var days = (DateTime.UtcNow.ToLocalTimeWrapper().Date - model.LastInseminationDate.Value.Date).Days;
			return days;
		}

		public static int DaysBeforeCalving(this AnimalModel model)
		{
			if (!model.ExpectedCalvingDate.HasValue)
				return 0;
			// The subtraction runs the other way from the methods above: positive before the
			// expected date, negative once it has passed.
			var days = (model.ExpectedCalvingDate.Value.Date - DateTime.UtcNow.ToLocalTimeWrapper().Date).Days;
			return days;
		}
	}
}

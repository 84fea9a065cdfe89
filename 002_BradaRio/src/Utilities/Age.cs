/*
 * Computes an age in years, months and days between a birth date and a current date, today by
 * default. Count fills the public fields and returns the same instance.
 */
using System;

namespace BradaRio.Utilities
{
    public class Age
	{
		public Int32 Years, Months, Days;

		public Age(DateTime Bday) => this.Count(Bday);

		public Age(DateTime Bday, DateTime Cday) => this.Count(Bday, Cday);

        public Age Count(DateTime Bday) => Count(Bday, DateTime.Today);

        public Age Count(DateTime Bday, DateTime Cday)
		{
			// Accepts a later year, or the same year with a later month, or the same month with a
			// day not earlier. Anything else throws, and time of day is ignored.
			if ((Cday.Year - Bday.Year > 0) ||
				(((Cday.Year - Bday.Year == 0) && ((Bday.Month < Cday.Month) ||
												 ((Bday.Month == Cday.Month) && (Bday.Day <= Cday.Day))))))
			{

				Int32 DaysInBdayMonth = DateTime.DaysInMonth(Bday.Year, Bday.Month);
				// Example: Bday 15 Jan 2020 and Cday 10 Mar 2021 give 31 days in the birth month
				// and DaysRemain 10 + 16 = 26. The next branch then yields 1 year, 3 - 2 + 0 = 1
				// month and 26 days.
				Int32 DaysRemain = Cday.Day + (DaysInBdayMonth - Bday.Day);

				if (Cday.Month > Bday.Month)
				{
					this.Years = Cday.Year - Bday.Year;
					// A full birth month in DaysRemain adds a month. For example, 10 Jan to 20 Mar
					// gives 41, so 2 months and 10 days.
					this.Months = Cday.Month - (Bday.Month + 1) + Math.Abs(DaysRemain / DaysInBdayMonth);
					this.Days = (DaysRemain % DaysInBdayMonth + DaysInBdayMonth) % DaysInBdayMonth;
				}
				else if (Cday.Month == Bday.Month)
				{
					if (Cday.Day >= Bday.Day)
					{
						this.Years = Cday.Year - Bday.Year;
						this.Months = 0;
						this.Days = Cday.Day - Bday.Day;
					}
					else
					{
						this.Years = Cday.Year - 1 - Bday.Year;
						this.Months = 11;
						this.Days = DateTime.DaysInMonth(Bday.Year, Bday.Month) - (Bday.Day - Cday.Day);
					}
				}
				else
				{
					this.Years = Cday.Year - 1 - Bday.Year;
					this.Months = Cday.Month + (11 - Bday.Month) + Math.Abs(DaysRemain / DaysInBdayMonth);
					this.Days = (DaysRemain % DaysInBdayMonth + DaysInBdayMonth) % DaysInBdayMonth;
				}
			}

			else throw new System.ArgumentException("Birthday date must be earlier than current date");

			return this;
		}
	}
}

/*
 * Names animal attributes that an animal list can show, plus a None value.
 */
namespace BradaRio.Views;

public enum AnimalListFieldType
{
    None,
    FertilityState,
    DaysInMilking,
    LactationNumber,
    DaysBeforeCalving,
    Age,
    NumberOfInseminations,
    DaysSinceLastPregnancy,
    DaysSinceLastInseminationDate,
}

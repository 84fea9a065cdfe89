/*
 * Cow event types serialized through TolerantStringEnumConverter, whose default-value attribute
 * names Unknown. Unknown is also 0, so default(CowEvent) is Unknown.
 */
using BradaRio.JsonConverters;
using Newtonsoft.Json;

namespace BradaRio.Enums
{
    [JsonConverter(typeof(TolerantStringEnumConverter))]
    [TolerantStringEnumConvertDefaultValue(CowEvent.Unknown)]
    public enum CowEvent
    {
        Unknown = 0,
        None,
        Calving,
        Heat,
        Mating,
        PregnancyTest,
        DryOff,
        UterusClearTest,
        NoBreed,
        EmbryoFlushing,
        HormoneTreatment,
        Diagnosis,

        EnteringHerd,
        ExitHerd,
        Birth,
        Death,

        Abortion,
        EmbryoImplantation,
    }
}
